/*
 * WPF user control whose constructor just builds the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace GlassDatabase.View
{
    /// <summary>
    /// MainUC
    /// </summary>
    public partial class MainUC : UserControl
    {
        public MainUC()
        {
            InitializeComponent();
        }
    }
}
