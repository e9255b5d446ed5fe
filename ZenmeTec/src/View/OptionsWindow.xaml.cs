using System.Windows;
using System.Windows.Controls;
using ZenmeTec.ViewModels;

namespace ZenmeTec.View
{
    /// <summary>
    /// The options dialog; its view model saves the options and then closes it.
    /// </summary>
    public partial class OptionsWindow : Window
    {
        private readonly OptionsVM _vm;

        public OptionsWindow(OptionsVM vm)
        {
            InitializeComponent();
            DataContext = _vm = vm;
            vm.OnClose = Close;
        }

        private void CalculationBasis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _vm.UpdateCalcMethod();
        }
    }
}
