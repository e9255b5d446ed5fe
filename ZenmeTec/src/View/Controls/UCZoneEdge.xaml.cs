using System.Windows.Controls;

namespace ZenmeTec.View.Controls
{
    /// <summary>
    /// Interaction logic for UCZoneEdge.xaml
    /// </summary>
    public partial class UCZoneEdge : UserControl
    {
        public UCZoneEdge()
        {
            InitializeComponent();
        }
    }
}
