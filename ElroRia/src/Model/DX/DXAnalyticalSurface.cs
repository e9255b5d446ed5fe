/*
 * One exported analytical surface: area, facing, orientation, type and the id of its space (-1
 * when it has none).
 */
using System.Windows.Media.Media3D;
using DorneVex.Model;
using ElroRia.Utils.Enums;

namespace ElroRia.Model.DX
{
    public class DXAnalyticalSurface : DXElement
    {
        public double Area { get; set; }
        public Point3D Normal { get; set; }
        public Orientation Orientation { get; set; }
        public int SpaceId { get; set; }
        public AnalyticalSurfaceTypeEnum Type { get; set; }
    }
}
