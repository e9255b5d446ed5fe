/*
 * Captures one wall surface's Id, bottom-left, top-left and bottom-right corners and its height
 * scaled by 1000, for use when grouping surfaces.
 */
using System.Linq;
using ElroRia.Model;
using ElroRia.Utils;
using SharpDX;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class CurtainWallPoints
    {
        public int Id { get; }
        public Vector3 LeftCorner { get; set; }
        public Vector3 TopLeftCorner { get; set; }
        public Vector3 RightCorner { get; set; }

        public double Height { get; }

        public bool IsAssigned { get; set; }

        public CurtainWallPoints(FPWallSurfaceModel surface)
        {
            Id = surface.Id.ElementId;

            LeftCorner = surface.GetBounds().GetCorners().Last();

            // Keeps the left corner's X and Z and takes Y from the bounds maximum.
            TopLeftCorner = new Vector3 (LeftCorner.X, surface.GetBounds().Maximum.Y, LeftCorner.Z);

            var bottomLine =
                surface.BottomLine().ToLineGeometry3D().Lines.First();
            // Takes whichever end of the bottom line is not almost equal to the left corner.
            RightCorner = bottomLine.P0.IsAlmostEqualTo(LeftCorner)
                ? bottomLine.P1
                : bottomLine.P0;

            Height = surface.Height * 1000;
        }
    }
}
