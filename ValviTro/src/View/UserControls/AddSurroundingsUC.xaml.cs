/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup, adding no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using ValviTro.ViewModel;

namespace ValviTro.View.UserControls
{
    /// <summary>
    /// Interaction logic for AddSurroundingsUC.xaml
    /// </summary>
    public partial class AddSurroundingsUC : UserControl
    {
        public AddSurroundingsUC()
        {
            InitializeComponent();
        }
    }
}
