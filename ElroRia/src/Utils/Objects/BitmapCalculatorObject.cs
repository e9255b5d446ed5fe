/*
 * Records one numeric result for a surface in a given iteration. All three values default to zero.
 */
namespace ElroRia.Utils.Objects
{
    public class BitmapCalculatorObject
    {
        public int Iteration { get; set; } = 0;
        public int SurfaceId { get; set; } = 0;
        public double Result { get; set; } = 0;
    }
}
