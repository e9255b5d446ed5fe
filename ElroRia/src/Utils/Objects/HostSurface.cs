/*
 * Links an analytical surface to its host building element and stores the surface's bounding box.
 */
using ElroRia.Model;
using SharpDX;

namespace ElroRia.Utils.Objects
{
    public class HostSurface
    {
        public FPBuildingElementModel Host { get; set; }

        public BoundingBox SurfaceBounds { get; set; }

        public FPAnalyticalSurfaceModel Surface { get; set; }
    }
}
