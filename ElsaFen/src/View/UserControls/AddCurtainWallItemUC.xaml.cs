/*
 * Code-behind of a WPF user control that only loads its XAML layout and holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElsaFen.View.UserControls
{
    /// <summary>
    /// Логика взаимодействия для AddCurtainWallItemUC.xaml
    /// </summary>
    public partial class AddCurtainWallItemUC : UserControl
    {
        public AddCurtainWallItemUC()
        {
            InitializeComponent();
        }
    }
}
