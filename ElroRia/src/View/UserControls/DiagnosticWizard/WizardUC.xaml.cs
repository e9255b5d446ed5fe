/*
 * Code-behind for the wizard panel that keeps the view model's selected steps in step with step
 * items; the handler reads the WizardVM from DataContext, edits its SelectedItems and assigns it
 * back.
 */
using ElroRia.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Collections.Generic;
using ElroRia.Utils.Objects;

namespace ElroRia.View.UserControls.DiagnosticWizard;

public partial class WizardUC : UserControl
{
    #region Default Methods

    // Public members ======================================================
    public WizardUC()
    {
        InitializeComponent();
    }

    #endregion

    #region Context sensitive methods
    /// <summary>
    /// Null when DataContext is not a WizardVM, so one must be set before any step changes.
    /// </summary>
    private WizardVM MyDataContext => DataContext as WizardVM;

    // Event handler for WizardItemUC selection change
    private void WizardItemUC_SelectedWizardItemChanged(WizardItemObject wizardItem)
    {
        if (wizardItem == null)
        {
            return;
        }

        var tempArray = MyDataContext.SelectedItems;

        // A step already marked Done is removed; any other step is added.
        if (wizardItem.Done)
        {
            tempArray.Remove(wizardItem);
        }
        else
        {
            tempArray.Add(wizardItem);
        }

        // Assigns the same edited collection back through the property setter.
        MyDataContext.SelectedItems = tempArray;
    }
    #endregion
}
