/*
 * Lets the user switch shading fins over glazed wall surfaces on or off, resize them by depth and
 * percentage height, rerun the building calculation with step-by-step progress, and save. A
 * ShadingCreator is built for each glazed wall surface. Each new fin is added both to the
 * surface's SurfaceElements and to the host wall element's Children, and later edits or removals
 * find fins again by ShadingFinsCategoryId. Setting CreateShading, ShadingDepth or
 * PercentageHeight edits the shared Building model and then regenerates the viewer model.
 * Recalculate binds the progress properties to a new BuildingCalculator's events, and Save writes
 * depth and height into EnergyModelInfo before exporting.
 */
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using ValviTro.Utils;
using ValviTro.Utils.BuildingAnalyze;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Media3DExtension = HelixToolkit.Wpf.SharpDX.Media3DExtension;
using BuildingCalculator = ValviTro.Utils.BuildingAnalyze.BuildingCalculator;

namespace ValviTro.ViewModel
{
    public class AddShadingVM : ActivatorBaseVM
    {
        /// <summary>
        /// Category id that marks shading-fin elements; the constructor detects existing fins by
        /// it, and modification and removal find fins by it in both surface and wall lists.
        /// </summary>
        private const int ShadingFinsCategoryId = -2003418;

        /// <summary>
        /// Stays false through the constructor, so the property setters called there only store
        /// values and build, move or remove no fins.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// One creator per glazed wall surface, keyed by the surface's ElementId; null until
        /// CreateShading is switched on after construction, so depth and height edits before that
        /// change no geometry.
        /// </summary>
        private Dictionary<int, ShadingCreator> _shadingCreators;
        private GetVirtualElement _virtualElement;
        private bool _createShading;
        private int _shadingDepth;
        /// <summary>
        /// Percentage of the vertical gap between the glazing top and the wall top that sets each
        /// fin's height; see CalculateShadingHeight.
        /// </summary>
        private int _percentageHeight;
        /// <summary>
        /// Two or three, depending on whether the shading calculation is on when Recalculate
        /// starts.
        /// </summary>
        private int _totalCalculationSteps;
        private int _currentCalculationStep;
        private bool _calculationInProgress;
        private string? _calculationStatus;

        /// <summary>
        /// Each calculation phase has a busy flag and a progress value, set by the matching
        /// BuildingCalculator events in Recalculate.
        /// </summary>
        private bool _surfaceMapping;
        private double _mappingProgress;

        private bool _vsaCalculating;
        private double _vsaProgress;

        private bool _shadingCalculating;
        private double _shadingProgress;

        public bool CreateShading
        {
            get => _createShading;
            set
            {
                _createShading = value;
                OnPropertyChanged(() => CreateShading);

                // During construction only the value is stored; the model already holds whatever
                // fins exist.
                if (!_isInitialized)
                    return;

                if (value)
                {
                    // Creators are rebuilt from the current glazing each time shading is switched
                    // on, then one fin is added per creator.
                    InitShadingDevices();
                    if (_isInitialized)
                        AddNewShadingDevices();
                }
                else
                {
                    // Switching off strips every fin from all wall surfaces and wall elements, not
                    // only those that have creators.
                    if (_isInitialized)
                        RemoveShadingDevices();
                }
                // Regenerates the 3D model so the viewer shows the changed fins.
                BuildingViewer.GenerateModel();
            }
        }

        public int ShadingDepth
        {
            get => _shadingDepth;
            set
            {
                _shadingDepth = value;
                OnPropertyChanged(() => ShadingDepth);
                // Reshapes the existing fins in place rather than adding new ones; nothing changes
                // while shading is off.
                if (CreateShading && _isInitialized)
                {
                    ModifyExistingShadingDevices();
                    BuildingViewer.GenerateModel();
                }
            }
        }

        public int PercentageHeight
        {
            get => _percentageHeight;
            set
            {
                _percentageHeight = value;
                OnPropertyChanged(() => PercentageHeight);
                // A new percentage changes each fin's height through CalculateShadingHeight, with
                // the depth kept.
                if (CreateShading && _isInitialized)
                {
                    ModifyExistingShadingDevices();
                    BuildingViewer.GenerateModel();
                }
            }
        }

