/*
 * Models one material layer of a layered face. It holds the integer Clipper polygon of its overlap
 * region, its distance from the exposed face and its occlusion status. GetClipperPolygons maps
 * those polygons back onto a planar Revit face as closed curve loops. The Show methods extrude
 * whole faces, or one edge strip per face, along the layered face's normal and draw them with
 * RevitUtils.CreateAVF in the active view. Edge strip loops are cached per face hash code in
 * FaceEdgeSolids, so a repeated request for the same edge reuses the stored loops.
 */
namespace ZenmeTec.Model
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Common_Revit;
    using DorneVex.Utils;
    using ZenmeTec.Revit;
    using RevitUtils = ZenmeTec.Revit.RevitUtils;
    using ZenmeTec.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LayeredMaterial
    {
        private NLog.Logger _log;
        /// <summary>
        /// Extrusion depth for every solid drawn by ShowAVF and ShowEdgeAVF, passed straight to
        /// CreateExtrusionGeometry, so it is in Revit internal units.
        /// </summary>
        private const double AVF_OFFSET_DISTANCE = 6;
        private const double MINIMUM_FACE_AREA = 4;

        private List<Face> _faces = new List<Face>();
        private LayeredFace _lface;

        /// <summary>
        /// Leaves _lface and _log unset, so RevitDocument, RevitUIApp and the Show methods need an
        /// instance built by the public constructor.
        /// </summary>
        private LayeredMaterial()
        {
        }

        /// <summary>
        /// Faces starts with the layered face's own face, and Faces returns the backing list, so
        /// callers can append more faces.
        /// </summary>
        public LayeredMaterial(LayeredFace face, List<List<IntPoint>> intPoly, double dist)
        {
            _log = NLog.LogManager.GetCurrentClassLogger();

            Material = face.Material;
            Polygon = intPoly;
            DistanceFromExposedFace = dist;
            Faces.Add(face.Face);
            FaceEdgeSolids = new Dictionary<int, PanelEdgeGeometry>();
            Status = OcclusionStatus.Unchecked;
            this._lface = face;
        }

        public List<Face> Faces => _faces;
        public Document RevitDocument => _lface.RevitDocument;
        public UIApplication RevitUIApp => _lface.RevitUIApp;
        public double DistanceFromExposedFace { get; private set; }
        public Dictionary<int, PanelEdgeGeometry> FaceEdgeSolids { get; }
        public OcclusionStatus Status { get; set; }
        /// <summary>
        /// Recomputed from Polygon through ClipperUtils on every read, not cached.
        /// </summary>
        public double OverlappingArea => ClipperUtils.GetAreaOfPolygons(this.Polygon);

        [Obsolete]
        public double CentreOfPanelArea => ClipperUtils.GetAreaOfPolygons(this.PolygonOffest);

        [Obsolete]
        public List<List<IntPoint>> PolygonOffest => ClipperUtils.GetPolygonOffset(this.Polygon, Constants.Analysis.CENTRE_OF_PANEL_OFFSET);

        public GAMaterial Material { get; private set; }
        public List<List<IntPoint>> Polygon { get; set; }
        public List<List<IntPoint>> NonOccludedPolygon { get; internal set; }
        public List<List<IntPoint>> ExposedPolygon { get; internal set; }

        /// <summary>
        /// Reads as zero until ExposedPolygon has been assigned.
        /// </summary>
        public double ExposedPolygonArea => ExposedPolygon == null ? 0 : ClipperUtils.GetAreaOfPolygons(ExposedPolygon);

        /// <summary>
        /// Returns null when Polygon is unset. OVERALL selects Polygon and any other type selects
        /// the offset polygon. Each Clipper point is converted with X and negated Y swapped into
        /// UV, then the whole UV is negated before Evaluate: a point (X=10, Y=4) becomes
        /// UV(conv(-4), conv(10)), and Evaluate receives its negation.
        /// </summary>
        internal List<CurveLoop> GetClipperPolygons(PlanarFace face, Constants.PolygonType polygonType)
        {
            if (Polygon != null)
            {
                var curvesList = new List<CurveLoop>(Polygon.Count);

                foreach (var polly in polygonType == Constants.PolygonType.OVERALL ? Polygon : PolygonOffest)
                {
                    var xyzList = new List<XYZ>(Polygon.Count);

                    foreach (var intPoint in polly)
                    {
                        var newV = RevitConvert.ConvertToInternalUnits(-intPoint.Y, DorneVex_22.Enums.RevitUnitType.FEET);
                        var newU = RevitConvert.ConvertToInternalUnits(intPoint.X, DorneVex_22.Enums.RevitUnitType.FEET);

                        var uv = new UV(newV, newU);
                        var point = face.Evaluate(-uv);
                        if (point != null)
                            xyzList.Add(point);
                    }

                    // A ring with no evaluated points is skipped, so the result can hold fewer
                    // loops than there are rings.
                    if (xyzList.Count == 0)
                        continue;

                    List<Curve> curvesClipped = new List<Curve>();
                    // Each point joins the next, and the last point joins back to the first to
                    // close the loop. Line.CreateBound throws on two points closer than Revit's
                    // tolerance, so repeated consecutive points, or a one-point ring, would throw
                    // here.
                    for (int i = 0; i < xyzList.Count; i++)
                    {
                        if (i < xyzList.Count - 1)
                        {
                            var line = Line.CreateBound(xyzList[i], xyzList[i + 1]);
                            curvesClipped.Add(line);
                        }
                        else
                        {
                            var line = Line.CreateBound(xyzList[i], xyzList[0]);
                            curvesClipped.Add(line);
                        }
                    }

                    var curves = CurveLoop.Create(curvesClipped);
                    if (curves.Count() != 0 && curves != null)
                        curvesList.Add(curves);
                }

                return curvesList;
            }

            return null;
        }

        /// <summary>
        /// Only planar faces are drawn. A null extrusion, or one with no surface area, is skipped,
        /// and the view is refreshed once after all faces.
        /// </summary>
        internal void ShowAVF()
        {
            foreach (Face aFace in Faces)
            {
                if (aFace is PlanarFace)
                {
                    Solid solid2Delete = GeometryCreationUtilities.CreateExtrusionGeometry(aFace.GetEdgesAsCurveLoops(), _lface.Face.FaceNormal, AVF_OFFSET_DISTANCE);
                    if (solid2Delete == null || solid2Delete.SurfaceArea <= 0)
                        continue;

                    RevitUtils.CreateAVF(solid2Delete, _lface.RevitDocument.ActiveView);
                }
            }

            _lface.RevitUIApp.ActiveUIDocument.RefreshActiveView();
        }

        /// <summary>
        /// For each face, the edge index is looked up under the face's hash code. Cached loops are
        /// re-extruded; otherwise new loops are built, extruded and stored, with a
        /// PanelEdgeGeometry created on the face's first edge. Any exception is logged and stops
        /// the remaining faces. The view refreshes after each face.
        /// </summary>
        internal void ShowEdgeAVF(Constants.PanelEdges index)
        {
            try
            {
                foreach (var face in Faces)
                {
                    Solid edgeSolid;
                    List<CurveLoop> curveLoops;
                    var faceKey = face.GetHashCode();
                    if (FaceEdgeSolids.ContainsKey(faceKey) && FaceEdgeSolids[faceKey].CurveLoops.ContainsKey((int)index))
                    {
                        edgeSolid = GeometryCreationUtilities.CreateExtrusionGeometry(FaceEdgeSolids[faceKey].CurveLoops[(int)index], this._lface.Face.FaceNormal, AVF_OFFSET_DISTANCE);
                    }
                    else
                    {
                        curveLoops = this.GetEdgeExtrusionCurves(index, face);

                        if (curveLoops.Count == 0)
                            continue;

                        edgeSolid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, this._lface.Face.FaceNormal, AVF_OFFSET_DISTANCE);

                        // This branch is only reached when this edge index is absent for the face.
                        // That matters because AddCurves uses Dictionary.Add and would throw on a
                        // duplicate index.
                        if (FaceEdgeSolids.ContainsKey(faceKey))
                        {
                            FaceEdgeSolids[faceKey].AddCurves((int)index, curveLoops, this._lface.Face.FaceNormal);
                        }
                        else
                        {
                            var newGeometry = new PanelEdgeGeometry(faceKey);
                            newGeometry.AddCurves((int)index, curveLoops, this._lface.Face.FaceNormal);
                            FaceEdgeSolids.Add(faceKey, newGeometry);
                        }

                    }

                    RevitUtils.CreateAVF(edgeSolid, _lface.RevitDocument.ActiveView);
                    _lface.RevitUIApp.ActiveUIDocument.RefreshActiveView();
                }
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }

        /// <summary>
        /// Returns at most one loop. The loop body breaks on its first pass and does not use
        /// faceLoop, so a face with no edge loops gives an empty list, which ShowEdgeAVF skips. The
        /// cast throws for a non-planar face, and ShowEdgeAVF catches that.
        /// </summary>
        private List<CurveLoop> GetEdgeExtrusionCurves(Constants.PanelEdges index, Face face)
        {
            List<CurveLoop> curveLoohs = new List<CurveLoop>();
            var convertedFt = RevitConvert.ConvertToInternalUnits(Constants.Analysis.CENTRE_OF_PANEL_OFFSET, DorneVex_22.Enums.RevitUnitType.FEET);
            foreach (var faceLoop in face.GetEdgesAsCurveLoops())
            {
                var curveLoop = RevitUtils.GetEdgeOfPanelCurveLoop(index, convertedFt, (PlanarFace)face);
                curveLoohs.Add(curveLoop);
                break;
            }
            return curveLoohs;
        }


        /// <summary>
        /// Unspecified aliases Unchecked at 0, so the remaining members take 1, 2 and 3.
        /// </summary>
        public enum OcclusionStatus : int
        {
            Unchecked = 0,          // Have not checked for overlapping faces yet
            Unspecified = Unchecked,
            FullyOccluded,          // the surface is fully occluded - will have no sun exposure
            PartiallyOccluded,      // the surface is partially occluded
            FullyExposed            // the surface is fully exposed - will have sun exposure
        }
    }
}
