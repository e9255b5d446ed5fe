/*
 * Extension helpers that turn wall and window faces into SharpDX geometry and measure it: normals
 * come from cross products averaged over a face's triangles, areas from Heron's formula summed
 * over triangles, and heights and widths from axis-aligned bounding boxes. Openings are subtracted
 * by deleting every wall vertex that AlmostEqual matches, within 0.01 per axis, to an opening
 * vertex. ToGeometry then projects the remaining points to 2D, orders them by angle around their
 * centroid, triangulates them with SweepLinePolygonTriangulator and rebuilds a mesh.
 * CutMehGeometry slices a window mesh with horizontal planes at sill and head height and passes
 * the result to Simplify, which keeps border points, drops collinear ones and re-triangulates.
 * Most methods expect flat point lists in groups of three, one triangle each, with Y as the
 * vertical axis.
 */
using DorneVex;
using DorneVex.Enums;
using DorneVex.Extensions;
using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Triangle = HelixToolkit.Wpf.SharpDX.Geometry3D.Triangle;

namespace ElroRia.Utils
{
    /// <summary>
    /// Holds no state; every member reads only its arguments, except the FPTriangle area, which
    /// also reads AppInit.Instance.InternalUnits.
    /// </summary>
    public static class GeometryExtensions
    {

        /// <summary>
        /// Calculates the normal of a triangle.
        /// </summary>
        /// <param name="triangle">The triangle.</param>
        /// <returns>A vector representing the normal.</returns>
        public static SharpDX.Vector3 CalculateNormal(this FPTriangle triangle)
        {

            // The winding Point_1, Point_2, Point_3 sets the sign of the result. Example: (0,0,0),
            // (1,0,0), (0,1,0) gives the cross product (1,0,0) × (0,1,0) = (0,0,1).
            SharpDX.Vector3 p1 = triangle.Point_1.ToVector3();
            SharpDX.Vector3 p2 = triangle.Point_2.ToVector3();
            SharpDX.Vector3 p3 = triangle.Point_3.ToVector3();

            // calculate Vector1 and Vector2
            SharpDX.Vector3 va = p2 - p1;
            SharpDX.Vector3 vb = p3 - p1;

            // calculate cross vector and normalize it
            SharpDX.Vector3 normal = SharpDX.Vector3.Cross(va, vb);
            // A degenerate triangle, with collinear or repeated points, gives a zero cross
            // product; SharpDX's Normalize leaves a zero-length vector unchanged rather than
            // producing a unit vector.
            normal.Normalize();

            return normal;
        }

        public static SharpDX.Vector3 CalculateNormal(this FaceObject face)
        {
            // Averages the per-triangle unit normals, so every triangle counts equally whatever
            // its size. The average is not renormalized, so triangles facing different ways give a
            // vector shorter than one. Points must hold a multiple of three entries.
            return AverageNormal(GetTriangles(face.Points).Select(i => i.CalculateNormal().ToVector3D()).ToList()).ToVector3();
        }

        public static SharpDX.Vector3 CalculateNormal(this DXFace face)
        {
            // Same as the FaceObject overload, but it reads DXFace.Vertices.
            return AverageNormal(GetTriangles(face.Vertices).Select(i => i.CalculateNormal().ToVector3D()).ToList()).ToVector3();
        }

        /// <summary>
        /// Returns the area of mesh surface.
        /// </summary>
        /// <param name="meshes">The meshes.</param>
        /// <returns>Area.</returns>
        public static double GetArea(this List<FaceObject> meshes)
        {
            // Sums the Heron areas of every triangle across all faces, so the unit scaling in the
            // FPTriangle overload applies to each term.
            var area = GetTriangles(meshes).Sum(i => i.GetArea());

            return area;
        }
        public static double GetArea(this MeshGeometry3D mesh)
        {
            // Enumerates HelixToolkit's indexed Triangles and measures raw model coordinates with
            // no unit scaling, unlike the FPTriangle path.
            var area = mesh.Triangles.Sum(i => i.GetArea());
            return area;
        }

