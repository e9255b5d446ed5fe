/*
 * Defines a WPF user control with one bindable double, CentreOfGlazing, stored as a registered
 * dependency property that defaults to 0.0.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenmeTec.View.Controls
{
    /// <summary>
    /// Interaction logic for UCZoneCentre.xaml
    /// </summary>
    public partial class UCZoneCentre : UserControl
    {
        //Dependency Property
        public static readonly DependencyProperty CentreOfGlazingProperty =
            DependencyProperty.Register(nameof(CentreOfGlazing), typeof(double), typeof(UCZoneCentre), new PropertyMetadata(0.0));

        public UCZoneCentre()
        {
            InitializeComponent();
        }

        public double CentreOfGlazing
        {
            // The wrapper only reads and writes the dependency property, so bindings and styles
            // stay in effect; the cast holds because registration fixes the type as double.
            get { return (double)GetValue(CentreOfGlazingProperty); }
            set { SetValue(CentreOfGlazingProperty, value); }
        }
    }
}
