using System.Windows;
using System.Windows.Controls;

namespace ElsaFen.View.UserControls
{
    /// <summary>
    /// Логика взаимодействия для AddCurtainWalIItemUC.xaml
    /// </summary>
    public partial class AddCurtainWalIItemUC : UserControl
    {
        public AddCurtainWalIItemUC()
        {
            InitializeComponent();
        }
    }
}