        /// <summary>
        /// Calculates the area of a triangle represented by 3 3D points.
        /// </summary>
        /// <param name="triangle">The triangle.</param>
        /// <returns>System.Double.</returns>
        static double GetArea(this FPTriangle triangle)
        {
            SharpDX.Vector3 point1 = triangle.Point_1.ToVector3();
            SharpDX.Vector3 point2 = triangle.Point_2.ToVector3();
            SharpDX.Vector3 point3 = triangle.Point_3.ToVector3();

            // Edge lengths stay as measured when InternalUnits is Imperial and are multiplied by
            // 0.3048 otherwise; the same factor is applied to all three sides.
            double pointDistance1 = AppInit.Instance.InternalUnits == InternalUnitsEnum.Imperial ?
                                        SharpDX.Vector3.Distance(point1, point2):
                                        SharpDX.Vector3.Distance(point1, point2) * 0.3048 ;
            double pointDistance2 = AppInit.Instance.InternalUnits == InternalUnitsEnum.Imperial ?
                                        SharpDX.Vector3.Distance(point2, point3):
                                        SharpDX.Vector3.Distance(point2, point3) * 0.3048 ;

            double pointDistance3 = AppInit.Instance.InternalUnits == InternalUnitsEnum.Imperial ?
                                        SharpDX.Vector3.Distance(point3, point1):
                                        SharpDX.Vector3.Distance(point3, point1) * 0.3048 ;

            // Heron's formula, with s as the semi-perimeter. Example: sides 3, 4 and 5 give s = 6
            // and sqrt(6·3·2·1) = 6.
            double s = (pointDistance1 + pointDistance2 + pointDistance3) / 2d;

            // For a near-degenerate triangle, rounding can make one factor slightly negative and
            // the root NaN; the List<DXFace> overload filters those results out.
            return Math.Sqrt(s * (s - pointDistance1) * (s - pointDistance2) * (s - pointDistance3));
        }
        public static double GetArea(this List<DXFace> faces)
        {
            // NaN areas are dropped so that one near-degenerate triangle does not turn the whole
            // sum into NaN.
            var area = faces.GetTriangles().Select(i => i.GetArea()).Where(i => double.IsNaN(i) == false).Sum();

            return area;
        }
        /// <summary>
        /// Calculates the area of a triangle represented by 3 3D points.
        /// </summary>
        /// <param name="triangle">The triangle.</param>
        /// <returns>System.Double.</returns>
        static double GetArea(this Triangle triangle)
        {
            // Works in float precision on the mesh's own coordinates, with no unit scaling and no
            // NaN filtering.
            float pointDistance1 = SharpDX.Vector3.Distance(triangle.P0, triangle.P1);
            float pointDistance2 = SharpDX.Vector3.Distance(triangle.P1, triangle.P2);
            float pointDistance3 = SharpDX.Vector3.Distance(triangle.P2, triangle.P0);

            float s = (pointDistance1 + pointDistance2 + pointDistance3) / 2;

            return Math.Sqrt(s * (s - pointDistance1) * (s - pointDistance2) * (s - pointDistance3));
        }

        public static float Lowest(this MeshGeometry3D mesh)
        {
            // Min and Max throw on an empty Positions collection.
            return mesh.Positions.Min(i => i.Y);
        }
        public static float Highest(this MeshGeometry3D mesh)
        {
            return mesh.Positions.Max(i => i.Y);
        }

        public static double ProjectToAngle(this double height, double angle)
        {
            // Scales a length by the sine of an angle given in degrees. Example: 3 at 30° gives
            // 1.5, and at 90° the length is unchanged.
            return height * (float)Math.Sin(angle.ToRadians());
        }
        public static double GetAngleToFloor(this MeshGeometry3D surface)
        {
            // Averages the Y components of the mesh's calculated normals. A vertical wall has
            // normal Y near 0, so asin gives 0 and the result is 90°; a face pointing straight up
            // gives 0°.
            var averageZ = surface.CalculateNormals().Average(i => i.Y);

            return 90 - Math.Asin(averageZ).ToDegrees();

        }

        public static double GetCillHeight(this MeshGeometry3D mesh, double cill)
        {

            var angle = mesh.GetAngleToFloor();

            // The sill offset is added to the lowest Y before projecting. For a vertical face the
            // angle is 90° and the sine is 1, so the result is simply Lowest() + cill.
            return (mesh.Lowest() + cill).ProjectToAngle(angle);
        }

