/*
 * Keeps a two-segment gauge in step with OrientationValue: the first segment runs from 0 to the
 * value, the second from the value to 360, and the gauge's current value and unit text come from
 * OrientationValue and Orientation. The gauge is rebuilt once on Loaded and again on every
 * OrientationValue change, while a change to Orientation alone does not rebuild it.
 */
using ZenmeTec.View.Controls.ControlModels;
using System.Windows;
using System.Windows.Controls;

namespace ZenmeTec.View.Controls
{
    /// <summary>
    /// Interaction logic for UCOrientationDial.xaml
    /// </summary>
    public partial class UCOrientationDial : UserControl
    {
        public UCOrientationDial()
        {
            InitializeComponent();
            // Covers a dial whose OrientationValue keeps its default 0.0, because no change
            // callback fires then.
            this.Loaded += UCOrientationDial_Loaded;
            
        }

        private void UCOrientationDial_Loaded(object sender, RoutedEventArgs e)
        {
            SetItems();
        }

        public static readonly DependencyProperty OrientationValueProperty =
          DependencyProperty.Register("OrientationValue", typeof(double), typeof(UCOrientationDial),
          new PropertyMetadata(defaultValue: 0.0, OrientationChangedCallback));

        public double OrientationValue
        {
            get { return (double)GetValue(OrientationValueProperty); }
            set { SetValue(OrientationValueProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation", typeof(string), typeof(UCOrientationDial));

        public string Orientation
        {
            get { return (string)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private void SetItems()
        {
            // Both segments get the same color, so a value of 90 gives segments 0–90 and 90–360
            // that differ only in span.
            this.orientationChart.Items = new System.Collections.Generic.List<Guage> 
            {new Guage(){StartValue=0,EndValue=OrientationValue,ItemColor="#FFFFFF"},
             new Guage(){StartValue=OrientationValue, EndValue=360,ItemColor="#FFFFFF"}
            };
            this.orientationChart.CurrentValue = OrientationValue;
            this.orientationChart.Unit = Orientation;
        }

        private static void OrientationChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UCOrientationDial ucOrientation = (UCOrientationDial)d;
            ucOrientation.SetItems();
        }
    }
}
