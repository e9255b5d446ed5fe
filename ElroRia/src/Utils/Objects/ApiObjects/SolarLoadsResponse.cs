/*
 * Response holding monthly solar values, their peaks, and individual items keyed by month, day and
 * hour.
 */
using System.Collections.Generic;

namespace ElroRia.Utils.Objects.ApiObjects
{
    public class SolarLoadsResponse
    {
        public List<double> monthly_solar_data { get; set; }
        public List<PeakLoadObject> monthly_solar_data_peaks { get; set; }
        public List<SolarLoadItemObject> data { get; set; }
    }
}
