/*
 * Holds a mesh as 3D vertex points and integer indices into them.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ZenmeTec.ViewModels.Objects
{
    public class HGeometry
    {
        public List<Point3D> Vertices { get; set; }

        public List<int> Indices { get; set; }
    }
}