        public static double GetHeight(this MeshGeometry3D mesh)
        {
            // Height is the Y extent of the axis-aligned bounding box of all positions.
            return mesh.Positions.ToList().GetHeight();
        }

        public static double GetHeight(this DXElement element)
        {
            return element.Faces.SelectMany(i => i.Vertices).Select(i => i.ToVector3()).ToList().GetHeight();
        }
        public static double GetHeight(this List<SharpDX.Vector3> positions)
        {
            // Per-axis minima and maxima give the box corners, and BoundingBox.Height is maxY −
            // minY; an empty list throws in Min.
            SharpDX.Vector3 minPoint = new SharpDX.Vector3(positions.Min(i => i.X), positions.Min(i => i.Y), positions.Min(i => i.Z));
            SharpDX.Vector3 maxPoint = new SharpDX.Vector3(positions.Max(i => i.X), positions.Max(i => i.Y), positions.Max(i => i.Z));

            var bbox = new SharpDX.BoundingBox(minPoint, maxPoint);

            return bbox.Height;
        }

        public static double GetWidth(this MeshGeometry3D mesh)
        {
            return mesh.Positions.ToList().GetWidth();
        }

        public static double GetWidth(this DXElement element)
        {
            return element.Faces.SelectMany(i => i.Vertices).Select(i => i.ToVector3()).ToList().GetWidth();
        }
        public static double GetWidth(this List<SharpDX.Vector3> positions)
        {
            // Uses the same bounding box as GetHeight.
            SharpDX.Vector3 minPoint = new SharpDX.Vector3(positions.Min(i => i.X), positions.Min(i => i.Y), positions.Min(i => i.Z));
            SharpDX.Vector3 maxPoint = new SharpDX.Vector3(positions.Max(i => i.X), positions.Max(i => i.Y), positions.Max(i => i.Z));

            var bbox = new SharpDX.BoundingBox(minPoint, maxPoint);

            // Both points share the centre Y, so the distance is the box diagonal in the X–Z
            // plane, sqrt(dx² + dz²). Example: X 0..3 and Z 0..4 give width 5, while a wall lying
            // along X gives just its X extent.
            SharpDX.Vector3 leftPoint = new SharpDX.Vector3(minPoint.X, bbox.Center.Y, minPoint.Z);
            SharpDX.Vector3 rightPoint = new SharpDX.Vector3(maxPoint.X, bbox.Center.Y, maxPoint.Z);
            return SharpDX.Vector3.Distance(leftPoint, rightPoint);
        }

        public static List<SharpDX.Vector3> RemoveOpening(this List<SharpDX.Vector3> geometry, List<SharpDX.Vector3> opening)
        {
            // Works on a copy, so the caller's list is untouched. Every wall vertex that
            // AlmostEqual matches to any opening point on X, Y and Z, with tolerance 0.01, is
            // removed, including all duplicates of a shared corner.
            var mesh = geometry.ToList();
            foreach (SharpDX.Vector3 point in opening)
            {

                mesh.RemoveAll(i =>
                {

                    return i.X.AlmostEqual(point.X, 0.01f) && i.Y.AlmostEqual(point.Y, 0.01f) && i.Z.AlmostEqual(point.Z, 0.01f);
                });
            }
            return mesh;
        }
        public static List<SharpDX.Vector3> RemoveOpenings(this List<SharpDX.Vector3> geometry, List<List<SharpDX.Vector3>> openings)
        {
            var mesh = geometry.ToList();
            // Flattens all openings into one point set, which gives the same result as calling
            // RemoveOpening once per opening.
            foreach (SharpDX.Vector3 point in openings.SelectMany(i => i))
            {

                mesh.RemoveAll(i =>
                {

                    return i.X.AlmostEqual(point.X, 0.01f) && i.Y.AlmostEqual(point.Y, 0.01f) && i.Z.AlmostEqual(point.Z, 0.01f);
                });
            }
            return mesh;
        }

