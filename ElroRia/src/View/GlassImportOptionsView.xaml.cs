/*
 * Window offering glass import choices as two radio buttons; its apply button only closes the
 * window, and no choice is read here.
 */
using System.Windows;
using DorneVex.Base;

namespace ElroRia.View
{
    /// <summary>
    /// Interaction logic for GlassImportOptionsView.xaml
    /// </summary>
    public partial class GlassImportOptionsView : WindowBase
    {
        public GlassImportOptionsView()
        {
            InitializeComponent();
        }

        private void ApplyCB_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
