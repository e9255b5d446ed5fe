/*
 * Builds and drives the 3D viewport for the analytical model: it merges surfaces and building
 * elements into mesh children grouped by material, overlays highlighted meshes, and sets the light
 * direction. Every async method first subscribes a handler to the viewport's ViewerUpdated event
 * and then changes the scene, so the caller's callback runs once, on the next refresh. Loading
 * works the same way. The first update after Loaded triggers ZoomExtents, and the update after
 * that raises BuildingLoaded. Each handler removes itself, which keeps each step to a single run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DorneVex;
using DorneVex.Model;
using DorneVex.UserControls._3DViewport;
using DorneVex.Utils;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using WpfMaterial =  HelixToolkit.Wpf.SharpDX.Material;
namespace ElroRia.View.UserControls {
    /// <summary>
    /// Interaction logic for AnalyticalModelDXUC.xaml
    /// </summary>
    public partial class AnalyticalModelDXUC : UserControl
    {
        public delegate void BuildingLoadedDelegate(AnalyticalModelDXUC d);

        /// <summary>
        /// Raised once per Loaded, after the first refresh and the zoom-extents refresh that
        /// follows it.
        /// </summary>
        public event BuildingLoadedDelegate BuildingLoaded;
        /// <summary>
        /// Holds the union of surfaces and building elements from the last CreateBuilding call;
        /// Union drops duplicates by equality.
        /// </summary>
        public List<FPMeshElementModel> _allElements;
        public AnalyticalModelDXUC()
        {
            InitializeComponent();
            Loaded += BuildingModelDXUC_Loaded;
            viewport3D.Viewport3D.MSAA = MSAALevel.Disable;
        }

        private void BuildingModelDXUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the next viewer update is awaited, because ZoomExtentsOnUpdate unsubscribes
            // itself.
            viewport3D.ViewerUpdated += ZoomExtentsOnUpdate;
        }

        private void ZoomExtentsOnUpdate(ViewportDXUC viewport)
        {
            // The handler swaps itself for LoadZoomApplied before zooming, so the update that
            // ZoomExtents causes is the one that raises BuildingLoaded.
            viewport3D.ViewerUpdated -= ZoomExtentsOnUpdate;
            viewport3D.ViewerUpdated += LoadZoomApplied;
            viewport3D.Viewport3D.ZoomExtents();
        }
        private void LoadZoomApplied(ViewportDXUC viewport)
        {
            viewport.ViewerUpdated -= LoadZoomApplied;
            BuildingLoaded?.Invoke(this);
        }

        public void CreateBuilding(List<FPBuildingElementModel> building, List<FPAnalyticalSurfaceModel> surfaces, float alphaChannel = 0)
        {
            _allElements = surfaces.Union(building.GetAllElements().OfType<FPMeshElementModel>()).ToList();
            
            // Only building elements in the filtered categories that have faces are drawn. Their
            // faces are pooled and grouped by material id, and each group becomes one mesh child.
            var items = _allElements.OfType<FPBuildingElementModel>()
                .Where(i => GetFilteredCategories().Contains(i.CategoryId) && i.Faces.Any())
                .SelectMany(i => i.Faces)
                .GroupBy(i => i.Material.MaterialId);
            foreach (var item in items)
            {
                var model = GenerateBuildingElement(item, alphaChannel);
                if (model is not null) viewport3D.AddMeshChild(model);
            }
            
        }

        

        /// <summary>
        /// All points of every face sharing a material id are joined into one geometry, and normals
        /// are computed from that geometry. The material id only decides the grouping: every group
        /// gets the same white Phong material with the given alpha, scaled by
        /// StaticInit.ScaleModel3D.
        /// </summary>
        private HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D? GenerateBuildingElement(IGrouping<int,FaceObject> item, float alpha)
        {
            
            var points = item.SelectMany(s => s.Points);
            var geometry = points.ToGeometry();
            geometry.Normals = MeshGeometryHelper.CalculateNormals(geometry);
            var material = new PhongMaterial
            {
               
              
                DiffuseColor =  new Color4(1, 1, 1, alpha),
                RenderShadowMap = true,
                
            };
            var model = new HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D
            {
                IsThrowingShadow = true,
                Geometry = geometry,
                Material = material, 
                Transform = new ScaleTransform3D
                {
                    ScaleX = StaticInit.ScaleModel3D,
                    ScaleY = StaticInit.ScaleModel3D,
                    ScaleZ = StaticInit.ScaleModel3D
                }
            };
            return model;
        }

        /// <summary>
        /// Every vertex gets the same supplied normal, so the whole highlight is shaded as one flat
        /// plane facing that direction.
        /// </summary>
        private HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D? GenerateMeshes(IEnumerable<Point3D> vertices,
            WpfMaterial material, Vector3D normal)
        {
            var geometry = vertices.ToGeometry();
            var myNormals = new List<Vector3D>();
            
            foreach (var vertice in vertices)
            {
                myNormals.Add(normal);
            }
            
            geometry.Normals = new Vector3Collection(myNormals.Select(i => i.ToVector3()).ToList());
            var model = new HelixToolkit.Wpf.SharpDX.MeshGeometryModel3D
            {
                IsThrowingShadow = true,
                Geometry = geometry,
                Material = material,
                Transform = new ScaleTransform3D
                {
                    ScaleX = StaticInit.ScaleModel3D,
                    ScaleY = StaticInit.ScaleModel3D,
                    ScaleZ = StaticInit.ScaleModel3D
                }
            };

            return model;
        }

        /// <summary>
        /// The highlight is drawn and the callback runs on the next viewer update. The camera is
        /// turned toward the averaged normal of the wall surfaces only when at least one is
        /// present.
        /// </summary>
        public void HighlightElementsAsync(List<FPMeshElementModel> meshElements, Action callback,
            WpfMaterial material)
        {
            // Subscribe to the event
            void ViewerUpdatedHandler(ViewportDXUC viewport)
            {
                viewport3D.ViewerUpdated -= ViewerUpdatedHandler;
                callback();
            }
            viewport3D.ViewerUpdated += ViewerUpdatedHandler;

            // Only FPWallSurfaceModel elements feed the normal, with Y set to 0. Without any,
            // hasValue stays false and the camera is not rotated.
            var normals = meshElements.OfType<FPWallSurfaceModel>().Select(i => i.Normal);
            var normal = new Vector3D(0, 0, 0);
            var hasValue = false;
            if (normals.Any())
            {
                hasValue = true;
                normal = new Vector3D(normals.Average(i => i.X),0, normals.Average(i => i.Z));
            }
            HighlightElements(meshElements,  hasValue, material, normal);
        }

        /// <summary>
        /// The caller supplies the normal and camera location. Rotation and zoom extents are
        /// skipped here, so the given camera location alone sets the view.
        /// </summary>
        public void HighlightElementsAsync(List<FPMeshElementModel> meshElements, Action callback,
            WpfMaterial material, Vector3D normal, FPCameraModel? cameraLocation)
        {
            // Subscribe to the event
            void ViewerUpdatedHandler(ViewportDXUC viewport)
            {
                viewport3D.ViewerUpdated -= ViewerUpdatedHandler;
                callback();
            }
            viewport3D.ViewerUpdated += ViewerUpdatedHandler;

           
            HighlightElements(meshElements, false, material, normal, cameraLocation, false);
        }


        private void HighlightElements(List<FPMeshElementModel> meshElements, bool rotateCamera,
            WpfMaterial material, Vector3D normal, FPCameraModel? cameraLocation = null,
            bool zoomExtents = true)
        {
            // The old highlight is cleared even when the list is empty, so passing no elements
            // removes the highlight. The pending callback then still waits for the next update.
            viewport3D.ClearHighlightMeshChildren();
            if (meshElements.Count == 0) return;
            if (rotateCamera)
                viewport3D.RotateCamera(normal, false);

            // The order matters: rotation, then zoom extents, then the explicit camera location. A
            // given cameraLocation therefore overrides the other two.
            if (zoomExtents)
                viewport3D.Viewport3D.ZoomExtents();

            if (cameraLocation is not null)
            {
                viewport3D.SetCameraLocation(cameraLocation);
            }
            
            var points = meshElements.SelectMany(i => i.Faces).SelectMany(m => m.Points);
            var model = GenerateMeshes(points, material, normal);
            if (model is not null)
                viewport3D.AddHighlightedMeshChild(model);
        }
        /// <summary>
        /// The light direction is applied to the viewport, and the callback runs on the next viewer
        /// update.
        /// </summary>
        public void SetSunDirectionAsync(Vector3D sunDirection, Action callback, bool showLight = false)
        {
            
            // Subscribe to the event
            void ViewerUpdatedHandler(ViewportDXUC viewport)
            {
                viewport3D.ViewerUpdated -= ViewerUpdatedHandler;
                callback();
            }
            viewport3D.ViewerUpdated += ViewerUpdatedHandler;
            viewport3D.SetLightDirection(sunDirection);
            if (showLight)
            { 

                // Negation happens after SetLightDirection, so the light keeps the original vector
                // and only the marker uses the reversed one. Vector3D is a struct, so the caller's
                // value is unchanged.
                sunDirection.Negate();
                var model = Mesh3DUtils.Instance.CreateEllipse(sunDirection.ToVector3(),2, new FPMaterialModel
                {
                    MaterialColor = Colors.Red,
                    MaterialOpacity = 50
                });
                // The tag marks the marker added to the scene so it can be told apart from the
                // building meshes.
                model.Tag = "sunEllipse";
                viewport3D.AddMeshChild(model);
            }
           
        }

        /// <summary>
        /// The list is rebuilt on every call, and CreateBuilding calls it once per element inside
        /// the filter.
        /// </summary>
        private List<int> GetFilteredCategories()
        {
            return new List<int>
            {
                -2000897,
                -2000173,
                -2000220,
                -2000322,
                -2006040,
                -2000011,
                -2000032,
                -2000035,
                -2000014,
                -2000023,
                -2000151,
                -2000321,
                -2000170,
                -2000107,
                -2000323,
                -2000320,
                -2003400,
                -2003404,
                -2003418
            };
        }
    }
}
