/*
 * Code-behind for the surface details panel of the tab menu; its content is bound to
 * SurfaceElementDetailsVM.
 */
using System.Windows.Controls;

namespace ElroRia.View.UserControls
{
    public partial class SurfaceElementDetailsUC : UserControl
    {
        public SurfaceElementDetailsUC()
        {
            InitializeComponent();
        }
    }
}