        public int TotalCalculationSteps
        {
            get => _totalCalculationSteps;
            set
            {
                _totalCalculationSteps = value;
                OnPropertyChanged(() => TotalCalculationSteps);
            }
        }

        public int CurrentCalculationStep
        {
            get => _currentCalculationStep;
            set
            {
                _currentCalculationStep = value;
                OnPropertyChanged(() => CurrentCalculationStep);
            }
        }

        public bool CalculationInProgress
        {
            get => _calculationInProgress;
            set
            {
                _calculationInProgress = value;
                OnPropertyChanged(() => CalculationInProgress);
            }
        }

        public string? CalculationStatus
        {
            get => _calculationStatus;
            set
            {
                _calculationStatus = value;
                OnPropertyChanged(() => CalculationStatus);
            }
        }

        public bool SurfaceMapping
        {
            get => _surfaceMapping;
            set
            {
                _surfaceMapping = value;
                OnPropertyChanged(() => SurfaceMapping);
            }
        }
        public double MappingProgress
        {
            get => _mappingProgress;
            set
            {
                _mappingProgress = value;
                OnPropertyChanged(() => MappingProgress);
            }
        }

        public bool VsaCalculating
        {
            get => _vsaCalculating;
            set
            {
                _vsaCalculating = value;
                OnPropertyChanged(() => VsaCalculating);
            }
        }
        public double VsaProgress
        {
            get => _vsaProgress;
            set
            {
                _vsaProgress = value;
                OnPropertyChanged(() => VsaProgress);
            }
        }

        public bool ShadingCalculating
        {
            get => _shadingCalculating;
            set
            {
                _shadingCalculating = value;
                OnPropertyChanged(() => ShadingCalculating);
            }
        }
        public double ShadingProgress
        {
            get => _shadingProgress;
            set
            {
                _shadingProgress = value;
                OnPropertyChanged(() => ShadingProgress);
            }
        }

        public ICommand RecalculateCommand => new DelegateCommand(Recalculate);
        public ICommand SaveCommand => new DelegateCommand(Save);

        public AddShadingVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
            : base(buildingElements, navigatorEvents)
        {
            _virtualElement = new GetVirtualElement();
            buildingElements.Reset = false;
            // Shading counts as on if any wall surface already holds a fin element; because
            // _isInitialized is still false, no fins are generated here.
            CreateShading = Building.AnalyticalSurfaces
                .OfType<FPWallSurfaceModel>()
                .Any(i => i.SurfaceElements != null && i.SurfaceElements.Any(s => s.CategoryId == ShadingFinsCategoryId));

            // Restores the values written by Save; when EnergyModelInfo is null, Convert.ToInt32
            // receives null and gives 0.
            ShadingDepth = Convert.ToInt32(Building.EnergyModelInfo?.ShadingDepth);
            PercentageHeight = Convert.ToInt32(Building.EnergyModelInfo?.ShadingHeight);

            // Fins that already exist get their creators, so a later depth or height change
            // reshapes them.
            if (CreateShading)
                InitShadingDevices();

            // Set last so that later property changes act on the model.
            _isInitialized = true;
        }

