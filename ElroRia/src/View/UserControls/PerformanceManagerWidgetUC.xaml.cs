/*
 * Takes the user from the summary widget to the full performance manager. The button finds the
 * nearest enclosing WindowBase and, when its DataContext is a MainVM, activates
 * PerformanceManagerVM through that view model's Menu.
 */
#region

using System.Windows;
using System.Windows.Controls;
using DorneVex.Base;
using DorneVex.UserControls.Helpers;
using ElroRia.ViewModel;

#endregion

namespace ElroRia.View.UserControls;

/// <summary>
///     Interaction logic for PerformanceManagerWidgetUC.xaml
/// </summary>
public partial class PerformanceManagerWidgetUC : UserControl
{
    public PerformanceManagerWidgetUC()
    {
        InitializeComponent();
    }

    private void GoToPerformanceManagerButton_OnClick(object sender, RoutedEventArgs e)
    {
        WindowBase? mainUC = ParentTree.FindParent<WindowBase>(this);
        // The click does nothing when no window is found or its DataContext is of another type.
        if (mainUC != null && mainUC.DataContext is MainVM vM)
        {
            vM.Menu.Activate<PerformanceManagerVM>();
        }
    }
}
