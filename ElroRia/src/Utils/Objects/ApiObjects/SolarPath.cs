/*
 * Holds solar_path, a list of double rows, alongside SolarPath_Indices, whose integers are named
 * for month, day, hour, sun azimuth and sun altitude.
 */
using System.Collections.Generic;

namespace ElroRia.Utils.Objects.ApiObjects
{
    public class SolarPath
    {
        public SolarPath_Indices indices { get; set; }
        public List<List<double>> solar_path { get; set; }
    }

    public class SolarPath_Indices
    {
        public int month { get; set; }
        public int day { get; set; }
        public int hour { get; set; }
        public int sun_azimuth { get; set; }
        public int sun_altitude { get; set; }
    }
}
