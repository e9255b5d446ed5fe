/*
 * Code-behind for the model checker screen; constructing it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using ElroRia.View.UserControls.DiagnosticWizard;
using ElroRia.ViewModel;

namespace ElroRia.View.UserControls
{
    public partial class ModelCheckerUC : UserControl
    {
        public ModelCheckerUC()
        {
            InitializeComponent();
        }
    }
}
