/*
 * Hosts the 3D viewer settings window and routes cancellation through its view model. The app
 * bar's cancel asks the view model to cancel. The view model's ModelCanceled callback is installed
 * whenever a DataContext arrives, and it closes the window. The save button only closes.
 */
using System.CodeDom.Compiler;

namespace ElroRia.View;

using global::System;
using global::System.ComponentModel;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Markup;
using DorneVex.Base;
using DorneVex.ViewModel;
using ElroRia.ViewModel;

/// <summary>
/// Interaction logic for AdvancedViewerSettingsView.xaml
/// </summary>
public partial class AdvancedViewerSettingsView : WindowBase
{
    /// <summary>
    /// This is a hard cast, so a DataContext of another type throws, and with none set the cancel
    /// handler hits a null reference.
    /// </summary>
    private AdvancedViewerSettingsVM MyDataContext => (AdvancedViewerSettingsVM)DataContext;
    
    public AdvancedViewerSettingsView()
    {
        InitializeComponent();
        Owner = DorneVex.StaticInit.MainView;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        appBar.OnCancelClick += AppBar_OnCancelClick;
        // The constructor never sets a DataContext, so the close callback is wired when one is
        // assigned later.
        DataContextChanged += AdvancedViewerSettingsView_DataContextChanged;
    }

    private void AppBar_OnCancelClick(DorneVex.UserControls.AppBarUC sender) =>
        MyDataContext.CancelSettings();

    private void AdvancedViewerSettingsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Clearing the DataContext leaves nothing to wire.
        if (DataContext is null)
            return;

        // Each newly assigned view model gets its own close callback, and an earlier one keeps the
        // callback it was given.
        MyDataContext.ModelCanceled = () => Close();
    }

    private void SaveButton_OnClick(object sender, RoutedEventArgs e) =>
        Close();
}
