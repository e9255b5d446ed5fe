/*
 * Draws the dashboard's gauges as lists of coloured bands. When the DataContext becomes a
 * DashboardVM, its DashboardUpdated callback is set to queue a rebuild of the U-value, heat gain
 * and daylight gauges on the UI thread. A change to the SelectedCode dependency property rebuilds
 * the glazing gauge from that code's limit. Both builders read the colour strings that the Loaded
 * handler fills from resources, so those fields stay null until Loaded has run. When
 * FPConvert.IsMetric is false, the boundaries are converted with FPConvert.
 */
using DorneVex.Enums;
using DorneVex.Utils;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.View.UserControls
{
    /// <summary>
    /// Interaction logic for DashboardUC.xaml
    /// </summary>
    public partial class DashboardUC : UserControl
    {
        #region Private Variables

        /// <summary>
        /// Resource colours kept in string form for GaugeObject.ItemColor and
        /// ItemWarningForeground; filled in DashboardUC_Loaded.
        /// </summary>
        private string _dashboardBlue;
        private string _dashboardGreen;
        private string _dashboardRed;
        private string _dashboardDarkYellow;
        private string _dashboardLightYellow;
        private string _dashboardGrayColor;

        #endregion

        #region Private Properties

        /// <summary>
        /// Null whenever DataContext is not a DashboardVM.
        /// </summary>
        private DashboardVM MyDataContext => DataContext as DashboardVM;

        #endregion

        #region Public Variables

        // Selected code dependency property
        public static readonly DependencyProperty SelectedCodeProperty
          = DependencyProperty.Register(nameof(SelectedCode), typeof(FPCodeModel), typeof(DashboardUC),
              new PropertyMetadata(null, SelectedCodeChangedCallback));

        public FPCodeModel SelectedCode
        {
            get { return (FPCodeModel)GetValue(SelectedCodeProperty); }
            set { SetValue(SelectedCodeProperty, value); }
        }

        /// <summary>
        /// WPF raises this only when the value actually changes, including a change to null, which
        /// SelectedCodeChanged ignores.
        /// </summary>
        private static void SelectedCodeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DashboardUC)d).SelectedCodeChanged();
        }

        #endregion

        #region Constructor

        public DashboardUC()
        {
            InitializeComponent();

            DataContextChanged += DashboardUC_DataContextChanged;
            Loaded += DashboardUC_Loaded;
        }

        #endregion

        #region Event Handlers

        private void DashboardUC_Loaded(object sender, RoutedEventArgs e)
        {
            // FindResource searches this control's resources, then up its tree to the application
            // resources, and throws if a key is not found.
            _dashboardBlue = FindResource("DashboardBlueColor").ToString();
            _dashboardGreen = FindResource("DashboardGreenColor").ToString();
            _dashboardRed = FindResource("DashboardRedColor").ToString();
            _dashboardDarkYellow = FindResource("DashboardDarkYellow").ToString();
            _dashboardLightYellow = FindResource("DashboardLightYellow").ToString();
            _dashboardGrayColor = FindResource("DashboardGray").ToString();
        }

        private void DashboardUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Nothing to hook when the new context is not a DashboardVM.
            if (MyDataContext == null)
            {
                return;
            }

            MyDataContext.DashboardUpdated = () =>
            {
                // BeginInvoke queues the rebuild on the UI thread and returns at once, so the view
                // model may raise DashboardUpdated from a background thread without waiting for
                // the gauges.
                Dispatcher.BeginInvoke(new Action(OnDashboardUpdated));
            };
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// In metric units the U-value gauge is green from 0 to MinimumFacadePerformance and red
        /// ('too high') from there to 5; a minimum of 1.5 gives bands 0–1.5 and 1.5–5. In imperial
        /// units the colours and warnings swap, and the limits pass through the UValue conversion.
        /// </summary>
        private void OnDashboardUpdated()
        {
            // UValue chart
            List<GaugeObject> uValueGaugeItems = new List<GaugeObject>()
            {
                new GaugeObject()
                { StartValue = 0,
                  EndValue = FPConvert.IsMetric ? MyDataContext.MinimumFacadePerformance : FPConvert.Convert(FPConvertEnum.UValue_SquareMeters_K_to_SquareFeet_F_h, 5d),
                  ItemColor = FPConvert.IsMetric ? _dashboardGreen : _dashboardRed,
                  ItemWarning = FPConvert.IsMetric
                      ? string.Empty
                      : "too low",
                  ItemWarningForeground = FPConvert.IsMetric
                      ? null
                      : _dashboardRed },
                new GaugeObject()
                { StartValue = FPConvert.IsMetric ? MyDataContext.MinimumFacadePerformance : FPConvert.Convert(FPConvertEnum.UValue_SquareMeters_K_to_SquareFeet_F_h, 5d),
                  EndValue = FPConvert.IsMetric ? 5d : FPConvert.Convert(FPConvertEnum.UValue_SquareMeters_K_to_SquareFeet_F_h, MyDataContext.MinimumFacadePerformance),
                  ItemColor = FPConvert.IsMetric ? _dashboardRed : _dashboardGreen,
                  ItemWarning = FPConvert.IsMetric
                      ? "too high"
                      : string.Empty,
                  ItemWarningForeground = FPConvert.IsMetric
                      ? _dashboardRed
                      : null },

            };

            // Assigning a new list replaces the previous bands as a whole.
            uValueChart.Items = uValueGaugeItems;


            // heat gain chart
            var midPoint = FPConvert.IsMetric ? 15d : FPConvert.MetricHeatGain_To_ImperialHeatGain(15d);
            var seventyFivePercentMark = FPConvert.IsMetric ? 25d : FPConvert.MetricHeatGain_To_ImperialHeatGain(25d);
            var highEnd = FPConvert.IsMetric ? 40d : FPConvert.MetricHeatGain_To_ImperialHeatGain(40d);

            // In metric units the heat gain bands split at 15, 25 and 40: 0–15 blue 'too low',
            // 15–25 green, 25–40 red 'too high'. In imperial units the same three boundaries are
            // converted with MetricHeatGain_To_ImperialHeatGain.
            List<GaugeObject> heatGainGaugeItems = new List<GaugeObject>()
            {
                new GaugeObject()
                { StartValue = 0,
                  EndValue = midPoint,
                  ItemColor = _dashboardBlue,
                  ItemWarning = Properties.Resources.TooLow,
                  ItemWarningForeground = _dashboardBlue },
                 new GaugeObject()
                 { StartValue = midPoint,
                   EndValue = seventyFivePercentMark,
                   ItemColor = _dashboardGreen },
                 new GaugeObject()
                 { StartValue = seventyFivePercentMark,
                   EndValue = highEnd,
                   ItemColor = _dashboardRed,
                   ItemWarning = Properties.Resources.TooHigh,
                   ItemWarningForeground = _dashboardRed },
            };

            heatGainChart.Items = heatGainGaugeItems;


            // daylight chart
            List<GaugeObject> daylightGaugeItems = new List<GaugeObject>()
            {
                new GaugeObject()
                { StartValue = 0,
                  EndValue = 2,
                  ItemColor = _dashboardGrayColor,
                  ItemWarning = Properties.Resources.TooLow,
                  ItemWarningForeground = _dashboardBlue },
                 new GaugeObject()
                 { StartValue = 2,
                   EndValue = 8,
                   ItemColor = _dashboardDarkYellow},
                 new GaugeObject()
                 { StartValue = 8,
                   EndValue = 10,
                   ItemColor = _dashboardLightYellow,
                   ItemWarning = Properties.Resources.TooHigh,
                   ItemWarningForeground = _dashboardRed },
            };

            // Daylight bands are fixed at 0–2 gray 'too low', 2–8 dark yellow and 8–10 light
            // yellow 'too high', and they are not converted between unit systems.
            daylightChart.Items = daylightGaugeItems;
        }

        private void SelectedCodeChanged()
        {
            // Clearing the selection leaves the glazing gauge and its tooltip as they were.
            if (SelectedCode == null)
            {
                return;
            }

            // glazing percentage chart
            List<GaugeObject> glazingGaugeItems = new List<GaugeObject>()
            {
                new GaugeObject()
                {   StartValue = 0,
                    EndValue = SelectedCode.PercentageGlazing,
                    ItemColor = _dashboardBlue,
                    ItemWarning = string.Empty },
                new GaugeObject()
                {   StartValue = SelectedCode.PercentageGlazing,
                    EndValue = 100,
                    ItemColor = _dashboardGrayColor,
                    ItemWarning = Properties.Resources.TooHigh,
                    ItemWarningForeground = _dashboardRed },
            };

            // The code's PercentageGlazing splits the 0–100 scale: for 40, blue covers 0–40 and
            // the gray 'too high' band covers 40–100.
            percentageGlazingChart.Items = glazingGaugeItems;
            percentageGlazingChart.ToolTipText = $"Max % Glazing is {SelectedCode.PercentageGlazing} according to Code: {SelectedCode.CodeName}";
        }

        #endregion
    }
}
