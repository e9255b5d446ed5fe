/*
 * Window centered over the shared main view, which builds its controls and only closes when its
 * done button is clicked.
 */
using System.Windows;
using DorneVex;
using DorneVex.Base;

namespace ElsaFen.View;

public partial class BuildingQuickFixView : WindowBase
{
    public BuildingQuickFixView()
    {
        InitializeComponent();
        Owner = StaticInit.MainView;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
    
    private void DoneButton_OnClick(object sender, RoutedEventArgs e)
    {
	    this.Close();
    }
}
