/*
 * Supplies extension and static helpers that the façade analysis code calls on building elements,
 * analytical surfaces, 3D points, chart bitmaps and cached result files. The geometry helpers
 * flatten element trees through GetAllElements and then reduce the points of their faces to
 * bounds, centroids, bottom lines or interpolated positions. These helpers treat Y as the vertical
 * axis. The default-property helpers and GetGeometryOrientation read global state from
 * AppInit.Instance and StaticBuildingData, so that state must be loaded before they are called.
 * The remaining helpers are pure conversions: they parse cached file names and turn solar-load
 * items into dates.
 */
using DorneVex;
using DorneVex.AppHelpers;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Objects;
using DorneVex.Utils.Converters;
using HelixToolkit.Wpf.SharpDX;
using NLog;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.Utils.Objects.ApiObjects;
using Newtonsoft.Json;
using SharpDX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Point = System.Windows.Point;

namespace ElroRia.Utils
{
    /// <summary>
    /// Holds only stateless static members, so any thread may call it. Several members read the
    /// global AppInit and StaticBuildingData singletons and depend on their current contents.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Drops the "OST_" prefix and puts a space before every capital letter except the first,
        /// so OST_CurtainWallPanels becomes "Curtain Wall Panels".
        /// </summary>
        public static string ToFriendlyName(this BuiltInCategoryEnum category)
        {
            var items = Regex.Split(category.ToString().Replace("OST_", string.Empty), @"(?<!^)(?=[A-Z])");
            string name = string.Empty;
            for (int i = 0; i < items.Length; i++)
            {
                name += i == 0 ? $"{items[i]}" : $" {items[i]}";
            }

            return name;
        }

        /// <summary>
        /// Returns items of type T first, then all other non-null items. OfType drops nulls, and
        /// Union removes duplicates by default equality, so the result can be shorter than the
        /// input.
        /// </summary>
        public static IEnumerable OrderByPriorityType<T>(this IEnumerable items) where T : class
        {
            var priorityItems = items.OfType<T>();
            var nonPriorityItems = items.OfType<object>().Where(i => i is not T);
            return priorityItems.Union(nonPriorityItems);
        }

        /// <summary>
        /// Indices run 0..n-1 in input order, so no vertex is shared and the positions must already
        /// be laid out as consecutive triangles.
        /// </summary>
        public static HelixToolkit.Wpf.SharpDX.MeshGeometry3D ToGeometry(this IEnumerable<Point3D> positions)
        {
            var indixes = new List<int>();
            var list = positions.ToList();
            for (int i = 0; i < list.Count; i++) indixes.Add(i);
            return new HelixToolkit.Wpf.SharpDX.MeshGeometry3D()
            {
                Positions = list.ToVector3Collection(),
                Indices = indixes.ToIntCollection(),
            };
        }

        /// <summary>
        /// Averages every face point with a running mean. A point shared by several faces is
        /// counted once per face. An element with no points yields the origin.
        /// </summary>
        public static Point3D GetCentroid(this FPMeshElementModel element)
        {
            var points = element.Faces.SelectMany(i => i.Points).ToList();
            if (points.Count == 0) return new Point3D();

            var centroid = points[0];
            for (int i = 1; i < points.Count; ++i)
                centroid += ((points[i] - centroid) / (i + 1));
            return centroid;
        }

