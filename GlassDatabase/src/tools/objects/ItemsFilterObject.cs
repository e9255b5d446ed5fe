/*
 * Min and max bounds for UV, SHGC and VLT, which start as NaN. Passed unchanged to the FilterBy
 * methods, a NaN bound removes every item.
 */
namespace GlassDatabase.tools.objects
{
    public class ItemsFilterObject
    {
        #region properties
        public double MinUvalue { get; set; } = double.NaN;
        public double MaxUvalue { get; set; } = double.NaN;
        public double MinShgc { get; set; } = double.NaN;
        public double MaxShgc { get; set; } = double.NaN;
        public double MinVlt { get; set; } = double.NaN;
        public double MaxVlt { get; set; } = double.NaN;
        #endregion
    }
}
