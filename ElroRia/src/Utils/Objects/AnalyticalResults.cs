/*
 * Holds one analysis result set for binding: monthly average values and monthly peak loads. Each
 * has a yearly figure that is derived when its list is assigned. The list setter updates the
 * yearly property first, so both change notifications fire. An empty list sets the yearly value to
 * -1.
 */
using DorneVex.Base;
using ElroRia.Utils.Objects.ApiObjects;
using System.Collections.Generic;
using System.Linq;

namespace ElroRia.Utils.Objects
{
    public class AnalyticalResults : BindableBase
    {
        //FIELDS=========================
        public List<double> _monthlyAverages;
        private double _yearlyAverage;

        private List<PeakLoadObject> _monthlyPeaks;
        private double _yearlyPeak;

        //PROPERTIES=========================
        public List<double> MonthlyAverages
        {
            get
            {
                return _monthlyAverages;
            }
            set
            {
                _monthlyAverages = value;
                // The value must not be null. Index 12 is read as the yearly average, so a
                // non-empty list needs at least 13 entries; for example, twelve months followed by
                // the year value.
                YearlyAverage = value.Count > 0 ? value[12] : -1;
                OnPropertyChanged(() => MonthlyAverages);
            }
        }
        public double YearlyAverage
        {
            get
            {
                return _yearlyAverage;
            }
            set
            {
                _yearlyAverage = value;
                OnPropertyChanged(() => YearlyAverage);
            }
        }

        public List<PeakLoadObject> MonthlyPeaks
        {
            get
            {
                return _monthlyPeaks;
            }
            set
            {
                _monthlyPeaks = value;
                // The yearly peak is the value of the last entry, not the maximum of the list. For
                // entries with values 5, 9 and 7, it is 7.
                YearlyPeak = value.Count > 0 ? value.Last().value : -1;
                OnPropertyChanged(() => MonthlyPeaks);
            }
        }
        public double YearlyPeak
        {
            get
            {
                return _yearlyPeak;
            }
            set
            {
                _yearlyPeak = value;
                OnPropertyChanged(() => YearlyPeak);
            }
        }
    }
}
