/*
 * Code-behind for the dashboard charts panel. The constructor reads the dashboard brushes and sets
 * fixed bar colours. When a view model is attached, the panel draws at once if its items are
 * ready, then redraws whenever the view model raises ChartUpdated. Each redraw rewrites the chart
 * headers, rebuilds the colour bands from the current maximum values and enables the go-back
 * button unless nothing is selected. Switching tabs passes the tab's Tag number back to the view
 * model as SelectionDisplay.
 */
using DorneVex.Objects;
using DorneVex.UserControls;
using ElroRia.Enums;
using ElroRia.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using TabControl = System.Windows.Controls.TabControl;

namespace ElroRia.View.UserControls
{
    /// <summary>
    /// Interaction logic for ChartsUC.xaml
    /// </summary>
    public partial class ChartsUC : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// This is a hard cast, so a DataContext of any other type throws InvalidCastException,
        /// while a null DataContext gives null.
        /// </summary>
        private ChartsVM MyDataContext => (ChartsVM) DataContext;
        public const int OPTIMAL_HEATGAIN_START = 15;
        public const int OPTIMAL_HEATGAIN_END = 25;

        private readonly Brush   _fenestraBlue;
        private readonly Brush   _creamRed;
        private readonly Brush   _creamGreen;
        private readonly Brush   _grayColor;
        private readonly Brush   _darkYellow;

        public ChartsUC()
        {
            InitializeComponent();

            _fenestraBlue = FindResource("DashboardBlueColor") as Brush;
            _creamRed     = FindResource("DashboardRedColor") as Brush;
            _creamGreen   = FindResource("DashboardGreenColor") as Brush;
            _grayColor    = FindResource("DashboardGray") as Brush;
            _darkYellow   = FindResource("DashboardDarkYellow") as Brush;

            // The chart controls take colours as strings, so each brush is passed as its ToString
            // text.
            if (_fenestraBlue != null) glazingChartUC.BarChartForeground = _fenestraBlue.ToString();
            if (_grayColor != null)
            {
                glazingChartUC.BarChartBackground = _grayColor.ToString();
                shadingChartUC.BarChartForeground = _grayColor.ToString();
            }

            shadingChartUC.BarChartBackground = Brushes.LightGray.ToString();
            DataContextChanged += ChartsUC_DataContextChanged;
        }

        private void ChartsUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ChartsVM oldContext) oldContext.ChartUpdated -= OnChartUpdated;
            if (MyDataContext == null) return;
            // The panel draws straight away only when the view model already holds its items;
            // otherwise the first draw waits for ChartUpdated.
            if (MyDataContext.ItemsInitialized) SetItems(MyDataContext.CurrentSurfaceSelection);
            MyDataContext.ChartUpdated += OnChartUpdated;
        }

        private void OnChartUpdated(SelectionEnum selectionState)
        {
            // The redraw is queued on this control's dispatcher, so the chart controls are
            // only updated on their own thread, whichever thread raises the event.
            Dispatcher.BeginInvoke((() => SetItems(selectionState)));
        }

        private void SetItems(SelectionEnum selectionState)
        {
            SetHeaders(selectionState);
            SetColorRanges();

            Dispatcher.BeginInvoke((() => { 
                goBackSelectionBtn.IsEnabled = selectionState != SelectionEnum.None; 
            }));
        }

        private void SetHeaders(SelectionEnum selectionState)
        {
            // Building and None both give "Building", Surface gives "Selected Item", and any other
            // state gives "Selected Items".
            string selection = selectionState is SelectionEnum.Building or SelectionEnum.None ? "Building" :
                selectionState == SelectionEnum.Surface ? "Selected Item" : "Selected Items";
            
            glazingChartUC.Header = selection + " glazing";
            solarLoadChartUC.Header = selection + " solar load";
            glazingChartUC.Header = selection + " glazing";
            solarLoadChartUC.Header = selection + " solar load";
            daylightChartUC.Header = selection + " daylighting";
            shadingChartUC.Header = selection + " shading";
            
            glazingChartUC.SubHeader = daylightChartUC.SubHeader = $"Value per {selection} (%)";
            
            // The HeatGainPeaks flag picks the label "Peak" or "Average" to match the values being
            // shown.
            string type = MyDataContext.HeatGainPeaks ? "Peak" : "Average";
            solarLoadChartUC.SubHeader = $"{type} value {selection} {Utils.Units.HeatGain}";
            shadingChartUC.SubHeader = $"Value per {selection} (% DIRECT SOLAR HOURS)";
        }

        private void SetColorRanges()
        {
            // Max throws InvalidOperationException on an empty sequence, so both value collections
            // must hold at least one item before a redraw.
            double solarLoadMax = MyDataContext.FacadeHeatGainValues.Max(i => i.Value);
            solarLoadChartUC.ColorPattern = SetSolarLoadColorPattern(solarLoadMax);
            
            double daylightMax = MyDataContext.FacadeDaylightValues.Max(i => i.Value);
            // The maximum is cut down to an int before use, so 7.8 becomes 7 and the top band runs
            // from 2 to 8.
            daylightChartUC.ColorPattern = SetDaylightingColorPattern((int)daylightMax);
        }
        
        /// <summary>
        /// The bands are 0 to 15 blue, 15 to 25 green, then red from 25 up to one above the largest
        /// value. For example, a maximum of 40 gives a red band of 25 to 41, so the top value
        /// always falls inside a band.
        /// </summary>
        private List<Tuple<double, double, string>> SetSolarLoadColorPattern(double maxValue) =>
            new()
            {
                new(0, 15, _fenestraBlue.ToString()),
                new(15, 25, _creamGreen.ToString()),
                new(25, maxValue + 1, _creamRed.ToString())
            };
        /// <summary>
        /// Values from 0 to 2 are grey. The yellow band runs from 2 up to one above the maximum, so
        /// the largest value falls inside it.
        /// </summary>
        private List<Tuple<int, int, string, bool>> SetDaylightingColorPattern(int max) =>
            new()
            {
                new (0, 2, _grayColor.ToString(), false), 
                new (2, max + 1, _darkYellow.ToString(), true)
            };

        private void ChartsTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MyDataContext == null) return;
            
            if (sender is TabControl tabControl && tabControl.SelectedItem is TabItem tab)
            {
                // The markup gives the tabs Tags 1 to 4, and these numbers are cast straight to
                // SelectionDisplayEnum, so the tab order must match the enum values.
                string number = tab.Tag.ToString();
                if (number != null) MyDataContext.SelectionDisplay = (Utils.Enums.SelectionDisplayEnum)int.Parse(number);
            }
        }
    }
}
