/*
 * Draws helper geometry in the main building viewer to show how a wall surface's orientation was
 * tested. The constructor builds a Revit2023 helper from the cached settings, over either the
 * analytical surfaces or the building elements depending on the fix type. Each
 * VisualizeOrientation call runs the helper's inversion test and adds every sphere and triangle
 * mesh it produced to the viewport. RemoveVisulizers deletes viewport meshes whose Tag reads
 * OrientationHelper, so it clears only meshes carrying that tag.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using DorneVex;
using DorneVex.Enums;
using DorneVex.Model.CacheModels;
using DorneVex.UserControls._3DViewport;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using HelixToolkit.Wpf.SharpDX;
using DorneVex.Base;
using DorneVex.Utils.CacheUtils;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using MeshGeometryModel3D = HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D;

namespace ElroRia.View
{
    public class OrientationVisualizer
    {
        public OrientationVisualizer()
        {
            var settings = ApplicationSettingsCacheManager.Instance.GetCache();
            // A tolerance of zero or less falls back to 15; for example, a cached 0 becomes 15,
            // while a cached 10 is kept.
            var tolerance = settings.OrientationFixTolerance > 0 ? settings.OrientationFixTolerance : 15;
            _revit2023_utils = settings.OrientationFixType == OrientationFixEnum.FixSurface ? new Revit2023(StaticBuildingData.Building.AnalyticalSurfaces, tolerance,true)
                    : new Revit2023(StaticBuildingData.Building.BuildingElements, tolerance,true);
        }

        public void VisualizeOrientation(FPWallSurfaceModel surface)
        {
            // Only the side effect matters here: the test fills the helper's sphere and triangle
            // properties that are read below.
            _revit2023_utils.IsOrientationInverted(surface, out var centroid);

            // Needs StaticInit.MainView to be a MainView whose viewer is loaded; otherwise this
            // line throws.
            var vpHost = (StaticInit.MainView as MainView)!.BuildingViewer.Viewport;

            if (_revit2023_utils.NegativeIntersectionShpere != null)
            {
                vpHost.AddMeshChild(_revit2023_utils.NegativeIntersectionShpere);
            }

            if (_revit2023_utils.PositiveIntersectionShpere != null)
            {
                vpHost.AddMeshChild(_revit2023_utils.PositiveIntersectionShpere);
            }

            if (_revit2023_utils.NegativePointSphere != null)
            {
                vpHost.AddMeshChild(_revit2023_utils.NegativePointSphere);
            }

            if (_revit2023_utils.PositivePointSphere != null)
            {
                vpHost.AddMeshChild(_revit2023_utils.PositivePointSphere);
            }

            if (_revit2023_utils.NegativeIntersectedTriangles != null)
            {
                vpHost.AddMeshChild(_revit2023_utils.NegativeIntersectedTriangles);
            }

            if (_revit2023_utils.PositiveIntersectedTriangles != null)
            {
                vpHost.AddMeshChild(_revit2023_utils.PositiveIntersectedTriangles);
            }
        }

        public static void RemoveVisulizers()
        {
            var vpHost = (StaticInit.MainView as MainView)!.BuildingViewer.Viewport;
            // Models without a Tag are filtered out first, so ToString is never called on null.
            var children = vpHost.GetChildren<MeshGeometryModel3D>().Where(i => i.Tag != null).ToList().Where(i => i.Tag.ToString() == "OrientationHelper").ToList();
            foreach (var meshGeometryModel3D in children)
            {
                vpHost.DeleteChild(meshGeometryModel3D);
            }
        }



        private Revit2023 _revit2023_utils;
    }
}