        public static MeshGeometry3D ToGeometry(this List<SharpDX.Vector3> positions, List<SharpDX.Vector3> opening, SharpDX.Vector3 normal)
        {

            // Duplicates are removed first because triangle lists repeat shared corners. The 2D
            // lists keep the index order of points and holePositions, and the reordering below
            // relies on that.
            var points = positions.Distinct().ToList();
            var positions2d = points.ToVector2(normal);
            var holePositions = opening.Distinct().ToList();
            var holePositions2d = holePositions.ToVector2(normal);

            // The outline is sorted by ascending angle around its centroid and the hole by
            // descending angle, which gives them opposite windings. Angular sorting yields the
            // true boundary order only when every edge can be seen from the centroid, for example
            // on convex outlines.
            List<SharpDX.Vector2> newPosition2d = OrderClockwise(positions2d, false, out List<int> outsidePointsSequence);
            List<SharpDX.Vector2> newOpening2d = OrderClockwise(holePositions2d, true, out List<int> insidePointsSequence);

            // Ordering outside points
            List<SharpDX.Vector3> sortedOutsideList = new List<SharpDX.Vector3>();
            // The returned sequences map each sorted 2D point back to its 3D original, so
            // triangulator indices can be applied to the 3D positions.
            foreach (var item in outsidePointsSequence)
            {
                sortedOutsideList.Add(points[item]);
            }

            // Ordering inside points
            List<SharpDX.Vector3> sortedInsideList = new List<SharpDX.Vector3>();
            foreach (var item in insidePointsSequence)
            {
                sortedInsideList.Add(holePositions[item]);
            }

            // Without an opening, only the outline is triangulated. The indices are applied to the
            // outline points followed by the hole points, which is the order in which totalList is
            // built below.
            var indicies = newOpening2d.Count == 0 ?
                                        SweepLinePolygonTriangulator.Triangulate(newPosition2d) :

                                        SweepLinePolygonTriangulator.Triangulate(newPosition2d, new List<List<SharpDX.Vector2>> { newOpening2d });

            // A null result or any negative index counts as a failed triangulation; Simplify falls
            // back to its input mesh when null comes back.
            if (indicies == null || indicies.Any(i => i < 0))
                return null;

            var totalList = sortedOutsideList.ToList();
            totalList.AddRange(sortedInsideList);

            // Expands the indices into a flat triangle list in which each triangle owns three
            // positions. The index buffer is therefore just 0..n−1 and no vertices are shared.
            var triangleSequence = new List<SharpDX.Vector3>();
            foreach (var index in indicies)
            {
                triangleSequence.Add(totalList[index]);
            }
            List<int> insideIndex = new List<int>();
            for (int i = 0; i < triangleSequence.Count; i++)
            {
                insideIndex.Add(i);
            }

            var meshGeometry3D = new MeshGeometry3D();
            meshGeometry3D.Positions = new Vector3Collection(triangleSequence);

            meshGeometry3D.Indices = insideIndex.ToIntCollection();

            // A single normal is stored for the whole mesh rather than one per position.
            meshGeometry3D.Normals = new Vector3Collection(new List<SharpDX.Vector3> { normal });

            return meshGeometry3D;
        }

        private static List<SharpDX.Vector2> OrderClockwise(List<SharpDX.Vector2> positions, bool clockwise, out List<int> indices)
        {
            // Points are sorted by their atan2 angle about the centroid, which runs from −π to π,
            // so the ascending order starts just past the negative X direction.
            var centroid = positions.GetCentroid();
            var newPositions = clockwise ? positions.OrderByDescending(i => Math.Atan2(i.Y - centroid.Y, i.X - centroid.X)).ToList() :
                                 positions.OrderBy(i => Math.Atan2(i.Y - centroid.Y, i.X - centroid.X)).ToList();

            indices = new List<int>();
            foreach (var newPoint in newPositions)
            {
                // IndexOf returns the first equal point, so duplicates would map to the same
                // index; ToGeometry passes distinct points, which keeps the mapping one-to-one.
                indices.Add(positions.IndexOf(newPoint));
            }
            return newPositions;
        }

