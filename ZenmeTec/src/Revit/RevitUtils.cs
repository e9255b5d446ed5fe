/*
 * Supplies the Revit helpers that the glazing analysis uses. GetWindows collects hosted windows.
 * GetWallOpenings groups them by host, writes a plane for each straight wall into the caller's
 * dictionary, collects the faces each window cuts, and strips unsupported windows from the
 * caller's list. Other helpers map family names to material ids, derive opening sizes and thermal
 * R or U values from parameters, turn integer polygons into curve loops on a face, and compute
 * planes, projections and bearings. Drawing is deferred through RevitTransaction wrappers.
 * Highlighting goes through the analysis visualization framework: CreateAVF records handles in the
 * shared RevitSelection.Instance, and ClearAVF later removes them from the active view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using Common_Revit;
using Common_Revit.Transactions;
using DorneVex;
using DorneVex.Utils;
using ZenmeTec.Model;
using static ZenmeTec.Model.Constants;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;

namespace ZenmeTec.Revit
{
    /// <summary>
    /// Every member is static except LogParameters, which needs an instance.
    /// </summary>
    internal class RevitUtils
    {
        //************************
        //* privates *
        //************************
        private const double SMALLEST_REVIT_LENGTH = 0.000000001;
        /// <summary>
        /// The translation is measured in Revit internal units and moves a curve loop off its
        /// source geometry before its plane is taken. GetCellPlane uses this constant, while
        /// GetWallPlane uses its own literal 5.
        /// </summary>
        private const int PLANE_OFFSET_DISTANCE = 5;

        //************************
        //* publics *
        //************************

        public static List<FamilyInstance> GetWindows(Document document)
        {
            // Collects family instances in the Windows category and drops any without a Host. Each
            // returned window therefore has a host that GetWallOpenings can group on.
            var windows = new FilteredElementCollector(document)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_Windows)
                .Cast<FamilyInstance>()
                .ToList()
                                .Where(w => w.Host != null)
                                .ToList();

            return windows;
        }

        public static bool IsEqual(double value1, double value2)
        {
            // The tolerance is inclusive on both sides. For example, 1.0 and 1.000000001 compare
            // equal, while 1.0 and 1.00000001 do not.
            if (value1 >= value2 - SMALLEST_REVIT_LENGTH && value1 <= value2 + SMALLEST_REVIT_LENGTH)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns null for any version below 2018, so callers must handle a null list as well as
        /// an empty one.
        /// </summary>
        internal static IList<ElementId> FPGetDependantElements(FamilyInstance familyInstance, double versionNumber)
        {
            if (versionNumber >= 2018)
            {
                return GetDependantElements(familyInstance);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Turns integer polygons into curve loops lying on face. Each point's Y and X values are
        /// converted from feet to internal units. The negated UV (Y, −X) is then evaluated on the
        /// face, and points where that evaluation returns null are skipped. Consecutive points,
        /// plus the closing pair from last back to first, become lines, except where two points are
        /// closer than SMALLEST_REVIT_LENGTH. On any exception the error is logged and the loops
        /// finished so far are returned.
        /// </summary>
        internal static List<CurveLoop> GetClipperPolygons(PlanarFace face, List<List<IntPoint>> polygons, Logger log)
        {
            List<CurveLoop> curveLoops = new List<CurveLoop>(polygons.Count);
            try
            {
                foreach (List<IntPoint> polygon in polygons)
                {
                    List<XYZ> xYZPoints = new List<XYZ>(polygon.Count);
                    foreach (IntPoint point in polygon)
                    {
                        double u = RevitConvert.ConvertToInternalUnits(-point.Y, DorneVex_22.Enums.RevitUnitType.FT);
                        double v = RevitConvert.ConvertToInternalUnits(point.X, DorneVex_22.Enums.RevitUnitType.FT);
                        UV uvPoint = new UV(u, v);
                        // The UV point is negated as a whole, so the face is sampled at (Y, −X) in
                        // internal units.
                        XYZ p = face.Evaluate(-uvPoint);
                        if (p != null)
                        {
                            xYZPoints.Add(p);
                        }
                    }
                    if (xYZPoints.Count > 0) // if 0 this causes a revit crash.
                    {
                        var curves = new List<Curve>();
                        for (int i = 0; i < xYZPoints.Count; i++)
                        {
                            if (i < xYZPoints.Count - 1)
                            {
                                if (xYZPoints[i].DistanceTo(xYZPoints[i + 1]) >= SMALLEST_REVIT_LENGTH)
                                {
                                    Line line = Line.CreateBound(xYZPoints[i], xYZPoints[i + 1]);
                                    curves.Add(line);
                                }
                            }
                            else
                            {
                                // The last point connects back to the first to close the loop. For
                                // a triangle A, B, C this adds the edge CA after AB and BC.
                                if (xYZPoints[i].DistanceTo(xYZPoints[0]) >= SMALLEST_REVIT_LENGTH)
                                {
                                    Line line = Line.CreateBound(xYZPoints[i], xYZPoints[0]);
                                    curves.Add(line);
                                }
                            }
                        }

                        CurveLoop curveLoop = CurveLoop.Create(curves);
                        if (curveLoop.Count() != 0 && curveLoop != null)
                        {
                            curveLoops.Add(curveLoop);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error("GetClipperPolygons exception: " + ex.Message + ", " + ex.StackTrace);
            }

            return curveLoops;
        }
        /// <summary>
        /// Builds a half-disc profile and revolves it a full turn about the frame's Z axis through
        /// centrePoint. The profile is an arc from the bottom pole, through the +X point, to the
        /// top pole, closed by a line back down the axis. The result is a solid sphere whose radius
        /// is in internal units.
        /// </summary>
        internal static Solid GetSphere(XYZ centrePoint, int radius)
        {
            Frame sphereFrame = new Frame(centrePoint, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            Arc revitArc1 = Arc.Create(centrePoint - radius * XYZ.BasisZ, centrePoint + radius * XYZ.BasisZ, centrePoint + radius * XYZ.BasisX);
            Line revitLine1 = Line.CreateBound(revitArc1.GetEndPoint(1), revitArc1.GetEndPoint(0));
            CurveLoop sphereProfile = new CurveLoop();
            sphereProfile.Append(revitArc1);
            sphereProfile.Append(revitLine1);
            List<CurveLoop> profiles = new List<CurveLoop>(1);
            profiles.Add(sphereProfile);
            return GeometryCreationUtilities.CreateRevolvedGeometry(sphereFrame, profiles, 0, 2 * Math.PI);
        }

        /// <summary>
        /// Maps family or symbol names to the material ids of their symbols, excluding paint
        /// materials. The first element seen for a name wins and later duplicates are ignored. The
        /// map draws on three sources: window symbols keyed by family name, curtain panels without
        /// sub panels keyed by symbol name, and sub panels keyed by symbol name. A curtain panel's
        /// materials come from the first panel carrying that symbol name. A sub panel name is added
        /// only if subPanelList contains an entry with that name.
        /// </summary>
        internal static Dictionary<string, List<ElementId>> GetFamilyMaterialsMap(Document document, List<FamilyInstance> windows, List<GACurtainWall> _curtainWalls, List<GASubPanel> subPanelList)
        {
            Dictionary<string, List<ElementId>> map = new Dictionary<string, List<ElementId>>();
            foreach (FamilySymbol familySymbol in windows.Select(w => w.Symbol).Distinct())
            {
                if (!map.ContainsKey(familySymbol.FamilyName))
                {
                    map.Add(familySymbol.FamilyName, familySymbol.GetMaterialIds(false).ToList());
                }
            }
            foreach (GACurtainWall gaCurtainWall in _curtainWalls)
            {
                foreach (var curtainPanelFamilyName in gaCurtainWall.Panels.Where(w => w.HasSubPanels == false).Select(p => p.FamilySymbolName).Distinct())
                {
                    if (!map.ContainsKey(curtainPanelFamilyName))
                    {
                        ElementId curtainPanelId = gaCurtainWall.Panels.Where(p => p.FamilySymbolName == curtainPanelFamilyName).First().PanelId;
                        var curtainPanel = document.GetElement(curtainPanelId) as FamilyInstance;
                        map.Add(curtainPanelFamilyName, curtainPanel.Symbol.GetMaterialIds(false).ToList());
                    }
                }

                // Add sub panel materials to map
                foreach (var subPanelFamilyName in gaCurtainWall.Panels.Where(w => w.HasSubPanels == true)
                    .SelectMany(w => w.SubPanels)
                    .Select(sp => sp.FamilySymbolName)
                    .Distinct())
                {
                    if (!map.ContainsKey(subPanelFamilyName))
                    {
                        if (subPanelList.Any(sp => sp.FamilySymbolName == subPanelFamilyName))
                        {
                            ElementId subPanelId = subPanelList.Where(sp => sp.FamilySymbolName == subPanelFamilyName).First().SubPanelId;
                            var curtainSubPanel = document.GetElement(subPanelId) as FamilyInstance;
                            map.Add(subPanelFamilyName, curtainSubPanel.Symbol.GetMaterialIds(false).ToList());
                        }
                    }

                }
            }
            return map;
        }


        /// <summary>
        /// Groups windows by host. For each straight-line wall it adds the wall's plane to the
        /// caller's wallPlanes and creates one WallOpening per window, holding the planar faces
        /// that window cuts. Because Dictionary.Add is used, wallPlanes must not already hold that
        /// wall id. Windows hosted by anything else, or by a wall that is not straight, are removed
        /// from the caller's windows list and listed in a single message box after the loop.
        /// </summary>
        internal static Dictionary<ElementId, List<WallOpening>> GetWallOpenings(Document document, List<FamilyInstance> windows, Dictionary<ElementId, Plane> wallPlanes, Logger log)
        {
            Dictionary<ElementId, List<WallOpening>> windowsOpenings = new Dictionary<ElementId, List<WallOpening>>();

            var showUnsupportedHostsMessage = false;
            var message = "The following host element and windows instances are not included as they are hosted by unsupported elements (roofs with skylights for example):";

            foreach (var window in windows.GroupBy(wh => wh.Host.Id))
            {
                // All windows in a group share a host, so the host is fetched once from the first
                // window.
                Element host = document.GetElement(window.First().Host.Id);
                var wallPlaneValid = false;

                if (host is Wall)
                {
                    wallPlaneValid = ValidateWall(host as Wall);
                }
                

                // A host is only processed when it is a wall whose location curve is a straight
                // line. Curved walls and non-wall hosts such as roofs fall to the else branch.
                if (host is Wall && wallPlaneValid)
                {
                    Wall wall = host as Wall;
                    // record plane
                    wallPlanes.Add(wall.Id, GetWallPlane(document, wall));

                    // create wall opening item, access planes by host element id later on
                    windowsOpenings.Add(wall.Id, new List<WallOpening>());

                    foreach (FamilyInstance window_fe in window)
                    {
                        if (window_fe.Host.Id != null)
                        {
                            // Keeps only the wall faces whose generating element is this window,
                            // which means the reveal faces of its cut.
                            List<PlanarFace> planarFaces = GetWallOpeningPlanarFaces(wall, window_fe.Id);
                            WallOpening windowOpening = new WallOpening()
                            {
                                FamilyInstanceId = window_fe.Id,
                                PlanarFaces = planarFaces,
                            };
                            windowsOpenings[wall.Id].Add(windowOpening);
                        }
                    }
                }
                else
                {
                    // The flag means the message box is shown once, listing every skipped host and
                    // its windows, rather than once per host.
                    showUnsupportedHostsMessage = true;
                    message += "\nHost element Id: " + host.Id.IntegerValue;
                    log.Error("GetWallOpenings(). Skipping unsupported non-wall element " + host.Id.IntegerValue);
                    if (host is Wall && !wallPlaneValid)
                    {
                        log.Error("Curtain wall location curve is not straight");
                    }

                    foreach (var window_fe in window)
                    {
                        message += $"\n\t{window_fe.Symbol.FamilyName}, Id: {window_fe.Id.IntegerValue}";
                        log.Info("removing window " + window_fe.Id.IntegerValue);
                        // This mutates the list the caller passed in, so the caller's windows
                        // afterwards hold only windows on supported walls.
                        windows.Remove(window_fe);
                    }
                }
            }

            if (showUnsupportedHostsMessage)
                System.Windows.MessageBox.Show(message, "Unsupported Window host(s) Found. See logs.", MessageBoxButton.OK, MessageBoxImage.Information);

            return windowsOpenings;
        }


        /// <summary>
        /// Joins every planarized curve of the cell into one CurveLoop. The cell's curves must
        /// therefore chain into a single continuous loop. The loop is moved PLANE_OFFSET_DISTANCE
        /// along wallOrientation, and the moved loop's plane is returned.
        /// </summary>
        public static Plane GetCellPlane(CurtainCell cell, XYZ wallOrientation)
        {
            var curveArrArray3 = cell.PlanarizedCurveLoops;

            var allCurvesCombined = new List<Curve>();
            foreach (var curveArr in curveArrArray3)
            {
                foreach (Curve curve in curveArr as CurveArray)
                {
                    allCurvesCombined.Add(curve);
                }
            }

            var allCurvesCombinedCurveProfile = CurveLoop.Create(allCurvesCombined);

            var planarPlane = allCurvesCombinedCurveProfile.GetPlane();

            // Offset to avoid any geometry colliding
            Transform trans = Transform.CreateTranslation(PLANE_OFFSET_DISTANCE * wallOrientation);

            CurveLoop movedPlanarCurveLoop = CurveLoop.CreateViaTransform(allCurvesCombinedCurveProfile, trans);

            // Translation does not change the normal, so the unmoved loop's normal can be tested.
            // When it does not match wallOrientation, the moved plane is returned with its normal
            // negated.
            if (planarPlane.Normal.IsAlmostEqualTo(wallOrientation))
            {
                return movedPlanarCurveLoop.GetPlane();
            }
            else
            {
                var movedPlane = movedPlanarCurveLoop.GetPlane();
                // invert plane's normal
                return Plane.CreateByNormalAndOrigin(movedPlane.Normal.Negate(), movedPlane.Origin);
            }
        }

        /// <summary>
        /// Normalizing first makes dist the true distance travelled. For example, origin (0,0,0),
        /// direction (0,2,0) and dist 3 give (0,3,0).
        /// </summary>
        public static XYZ OffsetPoint(XYZ origin, XYZ direction, double dist)
        {
            XYZ normalisedDirection = direction.Normalize();
            // making maths easyer
            return new XYZ(origin.X + (normalisedDirection.X * dist),
                           origin.Y + (normalisedDirection.Y * dist),
                           origin.Z + (normalisedDirection.Z * dist));
        }

        /// <summary>
        /// Plane.Project writes the point's UV coordinates in the plane's own axes and its distance
        /// from the plane. Item1 of the tuple holds the UV and Item2 holds the distance.
        /// </summary>
        internal static Tuple<UV, double> GetProjectedUVPointAndDistance(XYZ point, Plane refPlane)
        {
            double distToPoint = 0;
            UV innerUV = UV.Zero;
            refPlane.Project(point, out innerUV, out distToPoint);

            var uvPointAndDistance = new Tuple<UV, double>(innerUV, distToPoint);

            return uvPointAndDistance;
        }

        /// <summary>
        /// Returns the horizontal bearing of normal, measured clockwise from +Y, in degrees rounded
        /// to two decimals. A null normal gives 0. AngleTo only yields 0–180, so normals with
        /// negative X are mirrored to 360 minus that angle. For example, (1,1,0) gives 45 and
        /// (−1,0,0) gives 270. These values fall in the 0–360 range that
        /// Orientation.ExtractOrientation divides into sectors.
        /// </summary>
        internal static double GetAngleToNorth(XYZ normal)
        {
            double angleToNorth = 0;

            if (normal == null)
            {
                return 0;
            }

            // Dropping Z keeps a tilted normal's bearing the same as its plan direction.
            var hortizontalNormal = new XYZ(normal.X, normal.Y, 0);

            // angle to north
            double angleRad = XYZ.BasisY.AngleTo(hortizontalNormal);

            var angleDegreesToNorth = RevitConvert.ConvertFromInternalUnits(angleRad, DorneVex_22.Enums.RevitUnitType.DEG);

            // something different if normal is facing west of east
            if (normal.X < 0)
            {
                angleToNorth = 360 - angleDegreesToNorth;
            }
            else
            {
                angleToNorth = angleDegreesToNorth;
            }

            return System.Math.Round(angleToNorth, 2);
        }


        /// <summary>
        /// Nothing is drawn when this returns. The curves are created only when the returned
        /// RevitTransaction runs its delegate.
        /// </summary>
        public static RevitTransaction DrawFaceInView(List<CurveLoop> curveLoops, bool redLine, UIApplication app, Document document)
        {
            return new RevitTransaction("Draw a model curve on plane",
                delegate (UIApplication td)
                {
                    DrawModelCurve(curveLoops, redLine, app, document);
                });
        }

        /// <summary>
        /// As with DrawFaceInView, the line is drawn only when the returned transaction executes.
        /// </summary>
        public static RevitTransaction DrawModelLineAtPoint(XYZ origin, XYZ direction, double lineLength, UIApplication app, Document document)
        {
            return new RevitTransaction("Draw a model line at a point",
                delegate (UIApplication td)
                {
                    DrawModelLine(origin, direction, lineLength, app, document);
                });
        }
        //************************
        //* privates *
        //************************

        private static List<PlanarFace> GetWallOpeningPlanarFaces(Wall wall, ElementId openingId)
        {
            // Reads the wall's solids with default geometry options and keeps each planar face
            // that Revit reports as generated by openingId. Curved faces of an opening are not
            // returned.
            List<PlanarFace> planarFaces = new List<PlanarFace>();
            List<Solid> solids = new List<Solid>();

            Options geometryOptions = wall.Document.Application.Create.NewGeometryOptions();
            if (geometryOptions != null)
            {
                GeometryElement geometryElement = wall.get_Geometry(geometryOptions);
                if (geometryElement != null)
                {
                    foreach (GeometryObject geometryObject in geometryElement)
                    {
                        if (geometryObject is Solid)
                        {
                            solids.Add(geometryObject as Solid);
                        }
                    }
                }
            }

            // keep only the faces generated by the opening
            foreach (Solid solid in solids)
            {
                foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                {
                    if (face is PlanarFace)
                    {
                        if (wall.GetGeneratingElementIds(face).Any(x => x == openingId))
                        {
                            planarFaces.Add(face as PlanarFace);
                        }
                    }
                }
            }

            return planarFaces;
        }


        /// <summary>
        /// Takes the area from the IFC cutout that the window makes in its host wall, converted to
        /// square feet. host must be a Wall, since its Orientation is read before the try. If the
        /// cutout fails, the error is logged and area stays 0. Width comes from the family width
        /// parameter, and height is then derived as area ÷ width. For example, an area of 20 and a
        /// width of 4 give a height of 5. When the area is 0, a parameter is missing or the width
        /// is not positive, width and height stay 0.
        /// </summary>
        internal static OpeningDimension GetOpeningDimensionsWindows(FamilyInstance familyInstance, Element host, Logger log, Document document)
        {
            double area = 0;
            double widthFeet = 0;
            double heightFeet = 0;

            XYZ wallFacingOrientation = (host as Wall).Orientation;
            try
            {
                // The out argument replaces the wall orientation read above with the direction
                // reported by the cutout call.
                CurveLoop windowBoundriesCurveLoop = ExporterIFCUtils.GetInstanceCutoutFromWall(document, host as Wall, familyInstance, out wallFacingOrientation);
                area = ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop> { windowBoundriesCurveLoop });
                area = RevitConvert.ConvertFromInternalUnits(area, DorneVex_22.Enums.RevitUnitType.SQ_FT);
            }
            catch (Exception ex)
            {
                log.Error("GetOpeningDimensionsWindows IFC Utils error:");
                log.Error(ex.Message + ", " + ex.StackTrace);
            }

            Parameter widthParameter = familyInstance.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM);
            Parameter heightParameter = familyInstance.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM);

            if (area > 0 && widthParameter != null && heightParameter != null)
            {
                double widthPerimeter = RevitConvert.ConvertFromInternalUnits(widthParameter.AsDouble(), DorneVex_22.Enums.RevitUnitType.NONE);
                double heightPerimeter = RevitConvert.ConvertFromInternalUnits(heightParameter.AsDouble(), DorneVex_22.Enums.RevitUnitType.NONE);

                if (widthPerimeter > 0)
                {
                    widthFeet = widthPerimeter;
                    heightFeet = area / widthFeet;
                }

            }

            return new OpeningDimension(area, widthFeet, heightFeet, familyInstance.Name);
        }

        /// <summary>
        /// Reads the computed area, width and height parameters. Each one that is missing stays 0.
        /// e must be a Panel, because its Name is read through an as-cast.
        /// </summary>
        internal static OpeningDimension GetOpeningDimensionValues(Element e, Logger log)
        {
            double area = 0;
            double width = 0;
            double height = 0;

            Parameter areaParam = null;
            Parameter widthParam = null;
            Parameter heightParam = null;

            // try get parameters relevant for panels and doors
            areaParam = e.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            widthParam = e.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
            heightParam = e.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);

            if (areaParam != null)
            {
                area = RevitConvert.ConvertFromInternalUnits(areaParam.AsDouble(), DorneVex_22.Enums.RevitUnitType.SQ_FT);
            }

            if (widthParam != null)
            {
                width = RevitConvert.ConvertFromInternalUnits(widthParam.AsDouble(), DorneVex_22.Enums.RevitUnitType.NONE);
            }

            if (heightParam != null)
            {
                height = RevitConvert.ConvertFromInternalUnits(heightParam.AsDouble(), DorneVex_22.Enums.RevitUnitType.NONE);
            }

            string panelFamilyName = (e as Panel).Name;

            return new OpeningDimension(area, width, height, panelFamilyName);
        }

        /// <summary>
        /// Writes one debug line per parameter, containing its name, string value, display value,
        /// group and built-in parameter.
        /// </summary>
        internal static void LogAllParameters(Element e, Logger log)
        {
            foreach (Parameter p in e.Parameters)
            {
                log.Debug($"{p.Definition.Name}: {p.AsString()}, {p.AsValueString()}, {p.Definition.ParameterGroup.ToString()}, Bip: {(p.Definition as InternalDefinition).BuiltInParameter}, ");
            }
        }


        /// <summary>
        /// Skips parameters without a value, so the log holds only set values.
        /// </summary>
        internal void LogParameters(ParameterSet pSet, Logger log)
        {
            foreach (Parameter p in pSet)
            {
                if (p.HasValue)
                {
                    log.Debug($"Name: {p.Definition.Name}; " +
                        $"Value: {p.AsValueString()}; " +
                        $"{p.Definition.ParameterType.ToString()}; " +
                        $"Id: {p.Id}");
                }
            }
        }

        /// <summary>
        /// Moves p along the plane normal by its signed distance d. This is an orthogonal
        /// projection when the normal has unit length. For example, with an origin of (0,0,0), a
        /// normal of (0,0,1) and p (2,3,5), d is 5 and q is (2,3,0).
        /// </summary>
        public static XYZ ProjectOnto(Plane plane, XYZ p)
        {
            double d = SignedDistanceTo(plane, p);
            XYZ q = p - (d * plane.Normal);
            return q;
        }


        /// <summary>
        /// Removes every highlight handle recorded by CreateAVF from the spatial field manager of
        /// the current active view. It then empties the shared handle list and refreshes the view.
        /// If the active view has no manager, no removal happens but the list is still cleared.
        /// Nothing changes when there is no active UI document or view.
        /// </summary>
        internal static void ClearAVF(Document doc, UIApplication uiApp)
        {
            if (uiApp.ActiveUIDocument != null && doc.ActiveView != null)
            {
                var viewId = doc.ActiveView.Id;

                foreach (int handleId in RevitSelection.Instance.ResultHandles)
                {
                    var sfm = SpatialFieldManager.GetSpatialFieldManager(doc.GetElement(viewId) as Autodesk.Revit.DB.View);
                    sfm?.RemoveSpatialFieldPrimitive(handleId);
                }
                RevitSelection.Instance.ResultHandles.Clear();
                uiApp.ActiveUIDocument.RefreshActiveView();
            }
        }

        /// <summary>
        /// Coloured-surface settings of the zone display style; Revit's defaults serve every version.
        /// </summary>
        internal static AnalysisDisplayColoredSurfaceSettings GetColoredSurfaceSettings(string revitVersionNumber)
        {
            return new AnalysisDisplayColoredSurfaceSettings();
        }

        /// <summary>
        /// Highlights only the first two faces of solid. For each face it gets or creates the
        /// view's spatial field manager with one measurement and makes sure a result schema named
        /// "GA Highlighting" is in place. It then adds a primitive for the face, stores its handle
        /// for ClearAVF, and fills it with one value at the face's UV bounding-box corners. Any
        /// exception ends the loop, and primitives added before it stay recorded.
        /// </summary>
        internal static void CreateAVF(Solid solid, Autodesk.Revit.DB.View activeView)
        {
            try
            {
                int solidFaceIndex = 0;
                if (solid != null)
                {
                    foreach (Autodesk.Revit.DB.Face f in solid.Faces)
                    {
                        if (solidFaceIndex < 2)
                        {
                            Autodesk.Revit.DB.Analysis.SpatialFieldManager sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(activeView);
                            if (sfm == null)
                                sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.CreateSpatialFieldManager(activeView, 1);

                            //Clean up any results which are from a different analysis or otherwise invalid
                            if (RevitSelection.Instance.SchemaId != -1 && !sfm.GetRegisteredResults().Contains(RevitSelection.Instance.SchemaId))
                                RevitSelection.Instance.SchemaId = -1;

                            if (RevitSelection.Instance.SchemaId == -1)
                            {
                                Autodesk.Revit.DB.Analysis.AnalysisResultSchema newSchema = new Autodesk.Revit.DB.Analysis.AnalysisResultSchema("GA Highlighting", "Glazing App Highlighting");
                                // The name is not unique when a registered result already uses it.
                                // Skipping each registered index in turn finds the one whose
                                // exclusion makes the name unique, which is the result carrying
                                // that name. That result's schema is then overwritten.
                                if (!sfm.IsResultSchemaNameUnique(newSchema.Name, -1))
                                {
                                    IList<int> schemas = sfm.GetRegisteredResults();
                                    for (int i = 0; i < schemas.Count; i++)
                                    {
                                        if (sfm.IsResultSchemaNameUnique(newSchema.Name, schemas[i]))
                                        {
                                            RevitSelection.Instance.SchemaId = schemas[i];
                                            break;
                                        }
                                    }
                                    sfm.SetResultSchema(RevitSelection.Instance.SchemaId, newSchema);
                                }
                                else
                                {
                                    RevitSelection.Instance.SchemaId = sfm.RegisterResult(newSchema);
                                }
                            }

                            // The two domain points are the minimum and maximum corners of the
                            // face's UV bounding box.
                            List<Autodesk.Revit.DB.UV> list = new List<Autodesk.Revit.DB.UV> { f.GetBoundingBox().Min, f.GetBoundingBox().Max };
                            Autodesk.Revit.DB.Analysis.FieldDomainPointsByUV pointsUV = new Autodesk.Revit.DB.Analysis.FieldDomainPointsByUV(list);

                            //Creating Values
                            IList<Autodesk.Revit.DB.Analysis.ValueAtPoint> list2 = new List<Autodesk.Revit.DB.Analysis.ValueAtPoint>();
                            int num = 0;
                            foreach (var uv in list)
                            {
                                List<double> list3 = new List<double>();
                                // Each domain point gets a single value, 90, matching the one
                                // measurement the manager was created with.
                                list3.Add(90);
                                list2.Add(new Autodesk.Revit.DB.Analysis.ValueAtPoint(list3));
                                num++;
                            }
                            Autodesk.Revit.DB.Analysis.FieldValues valsPerPoint = new Autodesk.Revit.DB.Analysis.FieldValues(list2);

                            Autodesk.Revit.DB.UV min = f.GetBoundingBox().Min;
                            Autodesk.Revit.DB.UV max = f.GetBoundingBox().Max;
                            Autodesk.Revit.DB.UV middle = new Autodesk.Revit.DB.UV((max.U + min.U) / 2, (max.V + min.V) / 2);

                            Autodesk.Revit.DB.Transform local = Autodesk.Revit.DB.Transform.Identity;
                            int result = sfm.AddSpatialFieldPrimitive(f, local);
                            RevitSelection.Instance.ResultHandles.Add(result);

                            sfm.ResultsVisibleInView = true;
                            sfm.UpdateSpatialFieldPrimitive(result, pointsUV, valsPerPoint, RevitSelection.Instance.SchemaId);
                        }
                        solidFaceIndex++;
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Builds a vertical rectangle from two opposite corners. p2 takes max's X and Y at min's
        /// Z, and p3 takes min's X and Y at max's Z. The loop runs p3 → p4 → p2 → p1 → p3. For
        /// example, min (0,0,0) and max (4,1,3) give p2 (4,1,0) and p3 (0,0,3). min and max must
        /// differ both horizontally and in Z, or the lines are too short to create.
        /// </summary>
        internal static CurveLoop GetCurveLoopFromBoundingBox(XYZ min, XYZ max)
        {
            List<Curve> curves = new List<Curve>();

            XYZ p1 = min;
            XYZ p2 = new XYZ(max.X, max.Y, min.Z);
            XYZ p3 = new XYZ(min.X, min.Y, max.Z);
            XYZ p4 = max;

            Line line1 = Line.CreateBound(p3, p4);
            Line line2 = Line.CreateBound(p4, p2);
            Line line3 = Line.CreateBound(p2, p1);
            Line line4 = Line.CreateBound(p1, p3);
            curves.Add(line1);
            curves.Add(line2);
            curves.Add(line3);
            curves.Add(line4);

            return CurveLoop.Create(curves);
        }

        /// <summary>
        /// Takes X and Y from the midpoint of the wall's location curve, using normalized parameter
        /// 0.5, and Z from halfway up bb. For example, bb Z from 0 to 10 gives Z 5. The result is
        /// null when the wall has no location curve.
        /// </summary>
        internal static XYZ GetBoundingBoxCentre(Wall wall, BoundingBoxXYZ bb)
        {
            var wallLocation = wall.Location as LocationCurve;

            if (wallLocation != null)
            {
                var wallCentre = wallLocation.Curve?.Evaluate(0.5, true);
                if (wallCentre != null)
                {
                    var boundingBoxCentre = new XYZ(wallCentre.X, wallCentre.Y, bb.Min.Z + ((bb.Max.Z - bb.Min.Z) / 2));

                    return boundingBoxCentre;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a rectangular loop on face for the centre or for one edge strip. The face's U and
        /// V edge lengths are added to its UV minimums, and offset is applied outward. umod and
        /// umod2 are V values, while vmod and vmod2 are U values. Centre grows the whole rectangle
        /// by offset on every side. Side1 and Side2 take the strips beyond the minimum-U and
        /// maximum-U edges. Side3 and Side4 take the strips beyond the maximum-V and minimum-V
        /// edges. The loop runs p2 → p3 → p4 → p1.
        /// </summary>
        internal static CurveLoop GetEdgeOfPanelCurveLoop(PanelEdges index, double offset, PlanarFace face)
        {
            BoundingBoxUV bBUV = face.GetBoundingBox();
            XYZ p1 = face.Evaluate(bBUV.Min);
            XYZ p2 = XYZ.Zero, p3 = XYZ.Zero, p4 = XYZ.Zero;

            XYZ uMax = face.Evaluate(new UV(bBUV.Max.U, bBUV.Min.V));
            XYZ vMax = face.Evaluate(new UV(bBUV.Min.U, bBUV.Max.V));

            // These are 3D lengths along the face's U and V edges, measured from the minimum
            // corner.
            double uLen = p1.DistanceTo(uMax);
            double vLen = p1.DistanceTo(vMax);

            double umod = bBUV.Min.V - offset;
            double umod2 = bBUV.Min.V + vLen + offset;
            double vmod = bBUV.Min.U - offset;
            double vmod2 = bBUV.Min.U + uLen + offset;

            switch (index)
            {
                // For example, a face spanning U 0–2 and V 0–3 with offset 0.5 gives a loop at U
                // −0.5 to 2.5 and V −0.5 to 3.5 when its UV values match lengths.
                case PanelEdges.Centre:
                    p2 = face.Evaluate(new UV(vmod, umod));
                    p3 = face.Evaluate(new UV(vmod, umod2));
                    p4 = face.Evaluate(new UV(vmod2, umod2));
                    p1 = face.Evaluate(new UV(vmod2, umod));
                    break;
                case PanelEdges.Side2:
                    p2 = face.Evaluate(new UV(bBUV.Max.U, bBUV.Min.V));
                    p3 = face.Evaluate(bBUV.Max);
                    p4 = face.Evaluate(new UV(vmod2, umod2));
                    p1 = face.Evaluate(new UV(vmod2, umod));
                    break;
                case PanelEdges.Side1:
                    p2 = p1;
                    p3 = face.Evaluate(new UV(bBUV.Min.U, bBUV.Max.V));
                    p4 = face.Evaluate(new UV(vmod, umod2));
                    p1 = face.Evaluate(new UV(vmod, umod));
                    break;
                case PanelEdges.Side3:
                    p2 = face.Evaluate(new UV(bBUV.Min.U, bBUV.Max.V));
                    p3 = face.Evaluate(new UV(bBUV.Max.U, bBUV.Max.V));
                    p4 = face.Evaluate(new UV(vmod2, umod2));
                    p1 = face.Evaluate(new UV(vmod, umod2));
                    break;
                case PanelEdges.Side4:
                    p2 = p1;
                    p3 = face.Evaluate(new UV(vmod, umod));
                    p4 = face.Evaluate(new UV(vmod2, umod));
                    p1 = face.Evaluate(new UV(bBUV.Max.U, bBUV.Min.V));
                    break;
                default:
                    break;
            }
            var curvePoints = new List<XYZ> { p2, p3, p4, p1 };

            return GetCurveLoopFromPoints(curvePoints);
        }

        /// <summary>
        /// Joins the points in order and closes the loop back to the first point. Unlike
        /// GetClipperPolygons, short edges are not filtered, so two equal consecutive points make
        /// Line.CreateBound throw.
        /// </summary>
        private static CurveLoop GetCurveLoopFromPoints(List<XYZ> points)
        {
            var curves = new List<Curve>();

            for (int i = 0; i < points.Count; i++)
            {
                if (i < points.Count - 1)
                {
                    curves.Add(Line.CreateBound(points[i], points[i + 1]));
                }
                else
                {
                    curves.Add(Line.CreateBound(points[i], points[0]));
                }
            }

            return CurveLoop.Create(curves);
        }

        /// <summary>
        /// Uses the first exterior side face of the wall and its normal at UV (0,0). The face's
        /// first edge loop is moved five units along that normal, and the moved loop's plane is
        /// returned. Its normal is negated when it does not match wall.Orientation. The wall must
        /// have at least one exterior side face, or the index lookup fails.
        /// </summary>
        public static Plane GetWallPlane(Document document, Wall wall)
        {
            var wallSides = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior);

            var wallFace = document.GetElement(wallSides[0]).GetGeometryObjectFromReference(wallSides[0]) as Autodesk.Revit.DB.Face;
            var wallOrientation = wallFace.ComputeNormal(UV.Zero);

            // decided after various test, 5 is the lowest number that works
            Transform trans = Transform.CreateTranslation(5 * wallOrientation);

            CurveArray newCurveArr = document.Application.Create.NewCurveArray();
            foreach (var curve in wallFace.GetEdgesAsCurveLoops()[0])
            {
                newCurveArr.Append(curve.CreateTransformed(trans));
            }

            var transformedCurveLoop = CurveLoop.CreateViaTransform(wallFace.GetEdgesAsCurveLoops()[0], trans);
            var plane = transformedCurveLoop.GetPlane();


            if (plane.Normal.IsAlmostEqualTo(wall.Orientation))
            {
                return plane;
            }
            else
            {
                return Plane.CreateByNormalAndOrigin(plane.Normal.Negate(), plane.Origin);
            }
        }


        /// <summary>
        /// Each loop becomes model curves on a sketch plane built from the start points of its
        /// first three curves, so every loop needs at least three curves. With redLine set, each
        /// new curve's projection line colour is overridden in the active view. An exception stops
        /// the remaining loops. This must run inside a transaction, which DrawFaceInView supplies.
        /// </summary>
        private static void DrawModelCurve(List<CurveLoop> curveLoops, bool redLine, UIApplication app, Document document)
        {
            try
            {
                foreach (var curveLoop in curveLoops)
                {
                    var curveArray = document.Application.Create.NewCurveArray();
                    List<XYZ> xyzPoints = new List<XYZ>();
                    foreach (Curve curve in curveLoop)
                    {
                        curveArray.Append(curve);
                        if (xyzPoints.Count < 4)
                        {
                            xyzPoints.Add(curve.GetEndPoint(0));
                        }
                    }
                    Plane geomPlane = Plane.CreateByThreePoints(xyzPoints[0], xyzPoints[1], xyzPoints[2]);

                    SketchPlane sketch = SketchPlane.Create(document, geomPlane);

                    ModelCurveArray modelCurveArray = document.Create.NewModelCurveArray(curveArray, sketch);

                    // change colour
                    if (redLine)
                    {
                        Color color = new Color(255, 0, 0);

                        foreach (ModelCurve mc in modelCurveArray)
                        {
                            var mcElementOverride = document.ActiveView.GetElementOverrides(mc.Id);
                            mcElementOverride.SetProjectionLineColor(color);
                            document.ActiveView.SetElementOverrides(mc.Id, mcElementOverride);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var to = ex.Message;
            }
        }

        /// <summary>
        /// The sketch plane's normal is the line direction crossed with Z, or with Y for a vertical
        /// line, so the line lies in the plane. For example, direction (1,0,0) gives normal
        /// (0,−1,0), and a vertical (0,0,1) gives (−1,0,0). As with DrawModelCurve, this needs an
        /// open transaction.
        /// </summary>
        private static void DrawModelLine(XYZ origin, XYZ direction, double lineLength, UIApplication app, Document document)
        {
            // convert line length from user unit to internal (feet)
            double len = RevitConvert.ConvertToInternalUnits(lineLength, DorneVex_22.Enums.RevitUnitType.NONE);
            // direction normalised as per function required, line length on the dir vector
            XYZ p1 = new XYZ(origin.X + (direction.X * len), origin.Y + (direction.Y * len), origin.Z + (direction.Z * len));
            // create the line
            Line line = Line.CreateBound(origin, p1);

            // now to cross the line to create plane's second vector
            XYZ lineDir = p1 - origin;
            // since we cant cross y dir with [0,1,0] vector use that instead
            XYZ dir2 = !IsAlmostZero(Math.Abs(lineDir.X) + Math.Abs(lineDir.Y)) ? XYZ.BasisZ : XYZ.BasisY;
            // now the plane
            Plane geomPlane = GetPlaneByNormalAndOrigin2017OrUp(lineDir.CrossProduct(dir2).Normalize(), origin);
            // Create a geometry sketch plane and make the sketch. 
            SketchPlane sketch = SketchPlane.Create(document, geomPlane);
            // create the model line
            document.Create.NewModelCurve(line, sketch);
        }

        /// <summary>
        /// Only creates a plane from the normal and origin.
        /// </summary>
        private static Plane GetPlaneByNormalAndOrigin2017OrUp(XYZ normal, XYZ origin)
        {
            // if api 2017 or later, origin is at base point
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }


        //returns dependant elements of a family instance
        private static IList<ElementId> GetDependantElements(FamilyInstance familyInstance)
        {
            // Limits the dependents to family instances and drops other element kinds.
            var filter = new ElementClassFilter(typeof(FamilyInstance));
            return familyInstance.GetDependentElements(filter);
        }


        /// <summary>
        /// Strictly less than the tolerance, whereas IsEqual also accepts values exactly at the
        /// tolerance.
        /// </summary>
        private static bool IsAlmostZero(double distance)
        {
            return distance < SMALLEST_REVIT_LENGTH;
        }

        /// <summary>
        /// Returns 0 when the element has no computed-area parameter. Otherwise it returns the area
        /// in square feet.
        /// </summary>
        internal static double GetAreaParameterValue(Element e)
        {
            double areaValue = 0;

            var areaParam = e.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            if (areaParam != null)
            {
                areaValue = RevitConvert.ConvertFromInternalUnits(areaParam.AsDouble(), DorneVex_22.Enums.RevitUnitType.SQ_FT);
            }
            return areaValue;
        }

        /// <summary>
        /// Works for any double built-in parameter and returns 0 when the element lacks it.
        /// </summary>
        internal static double GetDoubleParameterValue(Element e, BuiltInParameter bip, DorneVex_22.Enums.RevitUnitType unitType)
        {
            double areaValue = 0;

            var areaParam = e.get_Parameter(bip);

            if (areaParam != null)
            {
                areaValue = RevitConvert.ConvertFromInternalUnits(areaParam.AsDouble(), unitType);
            }
            return areaValue;
        }

        /// <summary>
        /// Positive on the side the normal points to, negative behind it and zero on the plane.
        /// </summary>
        private static double SignedDistanceTo(Plane plane, XYZ p)
        {
            XYZ v = p - plane.Origin;
            return plane.Normal.DotProduct(v);
        }

        /// <summary>
        /// True only for walls located by a straight Line. Arc walls and walls without a location
        /// curve give false.
        /// </summary>
        private static bool ValidateWall(Wall wall)
        {
            var wallPlaneValid = false;
            // loop will be true if passes (must be a wall), if false skip to next window
            if (wall.Location is LocationCurve) // check straight line wall
            {
                var lc = wall.Location as LocationCurve;
                if (lc != null && lc.Curve is Line)
                {
                    wallPlaneValid = true;
                }
            }

            return wallPlaneValid;
        }

        /// <summary>
        /// Only one output is filled from the converted thermal conductivity. Light-transmitting
        /// assets get uValue = 1 ÷ value, and others get rValue = value. For example, a converted
        /// value of 2 gives uValue 0.5 when light passes and rValue 2 otherwise. Both stay 0
        /// without a thermal asset. A converted 0 makes uValue positive infinity instead of
        /// throwing.
        /// </summary>
        internal static void GetRorUValueFromThermalAsset(Autodesk.Revit.DB.Material material, Document document, out double rValue, out double uValue)
        {
            rValue = 0;
            uValue = 0;
            ElementId id = material.ThermalAssetId;

            if (id != ElementId.InvalidElementId)
            {
                PropertySetElement pse = document.GetElement(id) as PropertySetElement;
                if (pse != null)
                {
                    ThermalAsset thermalAsset = pse.GetThermalAsset();

                    var thermalConductivity = RevitConvert.ConvertFromInternalUnits(
                                                thermalAsset.ThermalConductivity,
                                                DorneVex_22.Enums.RevitUnitType.HRs_FT2_BTU);

                    if (thermalAsset.TransmitsLight)
                    {
                        uValue = 1 / thermalConductivity;
                    }
                    else
                    {
                        rValue = thermalConductivity;
                    }
                }
            }
        }

        /// <summary>
        /// Logs the asset name for any material with a thermal asset. Only Solid thermal assets get
        /// further lines: whether light passes, the raw conductivity, two conversions side by side
        /// to two decimals, and R with its reciprocal U.
        /// </summary>
        internal static void LogThermalAsset(Autodesk.Revit.DB.Material material, Document document, Logger _log)
        {
            ElementId id = material.ThermalAssetId;

            if (id != ElementId.InvalidElementId)
            {
                PropertySetElement pse = document.GetElement(id) as PropertySetElement;
                if (pse != null)
                {
                    ThermalAsset thermalAsset = pse.GetThermalAsset();
                    _log.Debug("Thermal asset found: " + thermalAsset.Name);
                    // check first if asset is relevant
                    if (thermalAsset.ThermalMaterialType == ThermalMaterialType.Solid)
                    {
                        bool TransmitsLight = thermalAsset.TransmitsLight;
                        _log.Debug("asset.TransmitsLight: " + TransmitsLight.ToString());

                        double Permeability = thermalAsset.Permeability;
                        double Porosity = thermalAsset.Porosity;
                        double Reflectivity = thermalAsset.Reflectivity;
                        double Resistivity = thermalAsset.ElectricalResistivity;

                        // if bool "TransmitsLight"== true: SolarHeatGainCoefficient else U-value
                        ThermalBehavior Behavior = thermalAsset.Behavior;
                        double VaporizationHeat = thermalAsset.SpecificHeatOfVaporization;
                        double Emissivity = thermalAsset.Emissivity;
                        double thermalConductivity = thermalAsset.ThermalConductivity;
                        _log.Debug("ThermalConductivity: " + thermalAsset.ThermalConductivity.ToString());

                        // Compare results for old conversion method and new conversion methods
                        double testConversion = UnitUtils.ConvertFromInternalUnits(thermalAsset.ThermalConductivity, DisplayUnitType.DUT_BTUS_PER_SQUARE_FOOT_DEGREE_FAHRENHEIT);

                        double testConversion2 = RevitConvert.ConvertFromInternalUnits(
                                                thermalAsset.ThermalConductivity,
                                                DorneVex_22.Enums.RevitUnitType.BTU_FT2_FTHRF);

                        _log.Info(String.Format("PREM-2578 conversion test: old: {0:f2}, new: {1:f2}", testConversion, testConversion2));

                        double thermalResistanceRValue = RevitConvert.ConvertFromInternalUnits(
                                                thermalAsset.ThermalConductivity,
                                                DorneVex_22.Enums.RevitUnitType.BTU_FT2_FTHRF);

                        double rValue = RevitConvert.ConvertFromInternalUnits(
                                                thermalAsset.ThermalConductivity,
                                                DorneVex_22.Enums.RevitUnitType.HRs_FT2_BTU);


                        // conductance = tested vs inverted
                        var uValue = 1 / rValue;

                        _log.Debug("R-Value: " + rValue.ToString());
                        _log.Debug("U-Value: " + uValue.ToString());

                        double Density = thermalAsset.Density;
                    }
                }
            }
        }
    }
}
