/*
 * Holds the three corner points of a triangle in 3D space.
 */
using System.Windows.Media.Media3D;

namespace ElroRia.Utils.Objects
{
    public class FPTriangle
    {
        public Point3D Point_1 { get; set; } = new Point3D(0, 0, 0);

        public Point3D Point_2 { get; set; } = new Point3D(0, 0, 0);

        public Point3D Point_3 { get; set; } = new Point3D(0, 0, 0);

        /// <summary>
        /// The initializers set every corner to the origin, but this only constructor overwrites
        /// all three, so every instance starts with the caller's points.
        /// </summary>
        public FPTriangle(Point3D p1, Point3D p2, Point3D p3)
        {
            Point_1 = p1;
            Point_2 = p2;
            Point_3 = p3;
        }
    }
}