        public static List<SharpDX.Vector3> SortPointsCounterClockwise(List<SharpDX.Vector3> points, SharpDX.Vector3 normal)
        {
            // Orders points by the atan2 angle from the X and Y of normal to the X and Y of each
            // point. Descending order here, ascending in SortPointsClockwise.
            return points.OrderByDescending(point => CalculateAngle(point, normal)).ToList();
        }
        public static List<SharpDX.Vector3> SortPointsClockwise(List<SharpDX.Vector3> points, SharpDX.Vector3 normal)
        {
            return points.OrderBy(point => CalculateAngle(point, normal)).ToList();
        }
        static double CalculateAngle(SharpDX.Vector3 point, SharpDX.Vector3 normal)
        {
            return Math.Atan2(point.Y - normal.Y, point.X - normal.X);
        }
        public static List<SharpDX.Vector3> ToEarClipperPoints(this List<SharpDX.Vector3> positions, SharpDX.Vector3 normal, bool clockwise)
        {
            var startPositions = positions.Distinct().ToList();

            // The reference point is the one with the highest Y and, among ties, the smallest X,
            // so the ordering starts at the top-left corner with angle 0. Max throws on an empty
            // list.
            var maxY = startPositions.Max(i => i.Y);
            var topPoints = startPositions.Where(i => i.Y == maxY);
            var minX = topPoints.Min(i => i.X);
            var pointOfInterest = topPoints.First(i => i.X == minX);

            // Each point's angle is measured around the centroid from the reference point, over
            // 0–360 in the sense set by normal. When clockwise is false the list is sorted
            // descending, otherwise ascending.
            var origin = startPositions.GetCentroid();

            List<Tuple<double, SharpDX.Vector3>> dict = new List<Tuple<double, SharpDX.Vector3>>();

            foreach (var point in startPositions)
            {
                double angle = point.AngleBetween_360(pointOfInterest, origin, normal);
                dict.Add(new Tuple<double, SharpDX.Vector3>(angle, point));
            }

            if (!clockwise)

                return dict.OrderByDescending(i => i.Item1).Select(i => i.Item2).ToList();


            return dict.OrderBy(i => i.Item1).Select(i => i.Item2).ToList();
        }

        public static double AngleBetween_360(this SharpDX.Vector3 v1, SharpDX.Vector3 v2, SharpDX.Vector3 origin, SharpDX.Vector3 normal)
        {
            // DirectionTo subtracts its argument, so both vectors run from origin out to the
            // points.
            var vector1 = v1.DirectionTo(origin);
            var vector2 = v2.DirectionTo(origin);

            // AngleBetween gives only 0–180°, so the sign of the triple product with normal
            // decides the side. Example: 90° on the negative side becomes 270°.
            var angle = ((double)vector1.AngleBetween(vector2)).ToDegrees();

            if (vector1.OrientationTo(vector2, normal) < 0)
                angle = 360 - angle;

            return angle;
        }


        public static SharpDX.Vector3 DirectionTo(this SharpDX.Vector3 point1, SharpDX.Vector3 point2)
        {
            return new SharpDX.Vector3(point1.X - point2.X, point1.Y - point2.Y, point1.Z - point2.Z);
        }

        public static double OrientationTo(this SharpDX.Vector3 vector, SharpDX.Vector3 vector2, SharpDX.Vector3 normal)
        {
            // Expanded determinant equal to vector · (vector2 × normal). Its sign tells on which
            // side of the plane spanned by vector2 and normal the first vector lies, and it is
            // zero when the three vectors are coplanar.
            return vector.X * (vector2.Y * normal.Z - normal.Y * vector2.Z) - vector2.X * (vector.Y * normal.Z - normal.Y * vector.Z) + normal.X * (vector.Y * vector2.Z - vector2.Y * vector.Z);
        }


        public static SharpDX.Vector3 GetCentroid(this List<SharpDX.Vector3> vertices)
        {
            // An empty list returns the zero vector.
            if (vertices.Count == 0)
                return new SharpDX.Vector3();

            SharpDX.Vector3 average = vertices[0];

            // Start from the second element
            for (int i = 1; i < vertices.Count; i++)
            {
                // Running mean: after step i, average equals the mean of the first i+1 points.
                // Example: (0,0,0), (2,0,0), (4,0,0) give 1 and then 2 on X.
                average = average + (vertices[i] - average) / (i + 1);
            }

            return average;
        }
        public static SharpDX.Vector2 GetCentroid(this List<SharpDX.Vector2> vertices)
        {
            if (vertices.Count == 0)
                return new SharpDX.Vector2();

            SharpDX.Vector2 average = vertices[0];

            // Start from the second element
            for (int i = 1; i < vertices.Count; i++)
            {
                // Same running mean as the 3D overload, applied to 2D points.
                average = average + (vertices[i] - average) / (i + 1);
            }

            return average;
        }