        public static SharpDX.BoundingBox GetBounds(this FPMeshElementModel element, float tolerance = 0f)
        {
            var items = new List<Point3D>();
            // A building element with children takes its bounds from its own faces plus those of
            // its Window and CurtainWallPanel descendants. All other descendants are ignored here.
            if (element is FPBuildingElementModel model && model.Children != null && model.Children.Any())
            {
                var children = model.Children.GetAllElements().Where(i => i.CategoryId == (int)BuiltInCategoryEnum.OST_Windows || i.CategoryId == (int)BuiltInCategoryEnum.OST_CurtainWallPanels).ToList();
                children.Add(model);
                // Deduplication by UniqueId stops an element that appears more than once in the
                // flattened tree from being counted twice.
                items.AddRange(children.DistinctByItem(i => i.Id.UniqueId).SelectMany(i => i.Faces.SelectMany(i => i.Points)).ToList());
            }
            else
            {
                items.AddRange(element.Faces.SelectMany(i => i.Points).ToList());
            }

            // With no points the default box is returned, whose minimum and maximum are both zero.
            if (items.Count == 0) return new SharpDX.BoundingBox();

            var minimum = new Vector3((float)items.Min(i => i.X), (float)items.Min(i => i.Y), (float)items.Min(i => i.Z));
            var maximum = new Vector3((float)items.Max(i => i.X), (float)items.Max(i => i.Y), (float)items.Max(i => i.Z));
            // Tolerance widens every axis on both sides. A box from (0,0,0) to (1,2,3) with
            // tolerance 0.5 becomes (−0.5,−0.5,−0.5) to (1.5,2.5,3.5).
            return new SharpDX.BoundingBox(minimum - tolerance, maximum + tolerance);
        }

        /// <summary>
        /// Unlike the single-element overload, this one takes the points of every descendant of a
        /// building element, not only windows and curtain panels.
        /// </summary>
        public static SharpDX.BoundingBox GetBounds(this IEnumerable<FPMeshElementModel> elements, float tolerance = 0f)
        {
            var items = new List<Point3D>();
            foreach (var element in elements)
            {
                if (element is FPBuildingElementModel model && model.Children != null && model.Children.Any())
                {
                    var children = model.Children.GetAllElements();
                    children.Add(model);
                    items.AddRange(children.DistinctByItem(i => i.Id.UniqueId).SelectMany(i => i.Faces.SelectMany(i => i.Points)).ToList());
                }
                else
                {
                    items.AddRange(element.Faces.SelectMany(i => i.Points).ToList());
                }
            }

            if (items.Count == 0) return new SharpDX.BoundingBox();

            var minimum = new Vector3((float)items.Min(i => i.X), (float)items.Min(i => i.Y), (float)items.Min(i => i.Z));
            var maximum = new Vector3((float)items.Max(i => i.X), (float)items.Max(i => i.Y), (float)items.Max(i => i.Z));
            return new SharpDX.BoundingBox(minimum - tolerance, maximum + tolerance);
        }

        public static SharpDX.BoundingBox GetBounds(this Vector3Collection vertices, float tolerance = 0f)
        {
            if (vertices.Count == 0) return new SharpDX.BoundingBox();
            var minimum = new Vector3(
                    (float)vertices.Min(i => i.X),
                    (float)vertices.Min(i => i.Y),
                    (float)vertices.Min(i => i.Z)
                );

            var maximum = new Vector3(
                   (float)vertices.Max(i => i.X),
                   (float)vertices.Max(i => i.Y),
                   (float)vertices.Max(i => i.Z)
               );
            return new SharpDX.BoundingBox(minimum - tolerance, maximum + tolerance);
        }

        /// <summary>
        /// The distance between the minimum and a point that differs only in Y equals the box's Y
        /// extent, scaled by 0.3048. A Y span of 10 gives 3.048.
        /// </summary>
        public static double GetElementHeight(this SharpDX.BoundingBox bounds)
        {
            var maxPoint = bounds.Minimum;
            var minPoint = new Vector3(bounds.Minimum.X, bounds.Maximum.Y, bounds.Minimum.Z);
            return Vector3.Distance(maxPoint, minPoint) * 0.3048;
        }

        /// <summary>
        /// Measures the horizontal diagonal across X and Z, scaled by 0.3048. Extents of dx=3 and
        /// dz=4 give 5 × 0.3048 = 1.524.
        /// </summary>
        public static double GetElementWidth(this SharpDX.BoundingBox bounds)
        {
            var maxPoint = bounds.Minimum;
            var minPoint = new Vector3(bounds.Maximum.X, bounds.Minimum.Y, bounds.Maximum.Z);
            return Vector3.Distance(maxPoint, minPoint) * 0.3048;
        }

