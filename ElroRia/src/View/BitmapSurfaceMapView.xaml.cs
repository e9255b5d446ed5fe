/*
 * Maps every wall surface of a 3D building model to a saved image and a camera location. After the
 * model loads, the distinct facade numbers are walked in order: each facade's surfaces are
 * highlighted together and captured, then each surface is highlighted alone, its camera location
 * is passed to the view model, and it is captured again. Each step starts the next one from a
 * highlight completion callback, and _facadeCounter and _surfaceCounter hold the position between
 * callbacks. When every facade is done, PopulateMappedSurface is called, and the window closes
 * once the view model raises OnSurfaceMapped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

using DorneVex;
using DorneVex.Base;
using DorneVex.Utils;

using ElroRia.Model;
using ElroRia.Utils.Objects;
using ElroRia.View.UserControls;
using ElroRia.ViewModel;

using HelixToolkit.Wpf.SharpDX;

namespace ElroRia.View
{
    /// <summary>
    /// Interaction logic for BitmapSurfaceMapView.xaml.
    /// </summary>
    public partial class BitmapSurfaceMapView : WindowBase
    {
        private BitmapSurfaceMapVM MyDataContext => DataContext as BitmapSurfaceMapVM;

        private Window _parentWindow;
        private IntPtr _handle;
        /// <summary>
        /// Distinct facade numbers in order of first appearance; every one comes from at least one
        /// surface, so _surfaces is never empty.
        /// </summary>
        private List<int> _facades;
        /// <summary>
        /// The surfaces of the facade being mapped; _surfaceCounter indexes into it.
        /// </summary>
        private List<FPWallSurfaceModel> _surfaces;
        protected PBRMaterial HighlightMaterial { get; }

        public int _facadeCounter;

        public int _surfaceCounter;
        /// <summary>
        /// Counts mapped surfaces over all facades and is never reset, so it ends at the total
        /// surface count.
        /// </summary>
        public int _surfaceCounterProgress;

        public BitmapSurfaceMapView()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.Manual;

            HighlightMaterial = new PBRMaterial();
            HighlightMaterial.AlbedoColor = new SharpDX.Color4(1, 0, 0, 1);
            HighlightMaterial.RenderShadowMap = true;
            HighlightMaterial.EmissiveColor = new SharpDX.Color4(1, 0, 0, 1);

            AllowsTransparency = false;

            buildingModelDX.viewport3D.CullModeBack = true;
            buildingModelDX.viewport3D.ShowCoordinateSystem = false;
            buildingModelDX.viewport3D.ShowOrientationCube = false;

            _facadeCounter = 0;
            _surfaceCounter = 0;

            Loaded += BitmapsCalculatorView_Loaded;
            DataContextChanged += BitmapSurfaceMapView_DataContextChanged;
            Closed += BitmapSurfaceMapView_Closed;
        }

        private void BitmapSurfaceMapView_Closed(object sender, EventArgs e)
        {
            if (_parentWindow != null)
            {
                _parentWindow.LocationChanged -= ParentWindow_LocationChanged;
                _parentWindow.Closed -= ParentWindow_Closed;
            }
        }

        private void BitmapsCalculatorView_Loaded(object sender, RoutedEventArgs e)
        {
            // The folder is recreated so that only images from this run remain.
            if (Directory.Exists(MyDataContext.FolderPath))
            {
                Directory.Delete(MyDataContext.FolderPath, true);
            }

            Directory.CreateDirectory(MyDataContext.FolderPath);

            // Attached before CreateBuilding so that the load event is not missed.
            buildingModelDX.BuildingLoaded += BuildingModelDX_BuildingLoaded;
            buildingModelDX.CreateBuilding(MyDataContext.BuildingElements, MyDataContext.AnalyticalSurfaces.OfType<FPAnalyticalSurfaceModel>().ToList());

            SetParentWindow();
        }

        public void SetParentWindow()
        {
            _parentWindow = StaticInit.MainView;
            _parentWindow.LocationChanged += ParentWindow_LocationChanged;
            _parentWindow.Closed += ParentWindow_Closed;
            Left = _parentWindow.Left + 50;
            Top = _parentWindow.Top + 50;

            _parentWindow.Focus();
        }

        private void BitmapSurfaceMapView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Width = MyDataContext.Resolution;
            Height = MyDataContext.Resolution;

            // OnSurfacesMapped removes this handler again, so the close runs once per
            // subscription.
            MyDataContext.OnSurfaceMapped += OnSurfacesMapped;
        }

        private void OnSurfacesMapped(List<BitmapSurfaceMapObject> obj)
        {
            MyDataContext.OnSurfaceMapped -= OnSurfacesMapped;

            Dispatcher.BeginInvoke(Close);
        }

        private void BuildingModelDX_BuildingLoaded(AnalyticalModelDXUC d)
        {
            _handle = new WindowInteropHelper(this).Handle;
            // The handle is available only after the window is shown, and every Capture needs it.
            _facades = MyDataContext.AnalyticalSurfaces.Select(i => i.FacadeNumber).Distinct().ToList();
            MapSurfaces();
        }

        private void MapSurfaces()
        {
            // All facades are done: the counter is reset and the view model is asked to build the
            // mapped result.
            if (_facadeCounter == _facades.Count)
            {
                _facadeCounter = 0;
                MyDataContext.PopulateMappedSurface();
                return;
            }

            _surfaces = MyDataContext.AnalyticalSurfaces
                .Where(i => i.FacadeNumber == _facades[_facadeCounter]).ToList();

            buildingModelDX.HighlightElementsAsync(ElementsToHighlight(_surfaces), () =>
            {
                // Guard for a callback that arrives after every facade has been processed; it does
                // nothing.
                if (_facadeCounter == _facades.Count)
                {
                    _facadeCounter = 0;
                    return;
                }

                // Capture inside OnFacadeHighlighted runs before the increment, so the facade
                // image is named after the facade just highlighted; MapSurfaces later reads the
                // advanced counter to pick the next facade.
                OnFacadeHighlighted();
                _facadeCounter++;
            }, HighlightMaterial);
        }

        private void OnFacadeHighlighted()
        {
            Capture(true);

            // Starts the per-surface chain at _surfaceCounter, which is 0 at the start of each
            // facade.
            buildingModelDX.HighlightElementsAsync(ElementToHighlight(_surfaces[_surfaceCounter]), OnSurfaceHighlighted, HighlightMaterial);
        }

        private void OnSurfaceHighlighted()
        {
            // The camera location is recorded while this surface is highlighted and before the
            // counter moves, so it pairs with the right surface id.
            MyDataContext.AddCameraObject(_surfaces[_surfaceCounter].Id.ElementId, buildingModelDX.viewport3D.GetCameraLocation());

            Capture(false);

            _surfaceCounter++;

            _surfaceCounterProgress++;
            MyDataContext.OnProgressChanged(_surfaceCounterProgress);

            // After the facade's last surface, the counter resets and MapSurfaces moves on;
            // otherwise the next surface is highlighted with this method as its callback again.
            if (_surfaceCounter == _surfaces.Count)
            {
                _surfaceCounter = 0;
                MapSurfaces();
                return;
            }

            buildingModelDX.HighlightElementsAsync(ElementToHighlight(_surfaces[_surfaceCounter]), OnSurfaceHighlighted, HighlightMaterial);
        }

        private void Capture(bool isFacade)
        {
            // A facade image is named by facade number, a surface image by the surface's element
            // id.
            var id = isFacade ? _facades[_facadeCounter] : _surfaces[_surfaceCounter].Id.ElementId;

            using var bmp = DorneVex.Utils.CaptureWindow.PrintWindow(_handle);
            // Same crop as the calculator: 10 px off the left and right, 40 px off the top and 10
            // px off the bottom.
            using var crp = bmp.Clone(new Rectangle(10, 40, bmp.Width - 20, bmp.Height - 50),
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            var path = $"{MyDataContext.FolderPath}\\{(isFacade ? "facade" : "surface")}{id}.bmp";
            crp.Save(path);
        }

        private void ParentWindow_Closed(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(Close);
        }

        private void ParentWindow_LocationChanged(object sender, EventArgs e)
        {
            // Follows the parent at its exact top-left, whereas SetParentWindow places the window
            // 50 px right and down.
            Left = _parentWindow.Left;
            Top = _parentWindow.Top;
        }

        private List<FPMeshElementModel> ElementsToHighlight(List<FPWallSurfaceModel> surfaces)
        {
            var ret = new List<FPMeshElementModel>();
            foreach (var surfaceModel in surfaces)
            {
                ret.AddRange(ElementToHighlight(surfaceModel));
            }

            return ret;
        }

        /// <summary>
        /// A surface without sub-elements is highlighted alone; otherwise only sub-elements of the
        /// two listed category ids that are mesh elements are added.
        /// </summary>
        private List<FPMeshElementModel> ElementToHighlight(FPWallSurfaceModel surface)
        {
            if (surface.SurfaceElements == null || surface.SurfaceElements.Count == 0)
            {
                return new List<FPMeshElementModel>() { surface };
            }

            var ret = surface.SurfaceElements.Where(i => i.CategoryId == -2000014 || i.CategoryId == -2000023)
                .OfType<FPMeshElementModel>().ToList();
            // The surface itself always comes first, so a surface with three sub-elements of which
            // two match gives a list of three.
            ret.Insert(0, surface);

            return ret;
        }
    }
}
