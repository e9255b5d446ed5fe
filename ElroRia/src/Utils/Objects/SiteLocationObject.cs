/*
 * Pairs a site location enum value with a display name and a maintenance factor.
 */
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.Objects
{
    public class SiteLocationObject
    {
        public string Name { get; set; }

        public SiteLocationEnum Location { get; set; }

        public double MaintenanceFactor { get; set; }
    }
}