        public static LineBuilder BottomLine(this FPMeshElementModel mesh, double height = Double.NaN)
        {
            var items = mesh.Faces.SelectMany(i => i.Points);
            // Reuses the sequence directly when it is already an array, which avoids a second
            // enumeration and copy.
            var points = (items as Point3D[]) ?? items.ToArray();

            // The NaN constant pattern matches NaN, so omitting height selects the lowest Y.
            // Points are then matched on exact equality, and if none match, the Min calls below
            // throw InvalidOperationException.
            var lowestPoint = height is Double.NaN ? points.Min(i => i.Y) : height;
            var positions = points.Where(i => i.Y == lowestPoint).ToList();

            // Start and end combine the per-axis minimum and maximum of the bottom points. The
            // line is therefore the diagonal of their bounding box, not a line through two actual
            // vertices.
            var start = new Vector3((float)positions.Min(i => i.X), (float)positions.Min(i => i.Y), (float)positions.Min(i => i.Z));
            var end = new Vector3((float)positions.Max(i => i.X), (float)positions.Max(i => i.Y), (float)positions.Max(i => i.Z));

            var lb = new LineBuilder();
            lb.AddLine(start, end);
            return lb;
        }

        /// <summary>
        /// Both mesh overloads flatten the face points and defer to the point overload below, so
        /// they share its rules on empty input and on the height value.
        /// </summary>
        public static Vector3 Evaluate(this FPMeshElementModel mesh, double ratio, double height = Double.NaN)
        {
            return mesh.Faces.SelectMany(i => i.Points).Evaluate(ratio, height);
        }

        public static Vector3 Evaluate(this IEnumerable<FPMeshElementModel> meshes, double ratio, double height = Double.NaN)
        {
            return meshes.SelectMany(i => i.Faces.SelectMany(m => m.Points)).Evaluate(ratio, height);
        }

        public static Vector3 Evaluate(this IEnumerable<Point3D> points, double ratio, double height = Double.NaN)
        {
            var items = points.ToList();
            // The lowest Y is always taken from the points themselves. The height argument only
            // overrides the Y of the returned position. An empty input makes Min throw
            // InvalidOperationException.
            var lowestPoint = items.Min(i => i.Y);
            var positions = items.Where(i => i.Y == lowestPoint).Distinct().ToList();

            Vector3 p1 = new Vector3(0, 0, 0);
            Vector3 p2 = new Vector3(0, 0, 0);

            // single position
            if (positions.Count == 1)
            {
                // With a single bottom point, p2 stays at the origin. Ratio 0 then returns that
                // point's X and Z, and larger ratios move the result toward the origin.
                p1 = positions[0].ToVector3();
            }
            // multiple positions
            else
            {
                var point1 = positions[0].ToVector3();
                var point2 = positions.Last().ToVector3();

                // At this point p1 is still the origin, so the bottom point nearer the origin
                // becomes the start of the interpolation.
                if (Vector3.Distance(p1, point1) < Vector3.Distance(p1, point2))
                {
                    p1 = point1;
                    p2 = point2;
                }
                else
                {
                    p1 = point2;
                    p2 = point1;
                }
            }

            // This is linear interpolation by ratio in X and Z. With p1 (0,0,0), p2 (10,0,4) and
            // ratio 0.25, the result is x=2.5 and z=1.
            var x = p1.X + ((p2.X - p1.X) / 100) * (ratio * 100);
            var y = Double.IsNaN(height) ? lowestPoint : height;
            var z = p1.Z + ((p2.Z - p1.Z) / 100) * (ratio * 100);
            return new Vector3((float)x, (float)y, (float)z);
        }

