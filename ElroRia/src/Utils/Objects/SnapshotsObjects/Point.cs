/*
 * Plain x, y, z coordinate triple used by Points.
 */
namespace ElroRia.Utils.Objects.SnapshotsObjects
{
    public class Point
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }
}
