/*
 * Mirrors a BuildingCalculator's staged run into bindable flags, progress values and a status text
 * for a progress view. Load stores the calculator, clears the mapping, VSA and shading state, and
 * subscribes a handler to each stage's started, progress and done events. Each started handler
 * raises its stage flag, sets the status text from resources and advances CurrentCalculationStep
 * by one. Progress handlers copy the value through, and done handlers lower the flag. When
 * OnBuildingCalculated fires, Unload detaches every handler, so Load must run before the
 * calculation starts.
 */
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;

namespace ElroRia.ViewModel
{
    public class CalculationProgressVM : FPViewModelBase
    {
        /// <summary>
        /// Set by Load and read by Unload to detach the same handlers, so Unload must only run
        /// after Load has stored a calculator.
        /// </summary>
        protected BuildingCalculator _buildingCalculator;

        private bool _creatingEnergyModel;
        /// <summary>
        /// Like every property here, the setter stores the value and raises OnPropertyChanged
        /// without comparing it to the old value, so assigning an equal value still notifies
        /// bindings.
        /// </summary>
        public bool CreatingEnergyModel
        {
            get { return _creatingEnergyModel; }
            set
            {
                _creatingEnergyModel = value;
                OnPropertyChanged(() => CreatingEnergyModel);
            }
        }

        private bool _exportingBuilding;
        public bool ExportingBuilding
        {
            get { return _exportingBuilding; }
            set
            {
                _exportingBuilding = value;
                OnPropertyChanged(() => ExportingBuilding);
            }
        }

        private double _exportingBuildingProgress;
        public double ExportingBuildingProgress
        {
            get { return _exportingBuildingProgress; }
            set
            {
                _exportingBuildingProgress = value;
                OnPropertyChanged(() => ExportingBuildingProgress);
            }
        }

        private bool _calculatingSolarLoads;
        public bool CalculatingSolarLoads
        {
            get { return _calculatingSolarLoads; }
            set
            {
                _calculatingSolarLoads = value;
                OnPropertyChanged(() => CalculatingSolarLoads);
            }
        }

        private double _calculatingSolarLoadsProgress;
        public double CalculatingSolarLoadsProgress
        {
            get { return _calculatingSolarLoadsProgress; }
            set
            {
                _calculatingSolarLoadsProgress = value;
                OnPropertyChanged(() => CalculatingSolarLoadsProgress);
            }
        }

        private bool _surfaceMapping;
        public bool SurfaceMapping
        {
            get { return _surfaceMapping; }
            set
            {
                _surfaceMapping = value;
                OnPropertyChanged(() => SurfaceMapping);
            }
        }

        private double _surfaceMappingProgress;
        /// <summary>
        /// Holds the value passed to MapSurfaceProgressChanged as received, with no scaling or
        /// clamping, so its range is whatever the calculator reports.
        /// </summary>
        public double SurfaceMappingProgress
        {
            get { return _surfaceMappingProgress; }
            set
            {
                _surfaceMappingProgress = value;
                OnPropertyChanged(() => SurfaceMappingProgress);
            }
        }

        private bool _calculatingVsa;
        public bool CalculatingVsa
        {
            get { return _calculatingVsa; }
            set
            {
                _calculatingVsa = value;
                OnPropertyChanged(() => CalculatingVsa);
            }
        }

        private double _calculatingVsaProgress;
        public double CalculatingVsaProgress
        {
            get { return _calculatingVsaProgress; }
            set
            {
                _calculatingVsaProgress = value;
                OnPropertyChanged(() => CalculatingVsaProgress);
            }
        }

        private bool _calculatingShading;
        public bool CalculatingShading
        {
            get { return _calculatingShading; }
            set
            {
                _calculatingShading = value;
                OnPropertyChanged(() => CalculatingShading);
            }
        }

        private double _calculatingShadingProgress;
        public double CalculatingShadingProgress
        {
            get { return _calculatingShadingProgress; }
            set
            {
                _calculatingShadingProgress = value;
                OnPropertyChanged(() => CalculatingShadingProgress);
            }
        }

        private int _currentCalculationStep;
        /// <summary>
        /// Only the started handlers change this, each adding one. A run with mapping, VSA and
        /// shading goes 1, 2, 3, and this is read alongside NumberOfCalculationSteps.
        /// </summary>
        public int CurrentCalculationStep
        {
            get { return _currentCalculationStep; }
            set
            {
                _currentCalculationStep = value;
                OnPropertyChanged(() => CurrentCalculationStep);
            }
        }

        /// <summary>
        /// The null check comes first, so a missing BuildingManager counts as no shading and gives
        /// 2. A manager with CalculateShading set gives 3. The property is virtual, so derived view
        /// models can count other stages.
        /// </summary>
        public virtual int NumberOfCalculationSteps => Building.BuildingManager == null || !Building.BuildingManager.CalculateShading ? 2 : 3; 

        private string _calculationStatus;
        /// <summary>
        /// Only the started handlers write this. It shows the most recently begun stage and keeps
        /// that text after the stage is done.
        /// </summary>
        public string CalculationStatus
        {
            get { return _calculationStatus; }
            set
            {
                _calculationStatus = value;
                OnPropertyChanged(() => CalculationStatus);
            }
        }

