using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NLog;
using ZenmeTec.Model;
using ZenmeTec.Persistance;
using ZenmeTec.Revit;
using ZenmeTec.ViewModels;

namespace ZenmeTec.Utils;

/// <summary>
/// Reads the glazed units of the model: curtain walls with their panels and sub panels, their
/// reference planes, and the faces of a family instance that face a reference plane.
/// </summary>
internal static class ModelUtils
{
    /// <summary>
    /// Distance in feet between a reference plane and the wall it is taken from, clear of any
    /// panel or mullion depth.
    /// </summary>
    private const double REFERENCE_PLANE_OFFSET = 5;

    public static List<GACurtainWall> GetCurtainWalls(Document document, Logger log)
    {
        var panels = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).OfType<Panel>().ToList();
        double versionNumber = double.Parse(document.Application.VersionNumber);
        var curtainWalls = new List<GACurtainWall>();

        foreach (Wall wall in new FilteredElementCollector(document).OfClass(typeof(Wall)).Cast<Wall>().Where(w => w.WallType.Kind == WallKind.Curtain))
        {
            bool isStraight = wall.Location is LocationCurve locationCurve && locationCurve.Curve is Line;
            var curtainWall = new GACurtainWall(wall.Id, wall.Name, isStraight, RevitUtils.GetAreaParameterValue(wall), wall.WallType, wall.Orientation,
                RevitUtils.GetBoundingBoxCentre(wall, wall.get_BoundingBox(null)));

            foreach (Panel panel in panels.Where(p => p.Host?.Id == wall.Id))
            {
                var subPanels = (RevitUtils.FPGetDependantElements(panel, versionNumber) ?? new List<ElementId>())
                    .Where(id => id != panel.Id)
                    .Select(id => document.GetElement(id) as FamilyInstance)
                    .Where(fi => fi != null)
                    .Select(fi => new GASubPanel(fi.Id, panel.Id, wall.Id, fi.Name, fi.Symbol.FamilyName))
                    .ToList();
                curtainWall.Panels.Add(new GACurtainPanel(panel.Id, wall.Id, panel.Name, panel.Symbol.FamilyName, RevitUtils.GetOpeningDimensionValues(panel, log), subPanels));
            }

            log.Info($"Curtain wall {wall.Id.IntegerValue}: {curtainWall.Panels.Count} panel(s)");
            curtainWalls.Add(curtainWall);
        }

