/*
 * Project details dialog owned by and centred on the main window. Its refresh button closes the
 * dialog and, once it has closed, asks the main view model for a hard refresh.
 */
using System.Windows;
using DorneVex;
using DorneVex.Base;
using ElroRia.Utils.Enums;
using ElroRia.ViewModel;

namespace ElroRia.View
{
    /// <summary>
    /// Interaction logic for ProjectDetailsView.xaml
    /// </summary>
    public partial class ProjectDetailsView : WindowBase
    {
        public ProjectDetailsView()
        {
            InitializeComponent();
            Owner = StaticInit.MainView;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Attached only on refresh and removed by the handler itself, so a plain close never
            // refreshes and a refresh runs once per click.
            Closed += ProjectDetailsView_Closed;
            Close();
        }

        private void ProjectDetailsView_Closed(object sender, System.EventArgs e)
        {
            Closed -= ProjectDetailsView_Closed;
            if (StaticInit.MainView is not MainView mainView) return;
            if (mainView.DataContext is not MainVM viewModel) return;
            viewModel.Refresh(RefreshTypeEnum.HardRefresh);
        }
    }
}