        /// <summary>
        /// Builds a ShadingCreator for every wall surface that hosts glazing, from the first
        /// glazing element's mesh oriented by the wall normal. With no glazing anywhere it shows a
        /// warning and returns, leaving _shadingCreators as it was.
        /// </summary>
        private void InitShadingDevices()
        {
            var glassElements = Building.BuildingElements.GetAllElements().OfType<FPGlazingElementModel>();

            if (!glassElements.Any())
            {
                MessageBox.Show(
                    messageBoxText: "No glass items in the mass building. Please create some glazing before you generate the shading devices",
                    caption: "Warning",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Warning);
                return;
            }

            // Replaced rather than cleared, so creators from an earlier toggle are dropped.
            _shadingCreators = new Dictionary<int, ShadingCreator>();
            var wallsSurfaces = Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>();

            foreach (var wallsSurface in wallsSurfaces)
            {
                var glassElement = wallsSurface.SurfaceElements?.OfType<FPGlazingElementModel>().FirstOrDefault();
                // Walls without glazing get no creator and so no fin.
                if (glassElement == null) continue;
                _shadingCreators.Add(
                   wallsSurface.Id.ElementId,
                   new ShadingCreator(glassElement.ToMeshGeometry(wallsSurface.Normal.ToVector3())));
            }

        }
        /// <summary>
        /// For each creator, builds a fin at the current depth and height. The same virtual element
        /// goes into the wall surface's SurfaceElements and into the host wall's Children, and
        /// either list is created when null.
        /// </summary>
        private void AddNewShadingDevices()
        {
            if (_shadingCreators == null) return;
            foreach (var (key, value) in _shadingCreators)
            {
                var shadingHeight = CalculateShadingHeight(key);
                var faces = value.GenerateShadingDeviceGeometry(ShadingDepth, shadingHeight, 0);
                var shadingDevice = _virtualElement.VirtualShadingDevice(faces);
                var analyticalWall = Building
                    .AnalyticalSurfaces
                    .OfType<FPWallSurfaceModel>()
                    .FirstOrDefault(i => i.Id.ElementId == key);
                // Skips creators whose surface is no longer in the building.
                if (analyticalWall == null) continue;
                if (analyticalWall.SurfaceElements == null) { analyticalWall.SurfaceElements = []; }
                analyticalWall.SurfaceElements.Add(shadingDevice);

                // The host wall comes from the surface's first wall reference.
                var hostWall = analyticalWall.Walls.FirstOrDefault()?.Element as FPWallElementModel;
                var wallElement = hostWall ?? Building.BuildingElements
                    .OfType<FPWallElementModel>()
                    .FirstOrDefault(i => i.Id.ElementId == hostWall?.Id.ElementId);
                if (wallElement == null) continue;
                if (wallElement.Children == null) { wallElement.Children = []; }
                wallElement.Children.Add(shadingDevice);

            }
        }

        /// <summary>
        /// Returns PercentageHeight percent of the vertical gap between the top of the wall surface
        /// and the top of its first glazing, or 0 when the surface or glazing is missing. Example:
        /// wall top Y 300, glazing top Y 250 and PercentageHeight 40 give (300 - 250) / 100 * 40 =
        /// 20.
        /// </summary>
        private double CalculateShadingHeight(int surfaceId)
        {
            var shadingWall =
                Building
                    .AnalyticalSurfaces
                    .OfType<FPWallSurfaceModel>()
                    .FirstOrDefault(i => i.Id.ElementId == surfaceId);

            if (shadingWall == null) return 0;

            var glassModel =
                shadingWall?.SurfaceElements.OfType<FPGlazingElementModel>().FirstOrDefault();

            if (glassModel == null) return 0;

            var sWallBounds = shadingWall!.GetBounds();
            var gWallBounds = glassModel!.GetBounds();

            return ((sWallBounds.Maximum.Y - gWallBounds.Maximum.Y) / 100f) * PercentageHeight;
        }

        /// <summary>
        /// Regenerates every creator's fin geometry from the current depth and height. The new
        /// faces are written into the first fin on the wall surface and the first fin among the
        /// host wall's Children; surfaces without a fin are skipped.
        /// </summary>
        public void ModifyExistingShadingDevices()
        {
            if (_shadingCreators == null) return;
            foreach (var (key, value) in _shadingCreators)
            {
                var shadingHeight = CalculateShadingHeight(key);
                var faces = value.GenerateShadingDeviceGeometry(ShadingDepth, shadingHeight, 0);

                var analyticalWall = Building
                    .AnalyticalSurfaces
                    .OfType<FPWallSurfaceModel>()
                    .FirstOrDefault(i => i.Id.ElementId == key);
                if (analyticalWall == null) continue;
                var shadingElement = analyticalWall!
                    .SurfaceElements?
                    .FirstOrDefault(i => i.CategoryId == ShadingFinsCategoryId);
                if (shadingElement != null)
                {
                    shadingElement.Faces = faces;
                    var hostWall = analyticalWall.Walls.FirstOrDefault()?.Element as FPWallElementModel;

                    var wallElement =
                        hostWall ?? Building.BuildingElements.OfType<FPWallElementModel>()
                            .FirstOrDefault(i => i.Id.ElementId == hostWall?.Id.ElementId);

                    if (wallElement == null) continue;
                    if (wallElement.Children == null) continue;
                    wallElement.Children.FirstOrDefault(i => i.CategoryId == ShadingFinsCategoryId).Faces = faces;
                }
            }
        }


