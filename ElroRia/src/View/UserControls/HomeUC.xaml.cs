/*
 * Code-behind for the home screen; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using ElroRia.ViewModel;

namespace ElroRia.View.UserControls
{
    public partial class HomeUC : UserControl
    {
        public HomeUC()
        {
            InitializeComponent();
        }
    }
}
