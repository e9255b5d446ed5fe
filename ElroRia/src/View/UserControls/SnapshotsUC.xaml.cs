/*
 * Code-behind for the online reports panel of the tab menu; its content is bound to SnapshotsVM.
 */
using System.Windows.Controls;

namespace ElroRia.View.UserControls
{
    public partial class SnapshotsUC : UserControl
    {
        public SnapshotsUC()
        {
            InitializeComponent();
        }
    }
}