        public static Vector3 Round(this Vector3 value, int decimalPlaces)
        {
            // Clamps the precision to the range 3..9, so a request for 2 places rounds to 3 and a
            // request for 12 rounds to 9.
            decimalPlaces = decimalPlaces < 3 ? 3 : decimalPlaces;
            decimalPlaces = decimalPlaces > 9 ? 9 : decimalPlaces;
            var x = (float)Math.Round(value.X, decimalPlaces);
            var y = (float)Math.Round(value.Y, decimalPlaces);
            var z = (float)Math.Round(value.Z, decimalPlaces);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Compares each axis separately rather than using Euclidean distance. The default 1e-9 is
        /// far below float precision, so in effect it demands exact equality.
        /// </summary>
        public static bool IsAlmostEqualTo(this Vector3 v1, Vector3 v2, double tolerance = 1e-9)
        {
            var dx = Math.Abs(v1.X - v2.X);
            var dy = Math.Abs(v1.Y - v2.Y);
            var dz = Math.Abs(v1.Z - v2.Z);
            return dx <= tolerance && dy <= tolerance && dz <= tolerance;
        }

        public static bool HasAnalyticalProperties(this FPAnalyticalProperties properties)
        {
            // A value counts as present only inside the open range (0, 1000). Zero, negatives and
            // values of 1000 or more all count as absent, and any one present value is enough.
            bool hasUValue = properties.UValue > 0 && properties.UValue < 1000;
            bool hasVT = properties.VisualLightTransmittance > 0 && properties.VisualLightTransmittance < 1000;
            bool hasSHGC = properties.SolarHeatGainCoeff > 0 && properties.SolarHeatGainCoeff < 1000;

            return hasUValue || hasVT || hasSHGC;
        }

        /// <summary>
        /// Applies the same open-range test as the FPAnalyticalProperties overload, to the DX
        /// property model.
        /// </summary>
        public static bool HasAnalyticalProperties(this DXProperties properties)
        {
            bool hasUValue = properties.UValue > 0 && properties.UValue < 1000;
            bool hasVT = properties.VisualLightTransmittance > 0 && properties.VisualLightTransmittance < 1000;
            bool hasSHGC = properties.SolarHeatGainCoeff > 0 && properties.SolarHeatGainCoeff < 1000;

            return hasUValue || hasVT || hasSHGC;
        }

        /// <summary>
        /// Tests the thermal set (U-value, R-value, thermal mass) instead of the optical one, using
        /// the same (0, 1000) range.
        /// </summary>
        public static bool HasThermalProperties(this FPAnalyticalProperties properties)
        {
            bool hasUValue = properties.UValue > 0 && properties.UValue < 1000;
            bool hasRValue = properties.ThermalResistance > 0 && properties.ThermalResistance < 1000;
            bool hasThermalMass = properties.ThermalMass > 0 && properties.ThermalMass < 1000;

            return hasUValue || hasRValue || hasThermalMass;
        }

        /// <summary>
        /// Copies every cached result field onto the live surface, overwriting whatever values it
        /// held. A null on either side leaves the surface unchanged.
        /// </summary>
        public static void InsertCachedDataToSurafce(this FPWallSurfaceModel surface, FPSurfaceCacheModel cachedSurface)
        {
            if (surface is null || cachedSurface is null) return;
            surface.VerticalSkyAngle = cachedSurface.VerticalSkyAngle;
            surface.PercentageGlazing = cachedSurface.PercentageGlazing;
            surface.Performance = cachedSurface.Performance;
            surface.ShadingPercentage = cachedSurface.ShadingPercentage;

            surface.HeatGain = cachedSurface.HeatGain;
            surface.SolarLoad = cachedSurface.SolarLoad;
            surface.Daylighting = cachedSurface.Daylighting;

            surface.FriendlyName = cachedSurface.SurfaceFriendlyName;
            surface.FacadeFriendlyName = cachedSurface.FacadeFriendlyName;
        }

        /// <summary>
        /// Only the friendly name is restored for spaces. If either argument is null, nothing is
        /// changed.
        /// </summary>
        public static void InsertCachedDataToSpace(this FPAnalyticalSpaceModel space, FPSpaceCacheModel cachedSpace)
        {
            if (space is null || cachedSpace is null) return;
            space.FriendlyName = cachedSpace.SpaceFriendlyName;
        }

        /// <summary>
        /// Builds a new bitmap the size of the input and leaves the input untouched. The logo sits
        /// 10 px from the top-left corner. The caller owns and must dispose the returned bitmap.
        /// </summary>
        public static Bitmap AddLogo(this Bitmap bitmap, string hintText = "")
        {
            using var logo = GetLogo();
            Bitmap showChart = new(bitmap.Width, bitmap.Height);
            using (Graphics graph = Graphics.FromImage(showChart))
            {
                graph.DrawImage(bitmap, new PointF(0, 0));
                graph.DrawImage(logo, new PointF(10, 10));


                // Hint text is drawn only when it is non-empty. It appears in bold gray serif at
                // 14 points, 70 px above the bottom edge.
                if (!string.IsNullOrEmpty(hintText))
                {
                    graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    using var hintFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif,
                        14, System.Drawing.FontStyle.Bold);
                    graph.DrawString(hintText, hintFont, System.Drawing.Brushes.Gray, 2f, showChart.Height - 70);
                }
            }
            return showChart;
        }

