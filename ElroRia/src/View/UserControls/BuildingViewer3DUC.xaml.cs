/*
 * The building's 3D view, the view of BuildingViewer3DVM. Each mesh element of the view model
 * becomes one mesh of the DorneVex viewport, tagged with its element so a click in the viewer can
 * be traced back; the selected and highlighted elements are drawn again in the highlight layer, in
 * one selection colour. The line elements are drawn as lines, the selected ones again in the
 * highlight layer. The lists are redrawn whenever the view model publishes new ones or recolours
 * the surfaces; its camera type and shadow switch go to the viewport. When the viewer first loads,
 * the saved advanced viewer settings are applied to it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DorneVex;
using DorneVex.UserControls._3DViewport;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects.TagElementObjects;
using ElroRia.View.Element3D;
using ElroRia.ViewModel;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Color = System.Windows.Media.Color;

namespace ElroRia.View.UserControls
{
    public partial class BuildingViewer3DUC : UserControl
    {
        private static readonly Color SelectionColor = Colors.Orange;

        private readonly Dictionary<string, MeshGeometryModel3D> _meshes = new();
        private readonly List<LineGeometryModel3D> _lines = new();
        private readonly CustomOrientationCube _orientationCube = new();
        private readonly ZeroLevel3dGrid _zeroLevelGrid = new();

        private BuildingViewer3DVM MyDataContext => DataContext as BuildingViewer3DVM;

        public ViewportDXUC Viewport => viewportDX;

        public BuildingViewer3DUC()
        {
            InitializeComponent();
            _zeroLevelGrid.AddToViewer3D(viewportDX);
            _orientationCube.AddToViewer3D(viewportDX);
            DataContextChanged += BuildingViewer3DUC_DataContextChanged;
            Loaded += BuildingViewer3DUC_Loaded;
        }

        /// <summary>
        /// Applies the saved viewer settings once, through the settings screen's own handler of a
        /// change, which acts on the main window's building viewer.
        /// </summary>
        private void BuildingViewer3DUC_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= BuildingViewer3DUC_Loaded;
            if ((StaticInit.MainView as MainView)?.BuildingViewer != this) return;

            using var settings = new AdvancedViewerSettingsVM();
            settings.ApplySettings();
        }

        private void BuildingViewer3DUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is BuildingViewer3DVM old)
            {
                old.PropertyChanged -= ViewModel_PropertyChanged;
                old.SurfacesStyleChanged -= LoadMeshes;
                old.OnReset -= ZoomExtents;
            }

            if (MyDataContext == null) return;

            MyDataContext.PropertyChanged += ViewModel_PropertyChanged;
            MyDataContext.SurfacesStyleChanged += LoadMeshes;
            MyDataContext.OnReset += ZoomExtents;
            LoadMeshes();
            LoadLines();
            viewportDX.IsOrthographic = MyDataContext.CameraType == CameraTypeEnum.Orthographic;
            viewportDX.ShadowMapping = MyDataContext.ShadowMapping;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(BuildingViewer3DVM.BuildingMeshElements):
                    LoadMeshes();
                    break;
                case nameof(BuildingViewer3DVM.SelectedBuildingMeshElements):
                case nameof(BuildingViewer3DVM.HighlightedBuildingMeshElements):
                case nameof(BuildingViewer3DVM.SelectedBuildingLineElements):
                    LoadHighlights();
                    break;
                case nameof(BuildingViewer3DVM.BuildingLineElements):
                    LoadLines();
                    break;
                case nameof(BuildingViewer3DVM.CameraType):
                    viewportDX.IsOrthographic = MyDataContext.CameraType == CameraTypeEnum.Orthographic;
                    break;
                case nameof(BuildingViewer3DVM.ShadowMapping):
                    viewportDX.ShadowMapping = MyDataContext.ShadowMapping;
                    break;
                case nameof(BuildingViewer3DVM.ShowZeroLevelGrid):
                    _zeroLevelGrid.Show3DGrid = MyDataContext.ShowZeroLevelGrid;
                    break;
            }
        }

        private void ZoomExtents() => viewportDX.Viewport3D.ZoomExtents();

        private void LoadMeshes()
        {
            foreach (var mesh in _meshes.Values) viewportDX.DeleteChild(mesh);
            _meshes.Clear();

            foreach (var element in MyDataContext?.BuildingMeshElements ?? new List<FPMeshElementModel>())
            {
                var mesh = CreateMesh(element, element.Faces?.FirstOrDefault()?.Material?.MaterialColor ?? element.SelectionColor ?? Colors.LightGray,
                    element.Faces?.FirstOrDefault()?.Material?.MaterialOpacity ?? 0);
                if (mesh == null || _meshes.ContainsKey(element.Id.UniqueId)) continue;

                mesh.Tag = new TagMeshInfoObject
                {
                    ElementUniqueId = element.Id.UniqueId,
                    CategoryId = element.CategoryId,
                    MaterialId = element.Faces.First().Material?.MaterialId ?? 0,
                    SelectionColor = element.SelectionColor,
                    IsInteractive = true
                };
                _meshes[element.Id.UniqueId] = mesh;
                viewportDX.AddMeshChild(mesh);
            }

            LoadHighlights();
        }

        private void LoadHighlights()
        {
            viewportDX.ClearHighlightMeshChildren();
            var highlighted = (MyDataContext?.SelectedBuildingMeshElements ?? new List<FPMeshElementModel>())
                .Union(MyDataContext?.HighlightedBuildingMeshElements ?? new List<FPMeshElementModel>());
            foreach (var element in highlighted)
            {
                var mesh = CreateMesh(element, SelectionColor, 0);
                if (mesh != null) viewportDX.AddHighlightedMeshChild(mesh);
            }

            foreach (var element in MyDataContext?.SelectedBuildingLineElements ?? new List<FPLineElementModel>())
            {
                var line = CreateLine(element);
                if (line != null) viewportDX.AddLineChild(line, true);
            }
        }

        private void LoadLines()
        {
            foreach (var line in _lines) viewportDX.DeleteChild(line);
            _lines.Clear();

            foreach (var element in MyDataContext?.BuildingLineElements ?? new List<FPLineElementModel>())
            {
                var line = CreateLine(element);
                if (line == null) continue;

                _lines.Add(line);
                viewportDX.AddLineChild(line);
            }
        }

        /// <summary>
        /// The element's lines in its colour and thickness (the renderer's default of 1 when it has
        /// none), scaled like the meshes.
        /// </summary>
        private static LineGeometryModel3D CreateLine(FPLineElementModel element)
        {
            if (element.Line == null) return null;

            return new LineGeometryModel3D
            {
                Geometry = element.Line.ToLineGeometry3D(),
                Color = element.SelectionColor,
                Thickness = element.LineThickness > 0 ? element.LineThickness : 1,
                Transform = new ScaleTransform3D(StaticInit.ScaleModel3D, StaticInit.ScaleModel3D, StaticInit.ScaleModel3D)
            };
        }

        /// <summary>
        /// All faces of the element in one geometry; the opacity is a percentage of transparency.
        /// </summary>
        private static MeshGeometryModel3D CreateMesh(FPMeshElementModel element, Color color, int opacity)
        {
            var points = element.Faces?.Where(i => i.Points != null).SelectMany(i => i.Points).ToList();
            if (points == null || points.Count == 0) return null;

            var geometry = points.ToGeometry();
            geometry.Normals = MeshGeometryHelper.CalculateNormals(geometry);
            return new MeshGeometryModel3D
            {
                Geometry = geometry,
                IsThrowingShadow = true,
                Material = new PhongMaterial
                {
                    DiffuseColor = new Color4(color.R / 255f, color.G / 255f, color.B / 255f, 1 - opacity / 100f),
                    RenderShadowMap = true
                },
                Transform = new ScaleTransform3D(StaticInit.ScaleModel3D, StaticInit.ScaleModel3D, StaticInit.ScaleModel3D)
            };
        }

        public void SetElementsVisibility(List<string> elementUniqueIds, Visibility visibility)
        {
            foreach (var id in elementUniqueIds)
            {
                if (_meshes.TryGetValue(id, out var mesh)) mesh.Visibility = visibility;
            }
        }

        public void ShowAll() => SetElementsVisibility(_meshes.Keys.ToList(), Visibility.Visible);

        public void HideAll() => SetElementsVisibility(_meshes.Keys.ToList(), Visibility.Collapsed);

        /// <summary>
        /// Shows or hides the orientation cube at a place given relative to the viewer, from -1 to 1 on
        /// each axis.
        /// </summary>
        public void SetOrientationCube(bool show, double x, double y)
        {
            viewportDX.ShowOrientationCube = show;
            _orientationCube.RemoveFromViewer3D(viewportDX);
            if (!show) return;

            _orientationCube.RelativeScreenLocationX = x;
            _orientationCube.RelativeScreenLocationY = y;
            _orientationCube.AddToViewer3D(viewportDX);
        }
    }
}
