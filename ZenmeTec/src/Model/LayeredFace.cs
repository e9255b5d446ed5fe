/*
 * Works out, for planar faces projected onto a common reference plane, which materials lie behind
 * each exposed face and how much of each stays visible, then turns the result into named zones.
 * Each LayeredFace projects its edges into a 2D integer polygon and keeps its distance and facing
 * relative to the plane. The static GetMaterialLayers takes the exposed faces from nearest to
 * farthest, clips each against farther faces into LayeredMaterial layers, and records how much of
 * each farther face is covered in a shared list of GAPolygon occlusion records. It then marks each
 * layer as exposed, partly occluded or fully occluded and builds one GAZone per marked layer.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorneVex.Utils;
using ZenmeTec.Utils;
using ZenmeTec.Revit;
using NLog;
using System.Collections.Generic;
using System.Linq;
using Common_Revit;
using DorneVex_22.Enums;
using System.Windows.Media;
using static ZenmeTec.Model.Constants;
using Color = System.Windows.Media.Color;
using Transform = Autodesk.Revit.DB.Transform;

namespace ZenmeTec.Model
{
    public class LayeredFace
    {
        /// <summary>
        /// Kept only to expose through RevitDocument and to build the translated curve loop.
        /// </summary>
        private Document _document;
        private UIApplication _uiApp;
        /// <summary>
        /// Backing value for ExposedArea; the getter hides it when the material is excluded.
        /// </summary>
        private double _exposedArea;
        private GAMaterial _material;

        /// <summary>
        /// Layers and zones start empty and are only filled by GetMaterialLayers, which appends
        /// rather than clears, so calling it twice on the same face adds duplicate layers and
        /// zones.
        /// </summary>
        private List<LayeredMaterial> _materialLayers = new List<LayeredMaterial>();
        private List<GAZone> _zones = new List<GAZone>();

        private LayeredFace() { }

        public LayeredFace
            (ElementId refId,
            PlanarFace planarFace,
            double distFromRefPlane,
            bool normalMatchesRefPlane,
            Plane refPlane,
            GAMaterial material,
            Document document,
            UIApplication uIApplication)
        {
            // The order below matters: Polygon and ProjectedUVPoints must exist and Face must be
            // set before ProjectPoints and GetPerimeterLength read them.
            PanelId = refId;
            _document = document;
            _uiApp = uIApplication;

            Face = planarFace;
            Polygon = new List<List<IntPoint>>();
            DistFromRefPlane = distFromRefPlane;
            NormalMatchesRefPlane = normalMatchesRefPlane;
            ProjectedUVPoints = new List<ProjectedPoint>();
            ProjectPoints(refPlane);
            PerimeterLength = GetPerimeterLength();
            ProjectedCurveLoop = ProjectedFaceCurveLoop(DistFromRefPlane, refPlane.Normal);

            // Must be assigned before MaterialExcluded is read below, because that property reads
            // straight through to _material.
            _material = material;

            // Taken from the reference plane's normal rather than the face's own normal, so faces
            // projected onto the same plane share the same angle.
            AngleToNorth = Revit.RevitUtils.GetAngleToNorth(refPlane.Normal);

            if (MaterialExcluded)
            {
                MaterialContextBackground = new SolidColorBrush(Colors.White);
            }
            else
            {
                // Alpha 85 out of 255 gives a translucent tint for included materials; excluded
                // ones get plain white.
                MaterialContextBackground = new SolidColorBrush(Color.FromArgb(85, 0, 178, 216));
            }
        }

        public Document RevitDocument { get { return _document; } }
        public UIApplication RevitUIApp { get { return _uiApp; } }
        public List<GAZone> Zones { get { return _zones; } }
        public List<LayeredMaterial> MaterialLayers { get { return _materialLayers; } }
        public GAMaterial Material { get { return _material; } }

        public ElementId PanelId { get; private set; }

        public SolidColorBrush MaterialContextBackground { get; set; }

        public bool MaterialExcluded
        {
            // Reads and writes the flag on the material object rather than on the face.
            get { return _material.MarkedAsExcluded; }
            set { _material.MarkedAsExcluded = value; }
        }

        public PlanarFace Face { get; private set; }
        public double DistFromRefPlane { get; private set; }
        public bool NormalMatchesRefPlane { get; private set; }
        public List<ProjectedPoint> ProjectedUVPoints { get; private set; }
        public CurveLoop ProjectedCurveLoop { get; private set; }

        public string MaterialName
        {
            get => _material.Name;
        }

        /// <summary>
        /// One list of integer points per edge loop of the face, in the reference plane's UV space;
        /// this is the form the clipping calls in GetMaterialLayers work on.
        /// </summary>
        public List<List<IntPoint>> Polygon { get; internal set; }

        public double ExposedArea
        {
            // An excluded material always reports zero, but the stored value is kept and comes
            // back if the flag is cleared.
            get => MaterialExcluded ? 0 : _exposedArea;
            set { _exposedArea = value; }
        }

        public double ExposedArea_Square_Ft
        {
            get => RevitConvert.ConvertToInternalUnits(ExposedArea, RevitUnitType.Area);
        }

        public double AngleToNorth { get; set; }

        public double PerimeterLength { get; private set; }

        /// <summary>
        /// Needs Polygon, DistFromRefPlane and NormalMatchesRefPlane already set on every face,
        /// which the public constructor does. Only candidates that face the same way as the plane,
        /// pass ValidateCategory and lie strictly farther from the plane than the exposed face are
        /// checked as occluders.
        /// </summary>
        internal static void GetMaterialLayers(ref IEnumerable<LayeredFace> exposedFaces, List<LayeredFace> layeredFaces, Logger log)
        {
            log.Debug($"\n");
            log.Debug($"*** GetMaterialLayers() ***");
            log.Debug($"\n");

            // Nearest faces go first, so occlusion records written while handling near faces are
            // in place before farther faces are checked against them.
            var sorted = exposedFaces.OrderBy(f => f.DistFromRefPlane);
            // A deferred query; it is evaluated again by Count and by each Where below, but
            // layeredFaces is not changed here, so each evaluation gives the same groups in
            // ascending distance.
            var faceDistGroups = from f in layeredFaces
                                 where f.NormalMatchesRefPlane
                                 where ValidateCategory(f)
                                 group f by f.DistFromRefPlane into g
                                 orderby g.Key
                                 select g;

            if (faceDistGroups.Count() > 0)
            {
                List<GAPolygon> occlusionPolygons = new List<GAPolygon>();

                foreach (LayeredFace exposedFace in sorted)
                {
                    log.Debug($"Checking exposedFace: {exposedFace.MaterialName}, category: {exposedFace.Material.Category}, dist from plane: {exposedFace.DistFromRefPlane}");

                    // The Face object's hash code is the key that links an exposed face to the
                    // occlusion record made when it was met as an occluder.
                    int id = exposedFace.Face.GetHashCode();

                    //Skip faces that are already fully occluded by faces closer to the reference plane
                    if (occlusionPolygons.Any(oc => oc.Id == id && oc.HasExposedArea == false))
                    {
                        log.Debug($"Skipping occluded exposedFace {exposedFace.MaterialName}, {exposedFace.Material.Category}");
                        continue;
                    }

                    if (!ValidateCategory(exposedFace))
                    {
                        log.Debug($"Skipping exposed face material {exposedFace.MaterialName}, {exposedFace.Material.Category}");
                        continue;
                    }

                    log.Debug($"Checking zones for {exposedFace.MaterialName}, {exposedFace.Material.Category}");
                    // The exposed face's own polygon is always the first layer, at distance zero,
                    // so the sort in the zone phase puts it first.
                    var initLayer = new LayeredMaterial(exposedFace, exposedFace.Polygon, 0);
                    exposedFace.MaterialLayers.Add(initLayer);

                    var evalGroups = faceDistGroups.Where(fg => fg.Key > exposedFace.DistFromRefPlane);
                    foreach (var group in evalGroups)
                    {
                        log.Debug($"\tCheck group: {group.Key}");

                        //This group is farther from the reference plane and potentially occludes the face.
                        //Each face in this group could occlude the exposedFace
                        if (group.Key > exposedFace.DistFromRefPlane)
                        {
                            foreach (var face in group)
                            {
                                log.Debug($"\t\tCheck face: {face.MaterialName}, area: {ClipperUtils.GetAreaOfPolygons(face.Polygon)} m2");
                                //Get the intersecting polygons
                                double intArea = 0;
                                var intPoly = ClipperUtils.ClipPolygons(exposedFace.Polygon, face.Polygon, ClipType.ctIntersection, out intArea);

                                // Only empty or single-polygon intersections are used; an
                                // intersection that splits into two or more pieces is passed over
                                // with no log entry.
                                if (intPoly.Count <= 1)
                                {
                                    //Some area between the two polygons
                                    if (intArea > 0)
                                    {
                                        log.Debug($"\t\tChecking zones for {exposedFace.MaterialName}, {exposedFace.Material.Category}");
                                        //Get the material layer from the exposed face that has the same material as the occluded face
                                        if (exposedFace.MaterialLayers.Any(lc => lc.Material == face.Material))
                                        {
                                            //Found the material. Update the polygon, adding the intersection polygon
                                            var materialLayer = exposedFace.MaterialLayers.Where(lc => lc.Material == face.Material).First();
                                            double intMatArea = 0;
                                            var zonePolygon = ClipperUtils.ClipPolygons(materialLayer.Polygon, intPoly, ClipType.ctUnion, out intMatArea);

                                            //Only update the polygon if the result has an area
                                            if (intMatArea > 0)
                                            {
                                                // The merged layer keeps a list of every face that
                                                // added to its polygon.
                                                materialLayer.Polygon = zonePolygon;

                                                materialLayer.Faces.Add(face.Face);

                                            }
                                        }

                                        //We didn't find the material.
                                        else
                                        {
                                            // Positive by construction, since only groups farther
                                            // than the exposed face reach here; e.g. an occluder
                                            // at 0.5 behind an exposed face at 0.2 gives a layer
                                            // at 0.3.
                                            var distFromExposedFace = face.DistFromRefPlane - exposedFace.DistFromRefPlane;
                                            var newLayer = new LayeredMaterial(face, intPoly, distFromExposedFace);

                                            exposedFace.MaterialLayers.Add(newLayer);
                                        }

                                        //Add the intersecting area as an occlusion polygon
                                        log.Debug($"\t\tAdding the occluded face's intersection polygon...");

                                        int occFaceId = face.Face.GetHashCode();
                                        //Get the occlusion polygon
                                        if (occlusionPolygons.Any(oc => oc.Id == occFaceId))
                                        {
                                            var occPoly = occlusionPolygons.Where(ocf => ocf.Id == occFaceId).First();
                                            // The same occluding face can be covered by several
                                            // exposed faces; each overlap is taken from its
                                            // remaining area, and once none is left the face is
                                            // skipped later as an exposed face.
                                            occPoly.SubtractPolygon(intPoly);
                                            log.Debug($"\t\tUpdated occluded face {occFaceId}, full area: {occPoly.FullArea}, exposed area: {occPoly.ExposedArea}, Has exposed area?: {occPoly.HasExposedArea}");
                                        }

                                        //Add a new one if it doesnt exist.
                                        else
                                        {
                                            // Starts from the occluder's full polygon so FullArea
                                            // and ExposedArea can be compared after the
                                            // subtraction.
                                            var gaOccPoly = new GAPolygon(face.Face.GetHashCode(), face.Polygon);
                                            gaOccPoly.SubtractPolygon(intPoly);
                                            occlusionPolygons.Add(gaOccPoly);
                                            log.Debug($"\t\tAdded occluded face {occFaceId}, full area: {gaOccPoly.FullArea}, exposed area: {gaOccPoly.ExposedArea}, Has exposed area?: {gaOccPoly.HasExposedArea}");
                                        }

                                    }
                                    else
                                    {
                                        log.Debug("\t\tNo intersection area");
                                    }
                                }

                            }

                        }

                    }

                    log.Debug($"Adding zones for {exposedFace.MaterialName}, category {exposedFace.Material.Category}");

                    //Create the zones
                    var sortedMaterialLayers = exposedFace.MaterialLayers.OrderBy(d => d.DistanceFromExposedFace);
                    // Always present because initLayer was added above; with strictly positive
                    // distances for the others, this is the exposed face's own layer.
                    var testLayer = sortedMaterialLayers.First();

                    //If the status of the nearest material layer is unspecified, it is completely exposed
                    if (testLayer.Status == LayeredMaterial.OcclusionStatus.Unspecified)
                    {
                        testLayer.Status = LayeredMaterial.OcclusionStatus.FullyExposed;
                        // From here ExposedPolygon is shrunk step by step as each farther layer
                        // takes its share of the face.
                        testLayer.ExposedPolygon = testLayer.Polygon;
                    }

                    log.Debug($"Exposed material layer: {testLayer.Material.Name}, {testLayer.OverlappingArea} m2");

                    // Layers are visited nearest first, so nearer layers claim their part of the
                    // exposed polygon before farther ones are tested.
                    foreach (LayeredMaterial lc in sortedMaterialLayers.Where(d => d.DistanceFromExposedFace > testLayer.DistanceFromExposedFace))
                    {
                        // A layer that another pass has already marked as fully covered is not
                        // clipped again.
                        if (lc.Status == LayeredMaterial.OcclusionStatus.FullyOccluded)
                        {
                            log.Debug($"Layer {lc.Material.Name}, {lc.OverlappingArea} m2 has already been checked");
                            continue;
                        }

                        log.Debug($"Check material layer: {lc.Material.Name}, {lc.OverlappingArea} m2");

                        //Get the intersection between the clip face and the corresponding material layer
                        double intArea = 0;
                        var polys = new List<List<IntPoint>>();

                        //If the material is partially occluded, use the non occluded polygon area to see if the new layer occludes it further
                        if (lc.Status == LayeredMaterial.OcclusionStatus.PartiallyOccluded)
                        {
                            log.Debug($"Checking the non-occluded polygon..");
                            // For a partly occluded layer, only the part not yet accounted for is
                            // tested, so an overlap is not counted twice.
                            polys = ClipperUtils.ClipPolygons(testLayer.ExposedPolygon, lc.NonOccludedPolygon, ClipType.ctIntersection, out intArea);
                        }
                        //Else, check with the full material area
                        else
                        {
                            log.Debug($"Checking the full polygon..");
                            polys = ClipperUtils.ClipPolygons(testLayer.ExposedPolygon, lc.Polygon, ClipType.ctIntersection, out intArea);
                        }

                        //There is some overlapping area between the layer and the exposed polygon
                        if (intArea > 0)
                        {
                            double exArea = ClipperUtils.GetAreaOfPolygons(polys); //Area of only the exposed part
                            double lcArea = ClipperUtils.GetAreaOfPolygons(lc.Polygon); //Area of the entire layer polygon
                            log.Debug($"Intersecting area: {intArea} ({exArea}). check polygon area: {lcArea}");

                            // Compared with a tolerance; when the overlap with what is still
                            // exposed equals the whole layer area, every part of the layer is
                            // behind the exposed face.
                            if (Revit.RevitUtils.IsEqual(intArea, lcArea))
                            {
                                log.Debug($"Check material layer is fully occluded.");
                                lc.Status = LayeredMaterial.OcclusionStatus.FullyOccluded;
                            }
                            else
                            {
                                log.Debug($"Check material layer is partially occluded.");
                                //The portion of the drawn area that is not occluded by any other area in the polygon is the intersection found above
                                lc.NonOccludedPolygon = polys;
                                lc.Status = LayeredMaterial.OcclusionStatus.PartiallyOccluded;
                            }

                            //Update the exposed polygon by clipping out the polygon overlapping between the two
                            double newClipArea = 0;
                            // Subtracts the overlap from what is still exposed. For example, 10 m2
                            // exposed with a 6 m2 overlap leaves 4 m2, which is accepted because
                            // it is one polygon no larger than 6.
                            var newClipPoly = ClipperUtils.ClipPolygons(testLayer.ExposedPolygon, polys, ClipType.ctDifference, out newClipArea);

                            //Check if there is a single clipped polygon whose area does not exceed the intersecting area
                            if (newClipPoly.Count == 1 && newClipArea <= intArea)
                            {
                                log.Debug($"Updating the exposed face polygon to new area {newClipArea} m2");
                                testLayer.ExposedPolygon = newClipPoly;
                            }
                            else
                            {
                                log.Error($"Not updating {testLayer.Material.Name} with empty or multiple polygons from {lc.Material.Name}");
                                log.Error($"\tNum polygons: {newClipPoly.Count}");
                            }

                        }
                    }

                    // Layers still Unspecified are left out, so they get no zone and their
                    // material id is not part of the zone name.
                    var matLayers = from m in exposedFace.MaterialLayers
                                    where m.Status == LayeredMaterial.OcclusionStatus.FullyOccluded ||
                                    m.Status == LayeredMaterial.OcclusionStatus.PartiallyOccluded ||
                                    m.Status == LayeredMaterial.OcclusionStatus.FullyExposed
                                    select m;
                    // Numbering starts again at 1 for each exposed face, so numbers are only
                    // unique within one face's zones.
                    int nameCounter = 1;
                    // The base name joins the included materials' ids and adds the exposed face's
                    // material. For example, ids 12 and 34 with exposed material A give "12-34-A",
                    // and the layer with material B becomes "12-34-A-B".
                    string zoneBaseName = string.Join("-", matLayers.Select(z => z.Material.Id.ToString()));
                    zoneBaseName = zoneBaseName + "-" + exposedFace.MaterialName;

                    foreach (var item in matLayers)
                    {
                        var zoneName = zoneBaseName + "-" + item.Material.Name;
                        switch (item.Status)
                        {
                            case LayeredMaterial.OcclusionStatus.FullyOccluded:
                                // Each status picks its own polygon: the whole layer when fully
                                // occluded, the kept overlap when partial, and the remaining
                                // exposed part for the face's own layer.
                                exposedFace.Zones.Add(new GAZone(zoneName, nameCounter++, item.Polygon, item));
                                break;
                            case LayeredMaterial.OcclusionStatus.PartiallyOccluded:
                                exposedFace.Zones.Add(new GAZone(zoneName, nameCounter++, item.NonOccludedPolygon, item));
                                break;
                            case LayeredMaterial.OcclusionStatus.FullyExposed:
                                exposedFace.Zones.Add(new GAZone(zoneName, nameCounter++, item.ExposedPolygon, item));
                                break;
                        }
                    }

                }
            }
        }

        private static bool ValidateCategory(LayeredFace face)
        {
            // These four categories are never exposed faces or occluders; every other category
            // passes.
            if (face.Material.Category == MaterialCategory.None ||
                face.Material.Category == MaterialCategory.Excluded ||
                face.Material.Category == MaterialCategory.Frame ||
                face.Material.Category == MaterialCategory.Divider)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Adds the straight distance between the two end points of each edge curve over all loops,
        /// in meters, so a curved edge counts as its chord. A 2 by 3 rectangle gives 10. Returns 0
        /// when Face is null.
        /// </summary>
        private double GetPerimeterLength()
        {
            var len = 0.0;

            if (Face != null)
            {
                var edgeArrayArray = Face.GetEdgesAsCurveLoops();
                foreach (CurveLoop edgeArray in edgeArrayArray)
                {
                    foreach (Curve curve in edgeArray)
                    {
                        // Only the end points are used, so arcs and splines are not measured along
                        // their length.
                        var dist = RevitConvert.ConvertFromInternalUnits(curve.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)), RevitUnitType.Meters);
                        len += dist;
                    }
                }
            }

            return len;
        }

        private void ProjectPoints(Plane refPlane)
        {
            UV uv = UV.Zero;
            double project_double = 0.0d;

            var edgeArrayArray = Face.GetEdgesAsCurveLoops();
            foreach (CurveLoop edgeArray in edgeArrayArray)
            {
                List<IntPoint> polyPoints = new List<IntPoint>();

                foreach (Curve curve in edgeArray)
                {
                    var pt0 = curve.GetEndPoint(0);
                    var pt1 = curve.GetEndPoint(1);

                    // Each curve adds both of its end points, so a closed loop of n curves gives
                    // 2n points, with each corner usually appearing twice in a row. The signed
                    // distance from the plane is kept with each UV point.
                    refPlane.Project(pt0, out uv, out project_double);
                    ProjectedUVPoints.Add(new ProjectedPoint(uv, project_double));
                    polyPoints.Add(AddNewIntPoint(uv));

                    refPlane.Project(pt1, out uv, out project_double);
                    ProjectedUVPoints.Add(new ProjectedPoint(uv, project_double));
                    polyPoints.Add(AddNewIntPoint(uv));
                }
                // One polygon per edge loop, in the order the face returns its loops.
                Polygon.Add(polyPoints);
            }
        }

        private IntPoint AddNewIntPoint(UV uv)
        {
            // Both coordinates are converted from internal units and rounded to two decimals
            // before the integer point is built; for example 1.23456 becomes 1.23.
            var convX = System.Math.Round(RevitConvert.ConvertFromInternalUnits(uv.U, RevitUnitType.LinearDimension), 2);
            var convY = System.Math.Round(RevitConvert.ConvertFromInternalUnits(uv.V, RevitUnitType.LinearDimension), 2);

            return new IntPoint(convX, convY);
        }

        /// <summary>
        /// Only the first loop returned by the face is moved, by dist along the given normal. For
        /// example, dist 2 with normal (0,0,1) lifts every curve 2 units in Z.
        /// </summary>
        private CurveLoop ProjectedFaceCurveLoop(double dist, XYZ normal)
        {
            var transform = Transform.CreateTranslation(dist * normal);
            var newCurveArray = _document.Application.Create.NewCurveArray();
            var oldCurveLoop = Face.GetEdgesAsCurveLoops()[0];

            foreach (var crv in oldCurveLoop)
            {
                newCurveArray.Append(crv.CreateTransformed(transform));
            }

            return CurveLoop.CreateViaTransform(oldCurveLoop, transform);
        }
    }
}
