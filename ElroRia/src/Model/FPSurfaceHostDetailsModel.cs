/*
 * One host of a surface, with its id, name, element count and coverage value.
 */
using ElroRia.Utils.Objects;

namespace ElroRia.Model
{
    public class FPSurfaceHostDetailsModel
    {
        public int NumberOfElements { get; set; }
        public int HostId { get; set; }
        public string HostName { get; set; }
        public double Coverage { get; set; }
    }
}
