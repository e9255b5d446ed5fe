/*
 * One element group on a surface, identified by category, with its count, a glazing flag and the
 * group's thermal properties.
 */
using ElroRia.Utils.Objects;

namespace ElroRia.Model
{
    public class FPSurfaceElementDetailsModel
    {
        public int NumberOfElements { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public bool IsGlazing { get; set; }
        public FPAnalyticalProperties Properties { get; set; }
    }
}