        public static List<SharpDX.Vector2> ToVector2(this List<SharpDX.Vector3> vectors, SharpDX.Vector3 normal)
        {
            List<SharpDX.Vector2> vector2List = new List<SharpDX.Vector2>();

            foreach (SharpDX.Vector3 vector3 in vectors)
            {
                // The horizontal coordinate mixes X and Z, weighted by 1 − |normal.X| and 1 −
                // |normal.Z|, and the vertical coordinate keeps Y. A wall facing +Z gives (X, Y)
                // and one facing +X gives (Z, Y). For normal (0.707, 0, 0.707) both weights are
                // about 0.293.
                var x = vector3.X * (1 - Math.Abs(normal.X));
                var y = vector3.Z * (1 - Math.Abs(normal.Z));
                var xy = x + y;
                var z = vector3.Y;

                SharpDX.Vector2 vector2 = new SharpDX.Vector2(xy, z);
                vector2List.Add(vector2);
            }

            return vector2List;
        }








        public static FaceObject RemoveOpening(this FaceObject face, FPAnalyticalOpeningModel opening)
        {
            // The hole collects every point of every opening face, so all window vertices are
            // candidates for removal from the wall.
            var inBody = face.Points.ToVector3Collection();
            var hole = opening.Faces.SelectMany(i => i.Points).Select(i => i.ToVector3()).ToList();

            var inBodyList = inBody.ToList();
            var difference = inBodyList.RemoveOpening(hole);

            var normal = face.CalculateNormal();

            // The remaining wall points are triangulated with no hole list, so the opening affects
            // only which corners survive.
            var sh = difference.ToGeometry(new List<SharpDX.Vector3>(), normal);
            if (sh == null)
                return face;

            // Points are read from the new mesh's flat triangle list, which matches the
            // three-per-triangle layout that GetTriangles reads.
            var newFace = new FaceObject()
            {
                Points = sh.Positions.Select(i => new Point3D(i.X, i.Y, i.Z)).ToList(),
                Material = face.Material
            };


            return newFace;
        }

        public static FaceObject RemoveOpenings(this FaceObject face, List<FPAnalyticalOpeningModel> openings)
        {
            var inBody = face.Points.ToVector3Collection();
            // Only the first face of each opening is used, and First throws if an opening has no
            // faces.
            var hole = openings.Select(i => i.Faces.First().Points.ToVector3Collection().ToList()).ToList();

            var inBodyList = inBody.ToList();
            var difference = inBodyList.RemoveOpenings(hole);

            var normal = face.CalculateNormal();

            var sh = difference.ToGeometry(new List<SharpDX.Vector3>(), normal);
            if (sh == null)
                return face;

            var newFace = new FaceObject()
            {
                Points = sh.Positions.Select(i => new Point3D(i.X, i.Y, i.Z)).ToList(),
                Material = face.Material
            };


            return newFace;
        }


        public static FPWallSurfaceModel RemoveOpenings(this FPWallSurfaceModel surface)
        {
            // Null or empty Faces return the surface unchanged.
            if (surface.Faces == null || surface.Faces.Any() == false)
                return surface;

            List<FaceObject> totalFaces = new List<FaceObject>();
            // Only openings hosted by a glazing element count; null openings and openings without
            // a host are skipped.
            var windowOpenings = surface.AnalyticalOpenings.Where(i => i != null && i.HostElement != null && i.HostElement is FPGlazingElementModel).ToList();


            foreach (var face in surface.Faces)
            {
                totalFaces.Add(face.RemoveOpenings(windowOpenings));

            }

            // The surface is modified in place and also returned, so callers holding the same
            // instance see the new faces.
            surface.Faces = totalFaces;


            return surface;
        }


