/*
 * Runs a sun-shading capture loop over a 3D building model. For each entry in the view model's
 * sun-position list, it highlights one facade in red, steps the sun through that entry's
 * directions, and after each step captures and crops the window image into a freshly recreated
 * folder. AnalyzeBitmap classifies each image, giving one BitmapCalculatorObject per facade
 * surface per sun direction. Control moves only through completion callbacks: BuildingLoaded
 * starts CalculateData, the highlight callback starts CaptureAndAnalyzeSunPoints, which chains
 * itself per direction and then calls CalculateData again. The index fields carry the loop
 * position between callbacks, and DataCalculated receives every result before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

using DorneVex;
using DorneVex.Base;
using DorneVex.Model;
using DorneVex.Utils;

using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.Objects;
using ElroRia.View.UserControls;
using ElroRia.ViewModel;

using HelixToolkit.Wpf.SharpDX;

namespace ElroRia.View
{
    using Point = System.Windows.Point;

    /// <summary>
    /// Interaction logic for BitmapsCalculatorBase.xaml.
    /// </summary>
    public partial class BitmapsCalculatorBase : WindowBase
    {
        /// <summary>
        /// Null when the DataContext is not a BitmapCalculatorBaseVM, so every handler that reads
        /// it assumes the view model was set first.
        /// </summary>
        protected BitmapCalculatorBaseVM MyDataContext => DataContext as BitmapCalculatorBaseVM;

        private readonly List<BitmapCalculatorObject> _results;

        private Window _parentWindow;
        private IntPtr _handle;
        /// <summary>
        /// Render count applied while capturing; CalculateData lowers it to 4 for each facade's
        /// highlight, and the first capture callback restores this value.
        /// </summary>
        private int _minimumRenderCount;

        /// <summary>
        /// One unit per captured sun direction, summed over all facades and never reset between
        /// them, so it ends at the total number of sun directions.
        /// </summary>
        private int _calculationProgress;

        /// <summary>
        /// Index into the current entry's SunDirections; it returns to 0 after the last direction
        /// of each facade.
        /// </summary>
        private int _sunIterationIndex;
        /// <summary>
        /// Index into _sunPositions; it is advanced right after a facade's highlight is started, so
        /// it already points at the next entry while the callbacks run.
        /// </summary>
        private int _facadeIterationIndex;
        private int _currentFacadeId;

        protected PBRMaterial HighlightMaterial { get; }

        /// <summary>
        /// True from the start of a facade until the first capture callback has restored
        /// _minimumRenderCount.
        /// </summary>
        private bool _setMinimumRenderCount;
        private readonly AnalyzeBitmap _analyzer;
        private string _dataFolderName;
        private List<BitmapCalculatorItemObject> _sunPositions;

        public BitmapsCalculatorBase()
        {
            InitializeComponent();

            HighlightMaterial = new PBRMaterial();
            HighlightMaterial.AlbedoColor = new SharpDX.Color4(1, 0, 0, 1);
            HighlightMaterial.RenderShadowMap = true;
            HighlightMaterial.EmissiveColor = new SharpDX.Color4(1, 0, 0, 1);

            var cache = CacheBase<DorneVex.Utils.CacheUtils.ApplicationSettingsCacheManager, DorneVex.Model.CacheModels.ApplicationSettingsCacheModel>.Instance.GetCache();
            // A missing cache or a non-positive cached value falls back to
            // StaticInit.MinimumRenderCount.
            _minimumRenderCount = cache != null && cache.MinimumRenderCount > 0 ? cache.MinimumRenderCount : StaticInit.MinimumRenderCount;


            AllowsTransparency = false;

            buildingModelDX.viewport3D.CullModeBack = true;
            buildingModelDX.viewport3D.ShowCoordinateSystem = false;
            buildingModelDX.viewport3D.ShowOrientationCube = false;

            _results = new List<BitmapCalculatorObject>();

            _sunIterationIndex = 0;
            _facadeIterationIndex = 0;

            WindowStartupLocation = WindowStartupLocation.Manual;

            Loaded += BitmapsCalculatorView_Loaded;

            _analyzer = new AnalyzeBitmap();

            DataContextChanged += BitmapsCalculatorView_DataContextChanged;
        }

        private void BitmapsCalculatorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Copied into fields because the Loaded and capture steps read them later; the
            // DataContext must be set before the window loads.
            _dataFolderName = MyDataContext.FolderPath;
            _sunPositions = MyDataContext.BitmapItems;

            // The window is square with Resolution pixels per side, which sets the size of every
            // captured bitmap.
            Width = MyDataContext.Resolution;
            Height = MyDataContext.Resolution;
        }

        private void ParentWindow_Closed(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(Close);
        }

        private void ParentWindow_LocationChanged(object sender, EventArgs e)
        {
            Left = _parentWindow.Left + 50;
            Top = _parentWindow.Top + 50;
        }

        private void BitmapsCalculatorView_Loaded(object sender, RoutedEventArgs e)
        {
            // Deleting the whole folder first means no image from an earlier run is left beside
            // the new ones.
            if (Directory.Exists(_dataFolderName))
            {
                Directory.Delete(_dataFolderName, true);
            }

            Directory.CreateDirectory(_dataFolderName);

            // Subscribed before CreateBuilding so that the load event cannot fire before the
            // handler is attached.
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

        private void BuildingModelDX_BuildingLoaded(AnalyticalModelDXUC d)
        {
            // The native handle exists only once the window is shown, and PrintWindow needs it for
            // every capture.
            _handle = new WindowInteropHelper(this).Handle;
            _calculationProgress = 0;

            CalculateData();
        }

        private void CalculateData()
        {
            // Stop condition: once every sun-position entry has been processed, the collected
            // results are handed over and the close is queued on the dispatcher.
            if (_facadeIterationIndex == _sunPositions.Count)
            {
                MyDataContext.DataCalculated?.Invoke(_results);
                if (_parentWindow != null)
                {
                    _parentWindow.LocationChanged -= ParentWindow_LocationChanged;
                    _parentWindow.Closed -= ParentWindow_Closed;
                }
                Dispatcher.BeginInvoke(Close);
                return;
            }


            buildingModelDX.viewport3D.MinimumRenderCount = 4;
            _setMinimumRenderCount = true;

            // Each entry's facade is taken from its first analytical surface, so an entry with no
            // surfaces makes First throw here.
            _currentFacadeId = _sunPositions[_facadeIterationIndex].AnalyticalSurfaces.First().FacadeNumber;
            var cameraLocation = MyDataContext.MappedAnalyticalSurfaces
                .FirstOrDefault(i => i.FacadeNumber == _currentFacadeId)?.CameraLocation;
            HighlightElement(cameraLocation, _currentFacadeId);

            // Incrementing after the highlight is started is harmless, because the callbacks
            // identify the facade by _currentFacadeId and not by this index.
            _facadeIterationIndex++;
        }

        protected virtual void HighlightElement(FPCameraModel cameraLocation, int currentFacadeId)
        {
            var sunIndices =
                MyDataContext.AnalyticalSurfaces.Where(i => i.FacadeNumber == currentFacadeId).OfType<FPMeshElementModel>();

            buildingModelDX.HighlightElementsAsync(sunIndices.ToList(), CaptureAndAnalyzeSunPoints, HighlightMaterial);
        }

        protected void CaptureAndAnalyzeSunPoints()
        {
            if (_setMinimumRenderCount)
            {
                buildingModelDX.viewport3D.MinimumRenderCount = _minimumRenderCount;
                _setMinimumRenderCount = false;
            }

            // The entry is found again by facade number; with several entries on the same facade,
            // the first one's directions are always used.
            var sunPosition =
                _sunPositions.First(i => i.AnalyticalSurfaces.First().FacadeNumber == _currentFacadeId)
                    .SunDirections[_sunIterationIndex];

            var vectorToMove = new System.Windows.Media.Media3D.Vector3D(sunPosition.X, sunPosition.Y, sunPosition.Z);
            buildingModelDX.SetSunDirectionAsync(vectorToMove,
                () =>
                {
                    // The image is captured and analysed before the index changes, so both the
                    // file name and the results carry the direction just rendered.
                    using (var capture = CaptureSelectedFacade())
                    {
                        AnalyzePercentage(capture);
                    }

                    _calculationProgress += 1;
                    MyDataContext.OnProgressChanged(_calculationProgress);

                    // After the last direction, the index is reset for the next facade and control
                    // goes back to CalculateData, which either highlights the next facade or
                    // finishes.
                    if (_sunIterationIndex ==
                        _sunPositions.First(i => i.AnalyticalSurfaces.First().FacadeNumber == _currentFacadeId)
                            .SunDirections.Count - 1)
                    {
                        _sunIterationIndex = 0;
                        CalculateData();
                        return;
                    }

                    _sunIterationIndex++;
                    // Each direction starts the next from inside the SetSunDirectionAsync
                    // completion, so the directions are processed strictly one after another.
                    CaptureAndAnalyzeSunPoints();

                    return;
                });
        }

        private Bitmap CaptureSelectedFacade()
        {
            var bmp = DorneVex.Utils.CaptureWindow.PrintWindow(_handle);

            // The crop drops 10 px on the left and right, 40 px at the top and 10 px at the
            // bottom; for an 800×800 capture it keeps 780×750 pixels starting at (10, 40).
            Bitmap crp = bmp.Clone(new System.Drawing.Rectangle(10, 40, bmp.Width - 20, bmp.Height - 50),
                PixelFormat.Format32bppArgb);
            bmp.Dispose();

            // Named by facade id and sun index, for example facade3-0.bmp for the first direction
            // of facade 3.
            crp.Save($"{_dataFolderName}\\facade{_currentFacadeId}-{_sunIterationIndex}.bmp");

            return crp;
        }

        private void AnalyzePercentage(Bitmap bmp)

        {
            var resultEnum = _analyzer.FacadeResultState(_currentFacadeId, bmp);
            var iteratedFacade = MyDataContext.AnalyticalSurfaces
                .Where(i => i.FacadeNumber == _currentFacadeId).ToList();

            // NotSpecified and Bright give 0 and Dark gives 100 for every surface of the facade;
            // only Mixed measures each surface separately.
            switch (resultEnum)
            {
                case Utils.Enums.BitmapBrightnessStateEnum.NotSpecified:
                case Utils.Enums.BitmapBrightnessStateEnum.Bright:
                    foreach (var surfaceId in iteratedFacade.Select(i => i.Id.ElementId))
                    {
                        _results.Add(new BitmapCalculatorObject()
                        {
                            Iteration = _sunIterationIndex,
                            SurfaceId = surfaceId,
                            Result = 0
                        });
                    }

                    break;

                case Utils.Enums.BitmapBrightnessStateEnum.Dark:
                    foreach (var surfaceId in iteratedFacade.Select(i => i.Id.ElementId))
                    {
                        _results.Add(new BitmapCalculatorObject()
                        {
                            Iteration = _sunIterationIndex,
                            SurfaceId = surfaceId,
                            Result = 100
                        });
                    }

                    break;

                case Utils.Enums.BitmapBrightnessStateEnum.Mixed:
                    foreach (var surfaceId in iteratedFacade.Select(i => i.Id.ElementId))
                    {
                        _results.Add(new BitmapCalculatorObject()
                        {
                            Iteration = _sunIterationIndex,
                            SurfaceId = surfaceId,
                            Result = _analyzer.ResultsForSurface(bmp,
                                MyDataContext.MappedAnalyticalSurfaces.First(i => i.SurfaceId == surfaceId))
                        });
                    }

                    break;
            }
        }
    }
}
