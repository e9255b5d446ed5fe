/*
 * Draws a frame-percentage dial as two chart segments: one from 0 to PercentageFrame in the Fill
 * color, and a light grey one from there up to 100. SetItems rebuilds both segments and moves the
 * chart's current value. It runs once on Loaded and again on every change of PercentageFrame. Fill
 * is only read during a rebuild, so changing Fill alone does not redraw the dial.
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
    public partial class UCPercFrameDial : UserControl
    {
        /// <summary>
        /// The default of 0.0 means the change callback never fires if the value is never set,
        /// which is why Loaded also calls SetItems.
        /// </summary>
        public static readonly DependencyProperty PercentageFrameProperty =
          DependencyProperty.Register("PercentageFrame", typeof(double), typeof(UCPercFrameDial),
            new PropertyMetadata(0.0, PercFrameChangedCallback));

        public double PercentageFrame
        {
            get { return (double)GetValue(PercentageFrameProperty); }
            set { SetValue(PercentageFrameProperty, value); }
        }

        /// <summary>
        /// Fill has no default value, and SetItems calls ToString on it, so it must be set before
        /// the control loads or PercentageFrame changes.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(SolidColorBrush), typeof(UCPercFrameDial));

        public SolidColorBrush Fill
        {
            get { return (SolidColorBrush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public void SetItems()
        {
            // Replaces the whole list instead of editing it, so the chart receives a new Items
            // value. For example, PercentageFrame 30 gives a colored segment from 0 to 30 and a
            // grey one from 30 to 100.
            percFrameChart.Items = new List<Guage>()
            {
                new Guage()
                {
                   StartValue = 0,
                   EndValue = PercentageFrame,
                   ItemColor = Fill.ToString()

                },
                new Guage()
                {
                   StartValue = PercentageFrame,
                   EndValue = 100,
                   ItemColor = "#DDDDDD"
                }
            };

            percFrameChart.CurrentValue = PercentageFrame;
        }

        private static void PercFrameChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UCPercFrameDial)d).SetItems();
        }

        public UCPercFrameDial()
        {
            InitializeComponent();
            this.Loaded += UCPercFrameDial_Loaded;
        }

        /// <summary>
        /// Draws the dial even when PercentageFrame was left at its default and no change callback
        /// ran.
        /// </summary>
        private void UCPercFrameDial_Loaded(object sender, RoutedEventArgs e)
        {
            SetItems();
        }
    }
}