        public static MeshGeometry3D CutMehGeometry(this MeshGeometry3D opening, double cillHeight, double height)
        {
            // The cutting planes pass through the centre of the bounds in X and Z, so only their
            // height matters.
            var bounds = opening.Bound;

            MeshGeometry3D cutUp = null;
            MeshGeometry3D cutLow = null;

            // double.NaN.Equals(NaN) is true in .NET, so this branch runs only when height is a
            // real number. The head plane sits at cillHeight + height with normal −Y.
            if (!double.NaN.Equals(height))
            {
                var localHeight = (float)cillHeight + (float)height;
                var planeOrigin = new SharpDX.Vector3(bounds.Center.X, localHeight, bounds.Center.Z);
                var planeNormal = new SharpDX.Vector3(0, -1, 0);


                cutUp = MeshGeometryHelper.Cut(opening, planeOrigin, planeNormal);
            }

            if (!double.NaN.Equals(cillHeight))
            {
                var planeOrigin = new SharpDX.Vector3(bounds.Center.X, (float)cillHeight, bounds.Center.Z);
                var planeNormal = new SharpDX.Vector3(0, 1, 0);

                // The sill cut works on the head-cut result when there is one, so the two planes
                // trim the same mesh in turn. Example: cill 0.9 and height 1.2 place the planes at
                // Y 0.9 and 2.1.
                cutLow = MeshGeometryHelper.Cut(cutUp ?? opening, planeOrigin, planeNormal);
            }


            // The normal is taken from the uncut input mesh.
            var normal = opening.AverageNormal();

            // The mesh is simplified only when the sill cut ran; otherwise the input is returned.
            if (cutLow == null)
                return opening;

            var geometry = cutLow.Simplify(normal);

            return geometry;
        }

        public static MeshGeometry3D Simplify(this MeshGeometry3D mesh, SharpDX.Vector3 normal)
        {
            // Collects the positions referenced by the border-edge indices; repeated endpoints are
            // removed by Distinct further down.
            var borders = MeshGeometryHelper.FindBorderEdges(mesh);

            List<SharpDX.Vector3> positionList = new List<SharpDX.Vector3>();
            // A mesh with no border edges keeps all of its positions.
            if (borders.Count == 0)
            {
                positionList = mesh.Positions.ToList();
            }
            else
            {
                for (int i = 0; i < borders.Count; i++)
                {
                    positionList.Add(mesh.Positions[borders[i]]);
                }
            }

            // Collinear points are dropped, so each straight border run shrinks to its two end
            // points before re-triangulating.
            positionList = RemovePointsOnTheSameLine(positionList.Distinct().ToList()).ToList();

            var newGeometry = positionList.ToGeometry(new List<SharpDX.Vector3>(), normal);

            // If triangulation fails, the unsimplified mesh is returned.
            return newGeometry == null ? mesh : newGeometry;
        }

        private static IEnumerable<SharpDX.Vector3> RemovePointsOnTheSameLine(List<SharpDX.Vector3> positions)
        {
            List<SharpDX.Vector3> list = new List<SharpDX.Vector3>();
            // Checks every pair i, j against every other point. A point is marked when the detour
            // through it equals the direct distance, rounded to two decimals, meaning it lies on
            // segment i–j. Example: for (0,0,0) and (2,0,0), the point (1,0,0) gives 2 = 1 + 1 and
            // is marked. The cost is cubic in the number of points.
            for (int i = 0; i < positions.Count - 1; i++)
            {
                for (int j = i + 1; j < positions.Count; j++)
                {
                    // Comparing by value, the filter skips any point equal to position i or
                    // position j.
                    foreach (var pos in positions.Where(k => k != positions[i] && k != positions[j]))
                    {
                        var pointDistance1 = SharpDX.Vector3.Distance(positions[i], positions[j]);
                        var pointDistance2 = SharpDX.Vector3.Distance(positions[i], pos);
                        var pointDistance3 = SharpDX.Vector3.Distance(positions[j], pos);

                        if (Math.Round(pointDistance1, 2) == Math.Round(pointDistance2 + pointDistance3, 2))
                        {
                            list.Add(pos);
                        }

                    }
                }
            }



            // Marked points are removed from a copy; Remove takes only the first equal entry, and
            // the input is already distinct.
            var newList = positions.ToList();
            foreach (var pos in list.Distinct())
            {
                newList.Remove(pos);
            }
            return newList;
        }

        public static SharpDX.Vector3 AverageNormal(this MeshGeometry3D mesh)
        {
            Vector3Collection normals = mesh.CalculateNormals();
            // Per-component average of the calculated normals, not renormalized.
            return new SharpDX.Vector3(normals.Average(i => i.X), normals.Average(i => i.Y), normals.Average(i => i.Z));
        }