        private static Bitmap GetLogo()
        {
            // Loads the logo through the shared image converter by file name. The WPF image is
            // then re-encoded as PNG, because System.Drawing cannot draw WPF bitmaps directly.
            var logoConverter = new LocalImageSourceConverter();
            object convertedLogo = logoConverter.Convert(null, null, "product_logo_high_res.png", CultureInfo.CurrentCulture);

            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(convertedLogo as System.Windows.Media.Imaging.BitmapImage));
            // The stream stays open on purpose, because a GDI+ Bitmap built from a stream needs
            // that stream for its whole lifetime.
            var bitmap = new MemoryStream();
            encoder.Save(bitmap);
            bitmap.Flush();

            return new Bitmap(bitmap);
        }

        /// <summary>
        /// Walks the tree depth-first in pre-order. A node that is both a T and a SurfaceTreeObject
        /// is added itself and then has its children searched as well.
        /// </summary>
        public static List<T> GetAllElementsFromSurfaceTreeObject<T>(this IEnumerable sourceList)
        {
            var items = new List<T>();
            foreach (var child in sourceList)
            {
                if (child is T data)
                {
                    items.Add(data);
                }
                if (child is SurfaceTreeObject parent && parent.Items is not null)
                {
                    items.AddRange(GetAllElementsFromSurfaceTreeObject<T>(parent.Items));
                }
            }
            return items;
        }


        /// <summary>
        /// Returns every node in pre-order. A node with children is added by the recursive call, as
        /// that call's parent, ahead of its descendants. mainSource is read only when parent is
        /// null.
        /// </summary>
        public static List<FPBuildingElementModel> GetAllElements(this List<FPBuildingElementModel> mainSource, FPBuildingElementModel parent = null)
        {
            var source = parent is not null ? parent.Children : mainSource;
            var items = parent is null ? new List<FPBuildingElementModel>() : new List<FPBuildingElementModel>() { parent };
            // A parent whose Children is null returns just the parent, and a null top-level list
            // returns an empty list.
            if (source is null) return items;

            foreach (var child in source)
            {
                if (child.Children is not null && child.Children.Any())
                    items.AddRange(GetAllElements(mainSource, child));
                else
                    items.Add(child);
            }

            return items;
        }

        /// <summary>
        /// Converts a project orientation into model geometry terms by subtracting the project's
        /// true-north rotation. It requires StaticBuildingData.Building to be loaded first.
        /// </summary>
        public static DorneVex.Model.Orientation GetGeometryOrientation(this DorneVex.Model.Orientation orientation)
        {
            if (StaticBuildingData.Building.Project.TrueNorthRotationAngle != 0)
                return orientation - StaticBuildingData.Building.Project.TrueNorthRotationAngle;
            return orientation;
        }

        /// <summary>
        /// Curtain panels, roofs, floors, doors, windows and walls count as envelope. Every other
        /// category, including child categories such as mullions, returns false.
        /// </summary>
        public static bool IsEnvelope(this FPBuildingElementModel element)
        {
            var id = element.CategoryId;
            if (id is (int)BuiltInCategoryEnum.OST_CurtainWallPanels ||
                     id is (int)BuiltInCategoryEnum.OST_Roofs ||
                     id is (int)BuiltInCategoryEnum.OST_Floors ||
                     id is (int)BuiltInCategoryEnum.OST_Doors ||
                     id is (int)BuiltInCategoryEnum.OST_Windows ||
                     id is (int)BuiltInCategoryEnum.OST_Walls)
                return true;
            return false;
        }

        public static double GetAngleToFloor(this FPAnalyticalSurfaceModel surface)
        {
            var up = new Vector3(0, 1, 0);
            // Only the Y component of the normal is kept, rounded to 4 places. After normalisation
            // the angle is therefore 0 for any upward-facing surface and 180 for any
            // downward-facing one. A 45° tilted normal such as (0.7, 0.7, 0) reads as 0.
            var normal = new Vector3(0, (float)Math.Round(surface.Normal.Y, 4), 0);
            return ((double)AngleBetween(up, normal, true)).ToDegrees();
        }

        /// <summary>
        /// Interior, raised, underground and on-grade slabs all count as floors.
        /// </summary>
        public static bool IsFloorSurface(this FPAnalyticalSurfaceModel surface)
        {
            return surface.Type == AnalyticalSurfaceTypeEnum.InteriorFloor
                || surface.Type == AnalyticalSurfaceTypeEnum.RaisedFloor
                || surface.Type == AnalyticalSurfaceTypeEnum.UndergroundSlab
                || surface.Type == AnalyticalSurfaceTypeEnum.SlabOnGrade;
        }

        public static bool IsRoofrSurface(this FPAnalyticalSurfaceModel surface)
        {
            return surface.Type is AnalyticalSurfaceTypeEnum.Roof;
        }

        public static bool IsExteriorWallSurface(this FPAnalyticalSurfaceModel surface)
        {
            return surface.Type is AnalyticalSurfaceTypeEnum.ExteriorWall;
        }

        /// <summary>
        /// When given an existing instance, it overwrites that instance's fields in place and
        /// returns the same object. Only the first SHGC entry is used, and First throws if the
        /// default glass has an empty SHGC list.
        /// </summary>
        public static FPAnalyticalProperties GetDefaultGlass(this FPAnalyticalProperties properties)
        {
            if (properties is null)
                properties = new FPAnalyticalProperties();

            properties.FamilyName = AppInit.Instance.DefaultGlass.description;
            properties.TypeName = AppInit.Instance.DefaultGlass.opening_type;
            properties.AnalyticalPropertiesName = AppInit.Instance.DefaultGlass.name;
            properties.UValue = AppInit.Instance.DefaultGlass.uv;
            properties.SolarHeatGainCoeff = AppInit.Instance.DefaultGlass.shgc.First().value;
            properties.VisualLightTransmittance = AppInit.Instance.DefaultGlass.vlt;
            return properties;
        }

        /// <summary>
        /// This follows the same in-place pattern as GetDefaultGlass. Fields that the wall defaults
        /// do not set, such as SHGC and VLT, keep their previous values.
        /// </summary>
        public static FPAnalyticalProperties GetDefaultWall(this FPAnalyticalProperties properties)
        {
            if (properties is null)
                properties = new FPAnalyticalProperties();

            properties.FamilyName = AppInit.Instance.DefaultWall.FamilyName;
            properties.TypeName = AppInit.Instance.DefaultWall.TypeName;
            properties.UValue = AppInit.Instance.DefaultWall.UValue;
            properties.ThermalResistance = AppInit.Instance.DefaultWall.RValue;
            properties.ThermalMass = AppInit.Instance.DefaultWall.ThermalMass;
            properties.Absorbtance = AppInit.Instance.DefaultWall.Absorbtance;
            properties.Roughness = AppInit.Instance.DefaultWall.Roughness;

            return properties;
        }

        /// <summary>
        /// Takes its values from the ground-floor defaults, so every floor passed here receives
        /// ground-floor thermal values.
        /// </summary>
        public static FPAnalyticalProperties GetDefaultFloor(this FPAnalyticalProperties properties)
        {
            if (properties is null)
                properties = new FPAnalyticalProperties();

            properties.FamilyName = AppInit.Instance.DefaultGroundFloor.FamilyName;
            properties.TypeName = AppInit.Instance.DefaultGroundFloor.TypeName;
            properties.UValue = AppInit.Instance.DefaultGroundFloor.UValue;
            properties.ThermalResistance = AppInit.Instance.DefaultGroundFloor.RValue;
            properties.ThermalMass = AppInit.Instance.DefaultGroundFloor.ThermalMass;
            properties.Absorbtance = AppInit.Instance.DefaultGroundFloor.Absorbtance;
            properties.Roughness = AppInit.Instance.DefaultGroundFloor.Roughness;

            return properties;
        }

        /// <summary>
        /// Fills the roof defaults into the instance in place, in the same way as the wall and
        /// floor helpers.
        /// </summary>
        public static FPAnalyticalProperties GetDefaultRoof(this FPAnalyticalProperties properties)
        {
            if (properties is null)
                properties = new FPAnalyticalProperties();

            properties.FamilyName = AppInit.Instance.DefaultRoof.FamilyName;
            properties.TypeName = AppInit.Instance.DefaultRoof.TypeName;
            properties.UValue = AppInit.Instance.DefaultRoof.UValue;
            properties.ThermalResistance = AppInit.Instance.DefaultRoof.RValue;
            properties.ThermalMass = AppInit.Instance.DefaultRoof.ThermalMass;
            properties.Absorbtance = AppInit.Instance.DefaultRoof.Absorbtance;
            properties.Roughness = AppInit.Instance.DefaultRoof.Roughness;

            return properties;
        }

        /// <summary>
        /// Returns the angle in radians, from 0 to π. For example, (1,0,0) against (0,1,0) gives a
        /// dot product of 0 and an angle of π/2.
        /// </summary>
        public static float AngleBetween(Vector3 from, Vector3 to, bool shouldNormalize = true)
        {
            if (shouldNormalize)
            {
                from = Vector3.Normalize(from);
                to = Vector3.Normalize(to);
            }

            float dotResult = Vector3.Dot(from, to);
            // Float rounding can push the dot product of unit vectors slightly past ±1, and
            // Math.Acos returns NaN outside that range. Clamping keeps parallel vectors at 0 or π.
            dotResult = dotResult < -1f ? -1f : dotResult > 1f ? 1f : dotResult;
            return (float)Math.Acos(dotResult);
        }
        #region Cached读取

        /// <summary>
        /// Strips the extension and the last dash-separated segment. "Tower-A-1234.json" becomes
        /// "Tower-A", while a name with no dash such as "Tower.json" returns "Tower".
        /// </summary>
        public static string ToFriendlyCachedFileName(this string fileName)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            var items = name.Split('-').ToList();
            var prefix = name.Remove(name.Length - items.Last().Length);
            if (prefix.Length == 0)
                return items.FirstOrDefault();
            else
                return prefix.Remove(prefix.Length - 1);
        }

        /// <summary>
        /// Return "0" when parsing failed
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static int GetEnergyModelFromFileName(this string fileName)
        {
            // The identifier is the text after the last dash. "Tower-A-1234.json" yields 1234, and
            // "Tower.json" tries to parse "Tower".
            if (!int.TryParse(Path.GetFileNameWithoutExtension(fileName).Split('-').ToList().Last(), out var energyModelId))
                return 0;
            return energyModelId;
        }

        /// <summary>
        /// Keeps only items with a positive value that fall on days 10, 20 or 30, sorted by month,
        /// day and hour. The iterator is lazy, so the current year is read again on each
        /// enumeration, and an hour of 0 would become −1 and make the DateTime constructor throw.
        /// </summary>
        public static IEnumerable<System.DateTime> ToDates(this List<SolarLoadItemObject> dates)
        {
            foreach (var item in dates.Where(d => d.value > 0 && d.day % 10 == 0).OrderBy(d => d.month).ThenBy(d => d.day).ThenBy(d => d.hour))
                yield return new System.DateTime(System.DateTime.Now.Year, item.month, item.day, item.hour - 1, 0, 0); //减1还可以解决hour=24的问题
        }
        #endregion
    }
}
