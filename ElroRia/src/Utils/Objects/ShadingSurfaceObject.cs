/*
 * Holds a surface number, its area in pixels, its shading percentage and an associated
 * System.Drawing bitmap.
 */
namespace ElroRia.Utils.Objects
{
    public class ShadingSurfaceObject
    {
        public int SurfaceNumber { get; set; }
        public int PixelsArea { get; set; }
        public double PercentageShading { get; set; }
        public System.Drawing.Bitmap Bitmap { get; set; }
    }
}