        return curtainWalls;
    }

    /// <summary>
    /// A straight wall gets one plane in front of it, facing the way the wall is taken to face
    /// (a flipped wall's plane lies behind it). Panels of other walls get their own plane, in
    /// front of their largest flat face.
    /// </summary>
    public static void GetCurtainWallPanelPlanes(Document document, List<GACurtainWall> curtainWalls, Dictionary<ElementId, Plane> panelPlanes, Dictionary<ElementId, Plane> curtainWallPlanes, Logger log)
    {
        foreach (GACurtainWall curtainWall in curtainWalls)
        {
            if (curtainWall.WallIsStraight && curtainWall.CentrePoint != null)
            {
                curtainWallPlanes[curtainWall.WallId] = Plane.CreateByNormalAndOrigin(curtainWall.Normal,
                    RevitUtils.OffsetPoint(curtainWall.CentrePoint, curtainWall.Normal, REFERENCE_PLANE_OFFSET));
                continue;
            }

            foreach (GACurtainPanel panel in curtainWall.Panels)
            {
                PlanarFace face = GetPlanarFaces(document.GetElement(panel.PanelId)).OrderByDescending(f => f.Area).FirstOrDefault();
                if (face == null)
                {
                    log.Error($"No planar face for panel {panel.Id}");
                    continue;
                }

                XYZ normal = face.FaceNormal.DotProduct(curtainWall.Normal) < 0 ? face.FaceNormal.Negate() : face.FaceNormal;
                BoundingBoxUV box = face.GetBoundingBox();
                XYZ centre = face.Evaluate(new UV((box.Min.U + box.Max.U) / 2, (box.Min.V + box.Max.V) / 2));
                panelPlanes[panel.PanelId] = Plane.CreateByNormalAndOrigin(normal, RevitUtils.OffsetPoint(centre, normal, REFERENCE_PLANE_OFFSET));
            }
        }
    }

    public static ObservableCollection<INode> GetFamilyInstances(List<FamilyInstance> familyInstances)
    {
        return new ObservableCollection<INode>(familyInstances.Select(fi => new GAFamilyInstance { Instance = fi }));
    }

    /// <summary>
    /// The flat faces of the instance that face the reference plane or away from it, each with its
    /// distance from the plane and its material. Faces at the same distance form one layer.
    /// </summary>
    public static List<LayeredFace> GetPerpendicularFaces(UIApplication application, FamilyInstance familyInstance, Dictionary<string, bool> excludedMaterials, Plane refPlane, Logger log)
    {
        var materials = new Dictionary<ElementId, GAMaterial>();
        var layeredFaces = new List<LayeredFace>();

        foreach (PlanarFace face in GetPlanarFaces(familyInstance))
        {
            bool normalMatchesRefPlane = face.FaceNormal.IsAlmostEqualTo(refPlane.Normal);
            if (!normalMatchesRefPlane && !face.FaceNormal.Negate().IsAlmostEqualTo(refPlane.Normal)) continue;

            XYZ point = face.GetEdgesAsCurveLoops()[0].First().GetEndPoint(0);
            double distance = System.Math.Round(RevitUtils.GetProjectedUVPointAndDistance(point, refPlane).Item2, 4);
            GAMaterial material = GetMaterial(familyInstance.Document, face.MaterialElementId, excludedMaterials, materials);

            layeredFaces.Add(new LayeredFace(familyInstance.Id, face, distance, normalMatchesRefPlane, refPlane, material, familyInstance.Document, application));
        }

        log.Debug($"{familyInstance.Id.IntegerValue}: {layeredFaces.Count} perpendicular face(s)");
        return layeredFaces;
    }

    /// <summary>
    /// The material of a face: the one saved for this document under the same name, else a new one
    /// with the R- or U-value of the Revit material's thermal asset. Marked as excluded when its
    /// name is excluded. One object per material id and cache.
    /// </summary>
    internal static GAMaterial GetMaterial(Document document, ElementId materialId, Dictionary<string, bool> excludedMaterials, Dictionary<ElementId, GAMaterial> cache)
    {
        if (cache.TryGetValue(materialId, out GAMaterial known)) return known;

        var revitMaterial = document.GetElement(materialId) as Autodesk.Revit.DB.Material;
        string name = revitMaterial?.Name ?? Constants.Errors.NO_REVIT_ELEMENT;
        GAMaterial material = PersistenceUtils.LoadMaterials(Constants.ModelName).FirstOrDefault(m => m.Name == name);

        if (material == null)
        {
            material = new GAMaterial(materialId.IntegerValue, name, Constants.ModelName);
            if (revitMaterial != null)
            {
                RevitUtils.GetRorUValueFromThermalAsset(revitMaterial, document, out double rValue, out double uValue);
                material.R_Value_Metric = rValue;
                material.U_Value_Metric = uValue;
            }
        }

        material.MarkedAsExcluded = excludedMaterials.TryGetValue(name, out bool excluded) && excluded;
        cache[materialId] = material;
        return material;
    }

    internal static IEnumerable<PlanarFace> GetPlanarFaces(Element element)
    {
        var options = new Options { ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine, IncludeNonVisibleObjects = false };
        return GetSolids(element.get_Geometry(options)).Where(s => s.Volume > 0).SelectMany(s => s.Faces.OfType<PlanarFace>());
    }

    private static IEnumerable<Solid> GetSolids(GeometryElement geometry)
    {
        if (geometry == null) return Enumerable.Empty<Solid>();
        return geometry.SelectMany(g => g is Solid solid ? new[] { solid }
            : g is GeometryInstance instance ? GetSolids(instance.GetInstanceGeometry())
            : Enumerable.Empty<Solid>());
    }
}