        public static Vector3D AverageNormal(this List<Vector3D> normals)
        {
            // Average throws on an empty list, so callers must pass at least one normal.
            var summedX = normals.Average(i => i.X);
            var summedY = normals.Average(i => i.Y);
            var summedZ = normals.Average(i => i.Z);

            return new Vector3D(summedX, summedY, summedZ);
        }

        /// <summary>
        /// Gets the triangles.
        /// </summary>
        /// <param name="faces">The faces.</param>
        /// <returns>List&lt;FPTriangle&gt;.</returns>
        public static List<FPTriangle> GetTriangles(this List<FaceObject> faces)
        {
            List<FPTriangle> fPTriangles = new List<FPTriangle>();

            foreach (FaceObject face in faces)
            {
                // Each face contributes its flat triangle list, and the results from all faces are
                // concatenated in order.
                var tris = GetTriangles(face.Points);

                fPTriangles.AddRange(tris);

            }
            return fPTriangles;
        }

        public static List<FPTriangle> GetTriangles(this List<DXFace> faces)
        {
            List<FPTriangle> fPTriangles = new List<FPTriangle>();

            foreach (DXFace face in faces)
            {
                var tris = GetTriangles(face.Vertices);

                fPTriangles.AddRange(tris);

            }
            return fPTriangles;
        }

        public static List<FPTriangle> GetTriangles(this List<Point3D> positions)
        {
            List<FPTriangle> triangles = new List<FPTriangle>();
            // Reads the points three at a time as one triangle; a count that is not a multiple of
            // three makes positions[i + 1] or positions[i + 2] throw.
            for (int i = 0; i < positions.Count; i += 3)
            {
                Point3D p1 = positions[i];
                Point3D p2 = positions[i + 1];
                Point3D p3 = positions[i + 2];
                triangles.Add(new FPTriangle(p1, p2, p3));
            }
            return triangles;
        }
        public static MeshGeometry3D ToMeshGeometry(this FPMeshElementModel meshModel, SharpDX.Vector3 normal)
        {
            var mesh = meshModel.ToMeshGeometry();

            // Replaces the normals computed by the parameterless overload with the single supplied
            // normal.
            mesh.Normals = new Vector3Collection() { normal };
            return mesh;
        }



        public static Orientation GetOrientation(this SharpDX.Vector3 normal)
        {
            // Measures the angle from −Z to the normal (0–180°) and mirrors it to 360 − angle when
            // X is negative, giving a 0–360 bearing for ToOrientation. Example: (−1,0,0) is 90°
            // from −Z and becomes 270°.
            var angle = ((double)new SharpDX.Vector3(0, 0, -1).AngleBetween(normal)).ToDegrees();
            return ((normal.X < 0) ? (360 - angle) : angle).ToOrientation();
        }




        public static MeshGeometry3D ToMeshGeometry(this FPMeshElementModel meshModel)
        {
            // All face points are concatenated without merging, so each triangle keeps its own
            // three vertices and the indices are simply 0..n−1.
            List<Point3D> points = meshModel.Faces.SelectMany(i => i.Points).ToList();

            // Create a list of indices that reference the vertices in the vertex positions collection
            List<int> indices = new List<int>();
            for (int i = 0; i < points.Count; i++)
            {
                indices.Add(i);
            }

            // Create the mesh geometry object
            MeshGeometry3D meshGeometry = new MeshGeometry3D();
            meshGeometry.Positions = points.ToVector3Collection();
            meshGeometry.Indices = indices.ToIntCollection();
            // Normals are computed from this unshared vertex layout.
            meshGeometry.Normals = meshGeometry.CalculateNormals();


            return meshGeometry;
        }

        public static MeshGeometry3D ToMeshGeometry(this FaceObject face, SharpDX.Vector3 normal)
        {
            // Create a list of indices that reference the vertices in the vertex positions collection
            List<int> indices = new List<int>();
            // Same unshared layout as the FPMeshElementModel overload, but with one
            // caller-supplied normal instead of computed ones.
            for (int i = 0; i < face.Points.Count; i++)
            {
                indices.Add(i);
            }

            // Create the mesh geometry object
            MeshGeometry3D meshGeometry = new MeshGeometry3D();
            meshGeometry.Positions = face.Points.ToVector3Collection();
            meshGeometry.Indices = indices.ToIntCollection();
            meshGeometry.Normals = new Vector3Collection() { normal };


            return meshGeometry;
        }




    }
}
