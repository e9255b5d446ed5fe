/*
 * Code-behind for a settings window that shows placeholder text when the creation-phase combo box
 * has no selection, and closes the window on click.
 */
using System.Windows;
using System.Windows.Controls;
using DorneVex.Base;
using CyreNia.ViewModel;
using DorneVex.UserControls;

namespace CyreNia.View
{
    public partial class EnergyModelSettingsView : WindowBase
    {
        public EnergyModelSettingsView()
        {
            InitializeComponent();
        }

        private void CreationPhaseComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not ComboBox comboBox) return;
            // SelectedIndex is -1 when nothing is chosen, so the box shows placeholder text
            // instead of staying blank.
            if (comboBox.SelectedIndex == -1)
            {
                comboBox.Text = "- Not Selected -";
            }
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
