/*
 * Draws a U-factor dial on a fixed scale from 0 to 4. The chart is split into a Fill-colored
 * segment up to the current UFactor and a light grey remainder. SetItems rebuilds those segments
 * and sets the chart's current value. It runs on Loaded and on every UFactor change. The
 * constructor picks the chart's unit label once, from the metric setting at the time it runs.
 */
using DorneVex.UserControls;
using ZenmeTec.View.Controls.ControlModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ZenmeTec.View.Controls
{
    public partial class UCUFactorDial : UserControl
    {
        /// <summary>
        /// The 0.0 default never triggers the callback, so the first drawing of an unset dial comes
        /// from the Loaded handler.
        /// </summary>
        public static readonly DependencyProperty UFactorProperty =
          DependencyProperty.Register("UFactor", typeof(double), typeof(UCUFactorDial),
            new PropertyMetadata(0.0, UFactorChangedCallback));

        public double UFactor
        {
            get { return (double)GetValue(UFactorProperty); }
            set { SetValue(UFactorProperty, value); }
        }

        public static readonly DependencyProperty UnitProperty =
          DependencyProperty.Register("Unit", typeof(string), typeof(UCUFactorDial));

        public string Unit
        {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        
        /// <summary>
        /// Fill has no default value; SetItems calls ToString on it, so it has to be set before the
        /// first rebuild.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(SolidColorBrush), typeof(UCUFactorDial));

        public SolidColorBrush Fill
        {
            get { return (SolidColorBrush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        internal void SetItems()
        {
            // For example, UFactor 1.6 yields a colored segment from 0 to 1.6 and a grey segment
            // from 1.6 to 4.
            uFactorChart.Items = new List<Guage>()
            {
                new Guage()
                {
                   StartValue = 0,
                   EndValue = UFactor,
                   ItemColor = Fill.ToString()

                },
                new Guage()
                {
                   StartValue = UFactor,
                   EndValue = 4,
                   ItemColor = "#DDDDDD"
                }
            };
            uFactorChart.CurrentValue = UFactor;
        }

        private static void UFactorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UCUFactorDial)d).SetItems();
        }

        public UCUFactorDial()
        {
            InitializeComponent();
            // The unit text is written straight to the chart, not through this control's Unit
            // property. A later change of the metric setting does not relabel a dial that already
            // exists.
            uFactorChart.Unit = DorneVex.Utils.FPConvert.IsMetric ? "W/m² K" : "BTU/hr ft²";
            this.Loaded += UCUFactorDial_Loaded;
        }

        /// <summary>
        /// Covers dials whose UFactor never changes from its default, since no change callback runs
        /// for them.
        /// </summary>
        private void UCUFactorDial_Loaded(object sender, RoutedEventArgs e)
        {
            SetItems();
        }
    }
}
