/*
 * Supplies the unit label strings for display. Each toggled property checks FPConvert.IsMetric
 * again every time it is read, so the labels follow a change of unit system without being cached
 * or rebuilt. The percent and fraction labels stay the same in both systems.
 */
using DorneVex.Utils;

namespace ElroRia.Utils
{
    public class Units
    {
        #region Imperial/Metric Toggle

        public static string Area
        {
            get
            {
                return FPConvert.IsMetric ? "m²" : "ft²";
            }
        }

        public static string GlassPerformance
        {
            get
            {
                return FPConvert.IsMetric ? "W/(m²K)" : "BTU/ft² hr";
            }
        }
        public static string SolidPerformance
        {
            get
            {
                return FPConvert.IsMetric ? "W/(m²K)" : "ft²F hr/BTU";
            }
        }

        /// <summary>
        /// This changes the name of the quantity, not only its unit. The metric label is U-Value
        /// and the imperial label is R-Value. This matches SolidPerformance, whose imperial unit is
        /// the reciprocal form.
        /// </summary>
        public static string URValue
        {
            get
            {
                return FPConvert.IsMetric ? "U-Value" : "R-Value";
            }
        }

        public static string HeatGain
        {
            get
            {
                return FPConvert.IsMetric ? "W/m²" : "BTU/ft² hr";
            }
        }

        public static string LengthLarge
        {
            get
            {
                return FPConvert.IsMetric ? "m" : "ft";
            }
        }
        public static string LengthSmall
        {
            get
            {
                return FPConvert.IsMetric ? "mm" : "ft";
            }
        }

        #endregion

        #region Unit Method

        public static string PercentUnit
        {
            get
            {
                return "%";
            }
        }

        /// <summary>
        /// Unlike the other members, Fraction is a settable static field rather than a get-only
        /// property.
        /// </summary>
        public static string Fraction = "Fraction";

        #endregion
    }
}
