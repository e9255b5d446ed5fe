/*
 * Code-behind for a WPF user control that loads its XAML and exposes its data context as an
 * AddShadingVM; the depth and height key and mouse handlers contain no statements.
 */
using DorneVex.UserControls;
using ElroRia;
using ValviTro.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValviTro.View.UserControls
{
    /// <summary>
    /// Interaction logic for AddShadingUC.xaml
    /// </summary>
    public partial class AddShadingUC : UserControl
    {
        /// <summary>
        /// The cast throws InvalidCastException if DataContext holds another type, and yields null
        /// while DataContext is unset.
        /// </summary>
        AddShadingVM MyDataContext { get => (AddShadingVM)DataContext; }
        public AddShadingUC()
        {
            InitializeComponent();
        }

        private void shadingDepthValueTb_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void shadingHeightSldr_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void shadingHeightValueTb_KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