        public Action Loaded { get; set; }

        /// <summary>
        /// The flags and progress are reset before subscribing, so a reused instance starts from
        /// zero. Calling this twice without Unload adds each handler twice, and each started event
        /// would then advance the step by two.
        /// </summary>
        public virtual void Load(BuildingCalculator calculator)
        {
            _buildingCalculator = calculator;

            SurfaceMapping = false;
            SurfaceMappingProgress = 0;

            CalculatingVsa = false;
            CalculatingVsaProgress = 0;

            CalculatingShading = false;
            CalculatingShadingProgress = 0;

            CurrentCalculationStep = 0;

            _buildingCalculator.MapSurfacesStarted += MapSurfacesStarted;
            _buildingCalculator.MapSurfacesProgressChanged += MapSurfaceProgressChanged;
            _buildingCalculator.MapSurfacesDone += MapSurfacesDone;

            _buildingCalculator.VsaCalculationStarted += VsaCalculationStarted;
            _buildingCalculator.VsaCalculationProgressChanged += VsaCalculationProgressChanged;
            _buildingCalculator.VsaCalculationDone += VsaCalculationDone;

            _buildingCalculator.ShadingCalculationStarted += ShadingCalculationStarted;
            _buildingCalculator.ShadingCalculationProgressChanged += ShadingCalculationProgressChanged;
            _buildingCalculator.ShadingCalculationDone += ShadingCalculationDone;

            // Completion is the signal to detach. DataCalculated calls Unload when
            // OnBuildingCalculated fires.
            OnBuildingCalculated += DataCalculated;
        }

        /// <summary>
        /// Mapping is the first stage, so after a fresh count this takes CurrentCalculationStep
        /// from 0 to 1.
        /// </summary>
        protected void MapSurfacesStarted(int mapSurfacesCount)
        {
            SurfaceMapping = true;
            CalculationStatus = Properties.Resources.CalcProgress_MappingSurfaces;
            CurrentCalculationStep += 1;
        }

        protected void MapSurfaceProgressChanged(double progress)
        {
            SurfaceMappingProgress = progress;
        }

        /// <summary>
        /// Lowers only the flag. SurfaceMappingProgress keeps its last value until the next Load
        /// resets it.
        /// </summary>
        protected void MapSurfacesDone(List<BitmapSurfaceMapObject> results)
        {
            SurfaceMapping = false;
        }

        /// <summary>
        /// When this follows mapping, the step goes from 1 to 2.
        /// </summary>
        protected void VsaCalculationStarted(int vsaItemsCount)
        {
            CalculatingVsa = true;
            CalculationStatus = Properties.Resources.CalcProgress_CalcVsa;
            CurrentCalculationStep += 1;
        }

        protected void VsaCalculationProgressChanged(double progress)
        {
            CalculatingVsaProgress = progress;
        }

        protected void VsaCalculationDone(List<BitmapCalculatorObject> results)
        {
            CalculatingVsa = false;
        }

        /// <summary>
        /// When this stage runs after mapping and VSA, it takes the step from 2 to 3, matching a
        /// NumberOfCalculationSteps of 3.
        /// </summary>
        protected void ShadingCalculationStarted(int shadingItemsCount)
        {
            CalculatingShading = true;
            CalculationStatus = Properties.Resources.CalcProgress_CalcShading;
            CurrentCalculationStep += 1;
        }

        protected void ShadingCalculationProgressChanged(double progress)
        {
            CalculatingShadingProgress = progress;
        }

        protected void ShadingCalculationDone(List<ShadingSurfaceItemObject> results)
        {
            CalculatingShading = false;
        }

        /// <summary>
        /// Every completion, whatever the flag, detaches the handlers through Unload.
        /// </summary>
        protected void DataCalculated(bool model)
        {
            Unload();
        }

        /// <summary>
        /// Removes exactly the handlers Load added, including the one on OnBuildingCalculated, so
        /// later calculator events no longer change this view model. It is virtual, so derived
        /// classes can detach their own subscriptions as well.
        /// </summary>
        protected virtual void Unload()
        {
            _buildingCalculator.MapSurfacesStarted -= MapSurfacesStarted;
            _buildingCalculator.MapSurfacesProgressChanged -= MapSurfaceProgressChanged;
            _buildingCalculator.MapSurfacesDone -= MapSurfacesDone;

            _buildingCalculator.VsaCalculationStarted -= VsaCalculationStarted;
            _buildingCalculator.VsaCalculationProgressChanged -= VsaCalculationProgressChanged;
            _buildingCalculator.VsaCalculationDone -= VsaCalculationDone;

            _buildingCalculator.ShadingCalculationStarted -= ShadingCalculationStarted;
            _buildingCalculator.ShadingCalculationProgressChanged -= ShadingCalculationProgressChanged;
            _buildingCalculator.ShadingCalculationDone -= ShadingCalculationDone;

            OnBuildingCalculated -= DataCalculated;
        }
    }
}
