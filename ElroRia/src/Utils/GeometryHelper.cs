/*
 * Derives energy-analysis inputs from one wall surface and its space: sill and head heights,
 * altitude and perimeter zone depth. Static helpers also give any surface's altitude and a space's
 * level. InitWallSurface must run first, because every instance method reads the stored surface.
 * Model distances are multiplied by 0.3048, the foot-to-metre factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using ElroRia.Model;
using ElroRia.Utils.Enums;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace ElroRia.Utils;

public class GeometryHelper
{
    private FPWallSurfaceModel _surface;
    /// <summary>
    /// Together with _highestPoint, this gives the vertical range that GetCillHeight and
    /// GetHeadHeight divide by when they scale glazing Y values.
    /// </summary>
    private Point3D _lowestPoint;
    private Point3D _highestPoint;
    public void InitWallSurface(FPWallSurfaceModel surfaceElement)
    {
        _surface = surfaceElement;
        var points = surfaceElement.Faces.SelectMany(i => i.Points).ToList();
        _lowestPoint = points.OrderBy(i => i.Y).FirstOrDefault();
        _highestPoint = points.OrderByDescending(i => i.Y).FirstOrDefault();
    }

    public double GetCillHeight()
    {
        var walls = _surface.Walls.Select(i => i.Element).OfType<FPWallBaseModel>().ToList();
        // Walls made only of curtain elements get a fixed sill. All is true on an empty list, so a
        // surface with no base-model walls also takes this branch.
        if (walls.All(i => (i as FPWallElementModel)?.Kind == WallKindEnum.Curtain) || walls.All(i => i is FPCurtainSystemElementModel))
            return 0.1;

        var glazings = _surface.SurfaceElements.OfType<FPGlazingElementModel>().ToList();
        if (!glazings.Any()) return 0.9;

        // Heights are measured only when every glazing has category id -2000014. The lowest Y of
        // each glazing is averaged, taken above the surface's lowest point, scaled by space height
        // over the stored vertical range and rounded to three places; otherwise the fixed 0.9 applies.
        if (glazings.All(i => i.CategoryId == -2000014))
        {
            var heights = new List<double>();
            foreach (var glazing in glazings)
            {
                heights.Add(glazing.Faces.SelectMany(i => i.Points).Min(i => i.Y));
            }

            return Math.Round((heights.Average() - _lowestPoint.Y) * _surface.Space.Height / Math.Abs(_highestPoint.Y - _lowestPoint.Y), 3);
        }

        return 0.9;
    }
    public double GetHeadHeight()
    {
        var walls = _surface.Walls.Select(i => i.Element).OfType<FPWallBaseModel>().ToList();
        // This mirrors GetCillHeight but uses each glazing's highest Y and a fixed 2.1 default.
        // Curtain walls stop 0.1 below the surface height.
        if (walls.All(i => (i as FPWallElementModel)?.Kind == WallKindEnum.Curtain) || walls.All(i => i is FPCurtainSystemElementModel))
            return Math.Round(_surface.Height - 0.1, 3);

        var glazings = _surface.SurfaceElements.OfType<FPGlazingElementModel>().ToList();
        if (!glazings.Any()) return 2.1;

        if (glazings.All(i => i.CategoryId == -2000014))
        {
            var heights = new List<double>();
            foreach (var glazing in glazings)
            {
                heights.Add(glazing.Faces.SelectMany(i => i.Points).Max(i => i.Y));
            }

            return Math.Round((heights.Average() - _lowestPoint.Y) * _surface.Space.Height / Math.Abs(_highestPoint.Y - _lowestPoint.Y), 3);
        }

        return 2.1;
    }

    public double GetAltitude()
    {
        var v1 = new Vector3(0, _surface.GetBounds().Minimum.Y, 0);
        var v2 = new Vector3(0, 0, 0);

        // The distance from (0, minY, 0) to the origin is |minY|, so a bottom at -10 gives 3.048.
        return Vector3.Distance(v1, v2) * 0.3048;
    }

    public double GetPerimeterDepth(double maxPerimeterZone)
    {
        double distance = double.MaxValue;
        var surfaceElementBounds = _surface.GetBounds();
        var surfaceCenter = surfaceElementBounds.Center;
        // The ray starts at the bounds centre and points opposite the surface normal, with Y
        // dropped so it stays horizontal.
        var surfaceNormal = new Vector3(-(float)_surface.Normal.X, 0, -(float)_surface.Normal.Z);
        var surfaceRay = new Ray(surfaceCenter, surfaceNormal);

        foreach (var face in _surface.Space.Faces)
        {
            var faceNormal = face.CalculateNormal();
            // Faces parallel to the surface itself, and near-horizontal faces with |normal Y|
            // above 0.9, are skipped.
            if (faceNormal.IsAlmostEqualTo(_surface.Normal.ToVector3(), 0.002))
                continue;

            if (faceNormal.Y > 0.9 || faceNormal.Y < -0.9)
                continue;

            var faceTriangles = face.Points.GetTriangles();
            foreach (var triangle in faceTriangles)
            {
                var v1 = triangle.Point_1.ToVector3();
                var v2 = triangle.Point_2.ToVector3();
                var v3 = triangle.Point_3.ToVector3();
                if (Collision.RayIntersectsTriangle(ref surfaceRay, ref v1, ref v2, ref v3, out float ray))
                {
                    var d = ray * 0.3048;
                    if (d > 0.001 && d < distance)
                        distance = d;
                }
            }
        }

        var d1 = distance < maxPerimeterZone ? distance : maxPerimeterZone;
        // The nearest hit beyond 0.001 wins, capped at maxPerimeterZone. With no hit the cap is
        // returned, and a result not above 0.001 falls back to 6.
        return d1 > 0.001 ? d1 : 6;
    }

    public static double GetAltitude(FPAnalyticalSurfaceModel surface)
    {
        var surfaceElementBounds = surface.GetBounds();
        var v1 = new Vector3(0, surfaceElementBounds.Minimum.Y, 0);
        var v2 = new Vector3(0, 0, 0);
        return Vector3.Distance(v1, v2) * 0.3048;
    }


    public static FPLevelModel GetLevel(FPMeshElementModel space, List<FPLevelModel> levels)
    {
        var minAlt = space.GetBounds().Minimum.Y;
        // This returns the first level whose Offset lies within 1.5 of the space's lowest Y, or
        // null if none does.
        return levels.FirstOrDefault(i => Math.Abs(i.Offset - minAlt) < 1.5);
    }
}
