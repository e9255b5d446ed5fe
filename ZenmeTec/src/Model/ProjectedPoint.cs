/*
 * Pairs a face UV coordinate with its distance to a reference plane.
 */
using Autodesk.Revit.DB;

namespace ZenmeTec.Model
{
    public class ProjectedPoint
    {
        public ProjectedPoint(UV uv, double dist)
        {
            UVPoint = uv;
            DistanceToReferencePlane = dist;
        }
        public UV UVPoint { get; set; }
        public double DistanceToReferencePlane { get; set; }
    }
}
