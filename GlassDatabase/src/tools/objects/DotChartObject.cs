/*
 * A chart point: a payload that the converters and DotChartCompare cast to GlassModel, plus X, Y
 * and weight values.
 */
namespace GlassDatabase.tools.objects
{
    public class DotChartObject
    {
        #region properties
        public object Item { get; set; }
        public  double ValueX { get; set; }
        public double ValueY { get; set; }
        public double Weight { get; set; }
        #endregion
    }
}
