/*
 * Bundles an iteration number with a list of wall analytical surfaces and a list of sun direction
 * vectors.
 */
using ElroRia.Model;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElroRia.Utils.Objects
{
    public class BitmapCalculatorItemObject
    {
        public int IterationID { get; set; }
        public List<FPWallSurfaceModel> AnalyticalSurfaces { get; set; }
        public List<Vector3D> SunDirections { get; set; }
    }
}