        /// <summary>
        /// Removes fins by category from every wall surface and every wall element; null lists are
        /// left as they are.
        /// </summary>
        public void RemoveShadingDevices()
        {
            foreach (var analyticalWall in Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>())
            {
                analyticalWall.SurfaceElements?.RemoveAll(i => i.CategoryId == ShadingFinsCategoryId);
            }

            foreach (var model in Building.BuildingElements.OfType<FPWallElementModel>())
            {
                 model.Children?.RemoveAll(i => i.CategoryId == ShadingFinsCategoryId);
            }

        }
        /// <summary>
        /// Runs a full building calculation on a new BuildingCalculator, mapping its phase events
        /// onto the step counter, the status text and the per-phase progress.
        /// </summary>
        private void Recalculate()
        {
            // When the shading calculation is off, Yes turns it on, No runs without it and Cancel
            // stops.
            if (!Building.BuildingManager.CalculateShading)
            {
                var result =
                    MessageBox.Show(
                        messageBoxText: "Shading is not included in your current calculations. Do you want to switch shading On?",
                        caption: "Question",
                        button: MessageBoxButton.YesNoCancel,
                        icon: MessageBoxImage.Question);

                if (result == MessageBoxResult.Cancel) return;
                if (result == MessageBoxResult.Yes) Building.BuildingManager.CalculateShading = true;

            }

            // A fresh calculator per run means the handlers below are attached once and never pile
            // up across runs.
            var calculator = new BuildingCalculator(Logger);
            CalculationInProgress = true;
            CurrentCalculationStep = 0;
            // Three steps with shading (surface mapping, VSA, shading), otherwise two.
            TotalCalculationSteps = Building.BuildingManager.CalculateShading ? 3 : 2;

            calculator.MapSurfacesStarted += (_ =>
            {
                CurrentCalculationStep = 1;
                SurfaceMapping = true;
                CalculationStatus = "Surfaces Mapping";
            });
            calculator.MapSurfacesProgressChanged += (progress =>
            {
                MappingProgress = progress;
            });
            calculator.MapSurfacesDone += (_ =>
            {
                SurfaceMapping = false;
            });

            calculator.VsaCalculationStarted += (_ =>
            {
                CurrentCalculationStep = 2;
                VsaCalculating = true;
                CalculationStatus = "Calculating VSA";
            });
            calculator.VsaCalculationProgressChanged += (progress =>
            {
                VsaProgress = progress;
            });
            calculator.VsaCalculationDone += (_ =>
            {
                VsaCalculating = false;
                if (TotalCalculationSteps == 2) CalculationInProgress = false;
            });

            calculator.ShadingCalculationStarted += (_ =>
            {
                CurrentCalculationStep = 3;
                ShadingCalculating = true;
                CalculationStatus = "Calculating Shading";
            });
            calculator.ShadingCalculationProgressChanged += (progress =>
            {
                ShadingProgress = progress;
            });
            calculator.ShadingCalculationDone += (_ =>
            {
                ShadingCalculating = false;
                CalculationInProgress = false;
            });
            calculator.CalculateBuilding();

        }

        /// <summary>
        /// Stores depth and height in EnergyModelInfo before exporting so the saved data carries
        /// them; the constructor reads them back. Exported receives the export status.
        /// </summary>
        private void Save()
        {
            Building.EnergyModelInfo.ShadingDepth = ShadingDepth;
            Building.EnergyModelInfo.ShadingHeight = PercentageHeight;
            var writer = new BuildingWriter<FenestraExporter>(Logger);
            writer.ExportToFile(null, Exported);
        }

        /// <summary>
        /// Reports the export result from ExportToFile to the user.
        /// </summary>
        private void Exported(bool status)
        {
            if (status)
            {
                MessageBox.Show(
                    messageBoxText: "Data Saved Succesfully",
                    caption: "info",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(
                    messageBoxText: "Ups, something went wrong.",
                    caption: "warning",
                    button: MessageBoxButton.OK,
                    icon: MessageBoxImage.Warning);
            }
        }
    }
}
