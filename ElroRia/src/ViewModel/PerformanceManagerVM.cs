/*
 * Reports area-weighted U-values for four envelope groups and lets the user override them: roofs,
 * floors on the ground-floor level, exterior non-curtain walls, and glazing. GetData rebuilds the
 * four element lists, averages U-values by area into a FPPerformanceManagerModel, and derives the
 * per-group flags the view binds to. The apply commands write a chosen U-value onto every element
 * of a group and request a soft recalculation; while the panel is active, a successful
 * recalculation reruns GetData. Reset restores the building's stored model and the per-element
 * U-values backed up on the first non-onboarding load, and ContinueSetup commits the model to the
 * building and the permanent cache.
 */
using DorneVex;
using DorneVex.Base;
using DorneVex.Enums;
using DorneVex.Extensions;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.BuildingTests;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    /// <summary>
    /// Each group has the same set of flags: simulation mode, cache mode, no elements, no value,
    /// too high and selected. They are recomputed by GetData and the preview methods, and consumed
    /// by Reset and ContinueSetup.
    /// </summary>
    public class PerformanceManagerVM : ActivatorBaseVM
    {
        #region ctor

        /// <summary>
        /// Loads nothing here; the element lists and model are first built when the base class
        /// raises activation and OnActivated calls GetData.
        /// </summary>
        public PerformanceManagerVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
        {

            // Keeps the first GetData after construction eligible to take the per-element U-value
            // backups that Reset restores from.
            _fistActivation = true;
        }

        public PerformanceManagerVM()
        {
            // Same first-load marker as the other constructor; here GetData runs at once, so
            // Building must already be usable during construction.
            _fistActivation = true;

            GetData();
        }

        #endregion

        #region props

        /// <summary>
        /// False from the start of GetData until the rebuilt model is assigned, so it marks the
        /// window in which values are being replaced.
        /// </summary>
        public bool ItemsInitialized { get; set; }

        /// <summary>
        /// GetData and Reset always assign a fresh instance, while the Fix commands and ApplyCode
        /// change the selected values on the current instance in place.
        /// </summary>
        public FPPerformanceManagerModel PerformanceManager
        {
            get { return _performanceManager; }
            set
            {
                _performanceManager = value;
                OnPropertyChanged(() => PerformanceManager);
            }
        }

        /// <summary>
        /// Only ever set to true in this class, by ApplyCode and the four Fix commands.
        /// </summary>
        public bool SelectedCodeApplied
        {
            get { return _selectedCodeApplied; }
            set
            {
                _selectedCodeApplied = value;
                OnPropertyChanged(() => SelectedCodeApplied);
            }
        }


        #region roofs

        /// <summary>
        /// Set by ApplyRoofsProperties once roof U-values have been overwritten; Reset restores the
        /// roof backups only while this is true, then clears it.
        /// </summary>
        public bool RoofsSimulationMode
        {
            get { return _roofsSimulationMode; }
            set
            {
                _roofsSimulationMode = value;
                OnPropertyChanged(() => RoofsSimulationMode);
            }
        }

        /// <summary>
        /// When true, ContinueSetup fills the selected roof value into roofs whose U-value is zero
        /// or less; GetData and RoofPerformancePreview recompute it.
        /// </summary>
        public bool RoofsCacheMode
        {
            get { return _roofsCacheMode; }
            set
            {
                _roofsCacheMode = value;
                OnPropertyChanged(() => RoofsCacheMode);
            }
        }

        public bool NoRoofs
        {
            get { return _noRoofs; }
            set
            {
                _noRoofs = value;
                OnPropertyChanged(() => NoRoofs);
            }
        }

        /// <summary>
        /// True when neither the averaged nor the selected roof value is positive, so the panel has
        /// no usable roof U-value.
        /// </summary>
        public bool NoRoofsValue
        {
            get { return _noRoofsValue; }
            set
            {
                _noRoofsValue = value;
                OnPropertyChanged(() => NoRoofsValue);
            }
        }

        /// <summary>
        /// True when the selected roof value, rounded to two decimals, exceeds the code's roof
        /// value.
        /// </summary>
        public bool TooHighRoofPerformance
        {
            get { return _tooHighRoofPerformance; }
            set
            {
                _tooHighRoofPerformance = value;
                OnPropertyChanged(() => TooHighRoofPerformance);
            }
        }

        /// <summary>
        /// Setting any of the four selection flags, even to false, first clears the other three, so
        /// at most one group is marked selected. The nested setters see this flag's old value,
        /// which that rule keeps false whenever another flag is true, so the recursion stops after
        /// one level.
        /// </summary>
        public bool AreRoofsSelected
        {
            get { return _areRoofsSelected; }
            set
            {
                if (AreGroundFloorsSelected)
                {
                    AreGroundFloorsSelected = false;
                }

                if (AreWallsSelected)
                {
                    AreWallsSelected = false;
                }

                if (AreGlassItemsSelected)
                {
                    AreGlassItemsSelected = false;
                }

                _areRoofsSelected = value;
                OnPropertyChanged(() => AreRoofsSelected);
            }
        }

        /// <summary>
        /// Roof U-values keyed by element UniqueId, taken once by SetSelectedPerformanceBackup (0
        /// where Properties is null); stays null if there were no roofs at that time.
        /// </summary>
        private Dictionary<string, double> RoofsPerformanceBackup { get; set; }

        #endregion


        #region ground floors

        /// <summary>
        /// Same role as RoofsSimulationMode: set by ApplyGroundFloorsProperties and read and
        /// cleared by Reset.
        /// </summary>
        public bool GroundFloorsSimulationMode
        {
            get { return _groundFloorsSimulationMode; }
            set
            {
                _groundFloorsSimulationMode = value;
                OnPropertyChanged(() => GroundFloorsSimulationMode);
            }
        }

        /// <summary>
        /// When true, ContinueSetup writes the selected floor value only into ground floors whose
        /// U-value is zero or less.
        /// </summary>
        public bool GroundFloorsCacheMode
        {
            get { return _groundFloorsCacheMode; }
            set
            {
                _groundFloorsCacheMode = value;
                OnPropertyChanged(() => GroundFloorsCacheMode);
            }
        }

        public bool NoGroundFloors
        {
            get { return _noGroundFloors; }
            set
            {
                _noGroundFloors = value;
                OnPropertyChanged(() => NoGroundFloors);
            }
        }

        /// <summary>
        /// True when both the averaged and the selected ground-floor values are zero or less.
        /// </summary>
        public bool NoGroundFloorsValue
        {
            get { return _noGroundFloorsValue; }
            set
            {
                _noGroundFloorsValue = value;
                OnPropertyChanged(() => NoGroundFloorsValue);
            }
        }

        public bool TooHighGroundFloorPerformance
        {
            get { return _tooHighGroundFloorPerformance; }
            set
            {
                _tooHighGroundFloorPerformance = value;
                OnPropertyChanged(() => TooHighGroundFloorPerformance);
            }
        }

        /// <summary>
        /// Mutually exclusive with the other three selection flags, with the same clearing order as
        /// AreRoofsSelected.
        /// </summary>
        public bool AreGroundFloorsSelected
        {
            get { return _areGroundFloorsSelected; }
            set
            {
                if (AreRoofsSelected)
                {
                    AreRoofsSelected = false;
                }

                if (AreWallsSelected)
                {
                    AreWallsSelected = false;
                }

                if (AreGlassItemsSelected)
                {
                    AreGlassItemsSelected = false;
                }

                _areGroundFloorsSelected = value;
                OnPropertyChanged(() => AreGroundFloorsSelected);
            }
        }

        /// <summary>
        /// Ground-floor U-values by UniqueId from the first non-onboarding load; Reset uses them
        /// only while GroundFloorsSimulationMode is true.
        /// </summary>
        private Dictionary<string, double> FloorsPerformanceBackup { get; set; }

        #endregion


        #region walls

        /// <summary>
        /// Set once ApplyExteriorWallsProperties has overwritten wall U-values; Reset restores the
        /// wall backups only while it is true.
        /// </summary>
        public bool ExteriorWallsSimulationMode
        {
            get { return _exteriorWallsSimulationMode; }
            set
            {
                _exteriorWallsSimulationMode = value;
                OnPropertyChanged(() => ExteriorWallsSimulationMode);
            }
        }

        /// <summary>
        /// When true, ContinueSetup fills the selected wall value into walls whose U-value is zero
        /// or less.
        /// </summary>
        public bool ExteriorWallsCacheMode
        {
            get { return _exteriorWallsCacheMode; }
            set
            {
                _exteriorWallsCacheMode = value;
                OnPropertyChanged(() => ExteriorWallsCacheMode);
            }
        }

        public bool NoExteriorWalls
        {
            get { return _noExteriorWalls; }
            set
            {
                _noExteriorWalls = value;
                OnPropertyChanged(() => NoExteriorWalls);
            }
        }

        public bool NoExteriorWallsValue
        {
            get { return _noExteriorWallsValue; }
            set
            {
                _noExteriorWallsValue = value;
                OnPropertyChanged(() => NoExteriorWallsValue);
            }
        }

        /// <summary>
        /// Compares the selected wall value with the code's wall value, both rounded to two
        /// decimals.
        /// </summary>
        public bool TooHighExteriorWallPerformance
        {
            get { return _tooHighExteriorWallPerformance; }
            set
            {
                _tooHighExteriorWallPerformance = value;
                OnPropertyChanged(() => TooHighExteriorWallPerformance);
            }
        }

        public bool AreWallsSelected
        {
            get { return _areWallsSelected; }
            set
            {
                if (AreRoofsSelected)
                {
                    AreRoofsSelected = false;
                }

                if (AreGroundFloorsSelected)
                {
                    AreGroundFloorsSelected = false;
                }

                if (AreGlassItemsSelected)
                {
                    AreGlassItemsSelected = false;
                }

                _areWallsSelected = value;
                OnPropertyChanged(() => AreWallsSelected);
            }
        }

        /// <summary>
        /// Wall U-values by UniqueId, captured together with the other backups and restored by
        /// Reset.
        /// </summary>
        private Dictionary<string, double> WallsPerformanceBackup { get; set; }

        #endregion

        #region glazing items

        /// <summary>
        /// Set once ApplyGlazingProperties has overwritten glazing U-values; Reset restores the
        /// glazing backups only while it is true.
        /// </summary>
        public bool GlazingSimulationMode
        {
            get { return _glazingSimulationMode; }
            set
            {
                _glazingSimulationMode = value;
                OnPropertyChanged(() => GlazingSimulationMode);
            }
        }

        /// <summary>
        /// When true, ContinueSetup writes SelectedGlazingUvalue only into glazing elements whose
        /// U-value is zero or less.
        /// </summary>
        public bool GlazingCacheMode
        {
            get { return _glazingCacheMode; }
            set
            {
                _glazingCacheMode = value;
                OnPropertyChanged(() => GlazingCacheMode);
            }
        }

        public bool NoGlazing
        {
            get { return _noGlazing; }
            set
            {
                _noGlazing = value;
                OnPropertyChanged(() => NoGlazing);
            }
        }

        public bool NoGlazingValue
        {
            get { return _noGlazingValue; }
            set
            {
                _noGlazingValue = value;
                OnPropertyChanged(() => NoGlazingValue);
            }
        }

        public bool TooHighGlazingPerformance
        {
            get { return _tooHighGlazingPerformance; }
            set
            {
                _tooHighGlazingPerformance = value;
                OnPropertyChanged(() => TooHighGlazingPerformance);
            }
        }

        public bool AreGlassItemsSelected
        {
            get { return _areGlassItemsSelected; }
            set
            {
                if (AreRoofsSelected)
                {
                    AreRoofsSelected = false;
                }

                if (AreGroundFloorsSelected)
                {
                    AreGroundFloorsSelected = false;
                }

                if (AreWallsSelected)
                {
                    AreWallsSelected = false;
                }

                _areGlassItemsSelected = value;
                OnPropertyChanged(() => AreGlassItemsSelected);
            }
        }

        /// <summary>
        /// The bounds are 0.01 and 10 in metric units; otherwise both are converted with CoefLow.
        /// This is message text only, and nothing in this class checks input against it.
        /// </summary>
        public string SolidRangeToolTip
        {
            get
            {
                var minValue = FPConvert.IsMetric ? 0.01 : FPConvert.Convert(FPConvertEnum.CoefLow, 0.01);
                var maxValue = FPConvert.IsMetric ? 10 : FPConvert.Convert(FPConvertEnum.CoefLow, 10);
                return string.Format("The input values have to be between {0} and {1}", minValue, maxValue);
            }
        }

        /// <summary>
        /// The bounds are the same as for opaque elements but are converted with CoefHigh when not
        /// metric, so the two tooltips differ only in imperial units.
        /// </summary>
        public string GlazingRangeToolTip
        {
            get
            {
                var minValue = FPConvert.IsMetric ? 0.01 : FPConvert.Convert(FPConvertEnum.CoefHigh, 0.01);
                var maxValue = FPConvert.IsMetric ? 10 : FPConvert.Convert(FPConvertEnum.CoefHigh, 10);
                return string.Format("The input values have to be between {0} and {1}", minValue, maxValue);
            }
        }


        /// <summary>
        /// Stores only glazing U-values, not SHGC or VLT, keyed by UniqueId.
        /// </summary>
        private Dictionary<string, double> GlazingPropertiesBackup { get; set; }

        #endregion

        /// <summary>
        /// Set by ApplyCode and cleared by ApplyAll and Reset. Outside onboarding, ApplyCode calls
        /// ApplyAll, which clears it again, so it stays true only after ApplyCode during
        /// onboarding. OnActivated then passes it to GetData so the selected values are reseeded
        /// from the code.
        /// </summary>
        public bool CodeApplied { get; private set; }


        #endregion

        #region commands

        /// <summary>
        /// Each getter builds a new DelegateCommand. Highlighting replaces the viewer's highlighted
        /// list with the roofs; OfType drops any roof that is not an FPMeshElementModel.
        /// </summary>
        public ICommand HighlightRoofsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BuildingViewer.HighlightedBuildingMeshElements = _roofs.OfType<FPMeshElementModel>().ToList();
                });
            }
        }

        /// <summary>
        /// Toggles: if the viewer's current selection holds any roof element, wherever it came
        /// from, the selection is cleared; otherwise all roofs are selected.
        /// </summary>
        public ICommand SelectRoofsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (BuildingViewer.SelectedBuildingMeshElements != null && BuildingViewer.SelectedBuildingMeshElements.OfType<FPRoofElementModel>().Any())
                    {
                        BuildingViewer.SelectedBuildingMeshElements = null;
                    }
                    else
                    {
                        BuildingViewer.SelectedBuildingMeshElements = _roofs.OfType<FPMeshElementModel>().ToList();
                    }

                    // Flipped whichever branch ran; the setter also clears the other three groups'
                    // flags.
                    AreRoofsSelected = !AreRoofsSelected;
                });
            }
        }

        public ICommand HighlightGroundFloorsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BuildingViewer.HighlightedBuildingMeshElements = _groundFloors.OfType<FPMeshElementModel>().ToList();
                });
            }
        }

        /// <summary>
        /// Same toggle as roofs, keyed on FPFloorElementModel in the current selection; any floor,
        /// not only a ground-level one, counts.
        /// </summary>
        public ICommand SelectGroundFloorsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (BuildingViewer.SelectedBuildingMeshElements != null && BuildingViewer.SelectedBuildingMeshElements.OfType<FPFloorElementModel>().Any())
                    {
                        BuildingViewer.SelectedBuildingMeshElements = null;
                    }
                    else
                    {
                        BuildingViewer.SelectedBuildingMeshElements = _groundFloors.OfType<FPMeshElementModel>().ToList();
                    }

                    AreGroundFloorsSelected = !AreGroundFloorsSelected;
                });
            }
        }

        public ICommand HighlightExteriorWallsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BuildingViewer.HighlightedBuildingMeshElements = _exteriorWalls.OfType<FPMeshElementModel>().ToList();
                });
            }
        }

        /// <summary>
        /// Same toggle keyed on FPWallElementModel, so a selected curtain or interior wall also
        /// makes this click clear the selection.
        /// </summary>
        public ICommand SelectExteriorWallsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (BuildingViewer.SelectedBuildingMeshElements != null && BuildingViewer.SelectedBuildingMeshElements.OfType<FPWallElementModel>().Any())
                    {
                        BuildingViewer.SelectedBuildingMeshElements = null;
                    }
                    else
                    {
                        BuildingViewer.SelectedBuildingMeshElements = _exteriorWalls.OfType<FPMeshElementModel>().ToList();
                    }

                    AreWallsSelected = !AreWallsSelected;
                });
            }
        }

        public ICommand HighlightGlazingCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BuildingViewer.HighlightedBuildingMeshElements = _glassElements.OfType<FPMeshElementModel>().ToList();
                });
            }
        }

        /// <summary>
        /// Same toggle keyed on FPGlazingElementModel in the current viewer selection.
        /// </summary>
        public ICommand SelectGlazingItemsCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (BuildingViewer.SelectedBuildingMeshElements != null && BuildingViewer.SelectedBuildingMeshElements.OfType<FPGlazingElementModel>().Any())
                    {
                        BuildingViewer.SelectedBuildingMeshElements = null;
                    }
                    else
                    {
                        BuildingViewer.SelectedBuildingMeshElements = _glassElements.OfType<FPMeshElementModel>().ToList();
                    }

                    AreGlassItemsSelected = !AreGlassItemsSelected;
                });
            }
        }



        /// <summary>
        /// Clears only the viewer highlight; the selection and the four selection flags are left
        /// unchanged.
        /// </summary>
        public ICommand ClearHighlightCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BuildingViewer.HighlightedBuildingMeshElements = null;
                });
            }
        }

        /// <summary>
        /// Clears the viewer selection without resetting the Are*Selected flags.
        /// </summary>
        public ICommand ClearSelectionCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BuildingViewer.SelectedBuildingMeshElements = null;
                });
            }
        }

        /// <summary>
        /// ContinueSetup, ApplyAll, ApplyCode and Reset are each wrapped in a fresh DelegateCommand
        /// on every access.
        /// </summary>
        public ICommand ContinueSetupCommand
        {
            get
            {
                return new DelegateCommand(ContinueSetup);
            }
        }

        public ICommand ApplyAllCommand
        {
            get
            {
                return new DelegateCommand(ApplyAll);
            }
        }

        public ICommand ApplyCodeCommand
        {
            get
            {
                return new DelegateCommand(ApplyCode);
            }
        }

        public ICommand ResetCommand
        {
            get
            {
                return new DelegateCommand(Reset);
            }
        }

        /// <summary>
        /// Copies the code's roof value into the selected value. During onboarding it stops there,
        /// so no element is changed; otherwise it overwrites every roof and requests a soft
        /// refresh, whose successful completion reruns GetData while the panel is active.
        /// </summary>
        public ICommand FixRoofAssignedPeformanceCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    PerformanceManager.SelectedRoofsPerformance = Building.Code.RoofPerformance;
                    SelectedCodeApplied = true;

                    if (Onboarding)
                    {
                        return;
                    }

                    ApplyRoofsProperties();
                    _buildingCalculator.RefreshBuilding(RefreshTypeEnum.SoftRefresh);
                });
            }
        }

        /// <summary>
        /// Floor counterpart of the roof Fix command; outside onboarding it writes the code's floor
        /// value onto every ground floor, then refreshes.
        /// </summary>
        public ICommand FixFloorAssignedPeformanceCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    PerformanceManager.SelectedGroundFloorsPerformance = Building.Code.FloorPerformance;
                    SelectedCodeApplied = true;

                    if (Onboarding)
                    {
                        return;
                    }

                    ApplyGroundFloorsProperties();
                    _buildingCalculator.RefreshBuilding(RefreshTypeEnum.SoftRefresh);
                });
            }
        }

        /// <summary>
        /// Wall counterpart; outside onboarding it writes the code's wall value onto every exterior
        /// non-curtain wall, then refreshes.
        /// </summary>
        public ICommand FixWallAssignedPeformanceCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    PerformanceManager.SelectedExteriorWallsPerformance = Building.Code.WallPerformance;
                    SelectedCodeApplied = true;

                    if (Onboarding)
                    {
                        return;
                    }

                    ApplyExteriorWallsProperties();
                    _buildingCalculator.RefreshBuilding(RefreshTypeEnum.SoftRefresh);
                });
            }
        }

        /// <summary>
        /// Glazing counterpart; outside onboarding it writes the code's glass value onto every
        /// glazing element, then refreshes.
        /// </summary>
        public ICommand FixGlazingAssignedPeformanceCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    PerformanceManager.SelectedGlazingUvalue = Building.Code.GlassPerformance;
                    SelectedCodeApplied = true;

                    if (Onboarding)
                    {
                        return;
                    }

                    ApplyGlazingProperties();
                    _buildingCalculator.RefreshBuilding(RefreshTypeEnum.SoftRefresh);
                });
            }
        }

        #endregion

        #region methods

        protected override void OnActivated()
        {
            base.OnActivated();
            // The model is reseeded from the code only after ApplyCode ran during onboarding and
            // the panel is now reopened outside onboarding; otherwise the selected values start at
            // the current averages.
            GetData(!Onboarding && CodeApplied);
            // Subscribed after the initial load, and removed again in OnDeactivated, so handlers
            // do not pile up across activations that alternate with deactivations.
            OnBuildingCalculated += RefreshData;
        }

        /// <summary>
        /// After a successful recalculation the model is rebuilt from the elements. After an apply,
        /// every element in the group holds the applied value, so the new average equals it. For
        /// example, 0.25 on all walls averages back to 0.25.
        /// </summary>
        private void RefreshData(bool success)
        {
            // A failed recalculation leaves the panel's model and flags as they were.
            if(!success)
            { return; }

            GetData();
        }

        /// <summary>
        /// Removes this panel's highlight and selection from the 3D viewer and stops listening for
        /// recalculations while it is inactive.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            if (BuildingViewer.SelectedBuildingMeshElements != null)
            {
                BuildingViewer.SelectedBuildingMeshElements = null;
            }

            if (BuildingViewer.HighlightedBuildingMeshElements != null)
            {
                BuildingViewer.HighlightedBuildingMeshElements = null;
            }

            OnBuildingCalculated -= RefreshData;
        }

        public override void OnDisposed()
        {
            base.OnDisposed();

            OnBuildingCalculated -= RefreshData;

        }

        /// <summary>
        /// Rebuilds everything the panel shows. It reselects the four element groups, takes backups
        /// once, computes area-weighted values, builds or restores the model, then derives the
        /// per-group flags. Callers are OnActivated, RefreshData and the parameterless constructor.
        /// </summary>
        public void GetData(bool useCodeData=false)
        {
            ItemsInitialized = false;
            // Chained assignment runs right to left, so glazing is cleared first; each setter also
            // clears the other three flags.
            AreGroundFloorsSelected = AreWallsSelected = AreRoofsSelected = AreGlassItemsSelected = false;

            _roofs = Building.BuildingElements.OfType<FPRoofElementModel>().ToList();
            // Only floors on the ground-floor level count. Floors on other levels never appear in
            // the averages and are never overwritten.
            _groundFloors = Building.BuildingElements.OfType<FPFloorElementModel>().Where(i => i.Level.IsGroundFloorLevel).ToList();
            // Keeps walls whose function is Exterior, excluding curtain walls.
            _exteriorWalls = Building.BuildingElements.OfType<FPWallElementModel>().ToList().Where(i => i.Function == DXElementFunctionEnum.Exterior && i.Kind != WallKindEnum.Curtain).ToList();
            // Glazing is gathered through GetAllElements rather than the plain OfType filter used
            // for the other groups.
            _glassElements = Building.BuildingElements.GetAllElements().OfType<FPGlazingElementModel>().ToList();


            // Backups are taken on the first load outside onboarding only, so values written later
            // by the apply methods never replace the originals that Reset restores.
            if (_fistActivation && !Onboarding)
            {
                _fistActivation = false;
                SetSelectedPerformanceBackup();
            }

            // Ensures Reset always has a model to copy from, even before ContinueSetup has
            // committed one.
            if (Building.PerformanceManager == null)
            {
                Building.PerformanceManager = new FPPerformanceManagerModel();
            }

            var cacheModel = PermamentCacheManager.Instance.GetCachedModel<FPPerformanceManagerModel>();

            // Area-weighted mean of the element U-values. For example, roofs of 100 at 0.2 and 50
            // at 0.5 give (20 + 25) / 150 = 0.3.
            var roofsPerformance = _roofs.WeightedAverage(i => i.Properties.UValue, j => j.Area);
            var groundFloorsPerformance = _groundFloors.WeightedAverage(i => i.Properties.UValue, j => j.Area);
            var wallsPerformance = _exteriorWalls.WeightedAverage(i => i.Properties.UValue, j => j.Area);
            var glazingPerformance = _glassElements.WeightedAverage(i => i.Properties.UValue, j => j.Area);

            // SHGC and VLT are only averaged for display; no method here writes them back to
            // elements.
            var glazingShgc = _glassElements.WeightedAverage(i => i.Properties.SolarHeatGainCoeff, j => j.Area);
            var glazingVlt = _glassElements.WeightedAverage(i => i.Properties.VisualLightTransmittance, j => j.Area);

            // Code values replace the averages as the selected values only when a code exists and
            // useCodeData is true; the overall values always stay the averages.
            var selectedRoof = Building.Code != null && useCodeData ? Building.Code.RoofPerformance : roofsPerformance;
            var selectedFloor = Building.Code != null && useCodeData ? Building.Code.FloorPerformance : groundFloorsPerformance;
            var selectedWall = Building.Code != null && useCodeData ? Building.Code.WallPerformance : wallsPerformance;
            var selectedGlazing = Building.Code != null && useCodeData ? Building.Code.GlassPerformance : glazingPerformance;

            // The cached model is used only while this panel holds no model yet, and then every
            // value, including overall averages and areas, comes from the cached copy rather than
            // from the averages just computed.
            if (PerformanceManager == null && cacheModel != null)
            {
                PerformanceManager = CopyModel(cacheModel);
            }
            else
            {
                // Every later call builds a fresh model, discarding edits to the selected values
                // that were not applied or committed.
                PerformanceManager = new FPPerformanceManagerModel()
                {
                    OverallRoofsPerformance = roofsPerformance,
                    SelectedRoofsPerformance = selectedRoof,
                    RoofsArea = _roofs.Sum(i => i.Area),

                    OverallGroundFloorsPerformance = groundFloorsPerformance,
                    SelectedGroundFloorsPerformance = selectedFloor,
                    GroundFloorsArea = _groundFloors.Sum(i => i.Area),

                    OverallExteriorWallsPerformance = wallsPerformance,
                    SelectedExteriorWallsPerformance = selectedWall,
                    ExteriorWallsArea = _exteriorWalls.Sum(i => i.Area),

                    OverallGlazingUvalue = glazingPerformance,
                    SelectedGlazingUvalue = selectedGlazing,
                    OverallGlazingShgc = glazingShgc,
                    OverallGlazingVlt = glazingVlt,
                    GlazingArea = _glassElements.Sum(i => i.Area),
                };
            }

            // Marks the model rebuild finished; the flag updates below still follow.
            ItemsInitialized = true;

            // Roof cache mode needs a positive selected value plus either a roof without
            // analytical properties or one already marked UseSelectedPerformance.
            RoofsCacheMode = _roofs.Any(i => !i.Properties.HasAnalyticalProperties() && PerformanceManager.SelectedRoofsPerformance > 0)
                                || (PerformanceManager.SelectedRoofsPerformance > 0 && _roofs.Any(i => i.Properties.UseSelectedPerformance));
            NoRoofs = !_roofs.Any();
            NoRoofsValue = PerformanceManager.OverallRoofsPerformance <= 0 && PerformanceManager.SelectedRoofsPerformance <= 0;

            // For floors, one flagged UseSelectedPerformance element alone is enough, whatever the
            // selected value; otherwise an element without analytical properties and a positive
            // selected value are needed.
            GroundFloorsCacheMode = _groundFloors.Any(i => !i.Properties.HasAnalyticalProperties() && PerformanceManager.SelectedGroundFloorsPerformance > 0) || _groundFloors.Any(i => i.Properties.UseSelectedPerformance);
            NoGroundFloors = !_groundFloors.Any();
            NoGroundFloorsValue = PerformanceManager.OverallGroundFloorsPerformance <= 0 && PerformanceManager.SelectedGroundFloorsPerformance <= 0;

            // Because && binds tighter than ||, this reads as (a wall lacks analytical properties
            // and the selected value is positive) or (a wall is marked UseSelectedPerformance),
            // the same shape as floors and glazing.
            ExteriorWallsCacheMode = _exteriorWalls.Any(i => !i.Properties.HasAnalyticalProperties()) && PerformanceManager.SelectedExteriorWallsPerformance > 0 || _exteriorWalls.Any(i => i.Properties.UseSelectedPerformance);
            NoExteriorWalls = !_exteriorWalls.Any();
            NoExteriorWallsValue = PerformanceManager.OverallExteriorWallsPerformance <= 0 && PerformanceManager.SelectedExteriorWallsPerformance <= 0;

            GlazingCacheMode = _glassElements.Any(i => !i.Properties.HasAnalyticalProperties() && PerformanceManager.SelectedGlazingUvalue > 0) || _glassElements.Any(i => i.Properties.UseSelectedPerformance);
            NoGlazing = !_glassElements.Any();
            NoGlazingValue = PerformanceManager.OverallGlazingUvalue <= 0 
                             && PerformanceManager.SelectedGlazingUvalue <= 0;

            // Building.Code is checked for null here, as in the selected-value lines above.
            if (Building.Code != null)
            {
                TooHighRoofPerformance = IsTooHighPerformance(PerformanceManager.SelectedRoofsPerformance, Building.Code.RoofPerformance);
                TooHighGroundFloorPerformance = IsTooHighPerformance(PerformanceManager.SelectedGroundFloorsPerformance, Building.Code.FloorPerformance);
                TooHighExteriorWallPerformance = IsTooHighPerformance(PerformanceManager.SelectedExteriorWallsPerformance, Building.Code.WallPerformance);
                TooHighGlazingPerformance = IsTooHighPerformance(PerformanceManager.SelectedGlazingUvalue, Building.Code.GlassPerformance);
            }
        }

        /// <summary>
        /// Recomputes the roof flags for a value being typed, without touching the model or any
        /// element. For example, 0 turns cache mode off and shows no value if the roof average is
        /// also zero or less.
        /// </summary>
        public void RoofPerformancePreview(double previewValue)
        {
            RoofsCacheMode = previewValue > 0;
            NoRoofsValue = PerformanceManager.OverallRoofsPerformance <= 0 && previewValue <= 0;
            TooHighRoofPerformance = IsTooHighPerformance(previewValue, Building.Code.RoofPerformance);
        }

        /// <summary>
        /// Same preview for ground floors; the model and elements are left unchanged.
        /// </summary>
        public void GroundFloorPerformancePreview(double previewValue)
        {
            GroundFloorsCacheMode = previewValue > 0;
            NoGroundFloorsValue = PerformanceManager.OverallGroundFloorsPerformance <= 0 && previewValue <= 0;
            TooHighGroundFloorPerformance = IsTooHighPerformance(previewValue, Building.Code.FloorPerformance);
        }

        /// <summary>
        /// Same preview for exterior walls; only the three wall flags change.
        /// </summary>
        public void ExteriorWallPerformancePreview(double previewValue)
        {
            ExteriorWallsCacheMode = previewValue > 0;
            NoExteriorWallsValue = PerformanceManager.OverallExteriorWallsPerformance <= 0 && previewValue <= 0;
            TooHighExteriorWallPerformance = IsTooHighPerformance(previewValue, Building.Code.WallPerformance);
        }

        /// <summary>
        /// Cache mode follows previewValue. The no-value flag needs the average, the stored
        /// selection and the preview all to be zero or less. The too-high flag is taken from
        /// previewValue.
        /// </summary>
        public void GlazingPerformancePreview(double previewValue)
        {
            GlazingCacheMode = previewValue > 0;
            NoGlazingValue = PerformanceManager.OverallGlazingUvalue <= 0 && PerformanceManager.SelectedGlazingUvalue <= 0 && previewValue <= 0;
            TooHighGlazingPerformance = IsTooHighPerformance(previewValue, Building.Code.GlassPerformance);
        }

        /// <summary>
        /// Overwrites every roof's U-value with the selected one and marks roofs as simulated so
        /// Reset restores them. No recalculation is requested here; the callers do that once.
        /// </summary>
        private void ApplyRoofsProperties()
        {
            ApplyProperties(_roofs, PerformanceManager.SelectedRoofsPerformance);

            RoofsSimulationMode = true;

            TooHighRoofPerformance = IsTooHighPerformance(PerformanceManager.SelectedRoofsPerformance, Building.Code.RoofPerformance);

        }

        /// <summary>
        /// Writes the selected floor value onto all ground floors and enables their Reset path.
        /// </summary>
        private void ApplyGroundFloorsProperties()
        {
            ApplyProperties(_groundFloors, PerformanceManager.SelectedGroundFloorsPerformance);

            GroundFloorsSimulationMode = true;

            TooHighGroundFloorPerformance = IsTooHighPerformance(PerformanceManager.SelectedGroundFloorsPerformance, Building.Code.FloorPerformance);
        }

        /// <summary>
        /// Writes the selected wall value onto every exterior non-curtain wall and enables their
        /// Reset path.
        /// </summary>
        private void ApplyExteriorWallsProperties()
        {
            ApplyProperties(_exteriorWalls, PerformanceManager.SelectedExteriorWallsPerformance);

            ExteriorWallsSimulationMode = true;

            TooHighExteriorWallPerformance = IsTooHighPerformance(PerformanceManager.SelectedExteriorWallsPerformance, Building.Code.WallPerformance);
        }

        /// <summary>
        /// Writes SelectedGlazingUvalue onto every glazing element; only U-values change, not SHGC
        /// or VLT.
        /// </summary>
        private void ApplyGlazingProperties()
        {
            ApplyProperties(_glassElements, PerformanceManager.SelectedGlazingUvalue);

            GlazingSimulationMode = true;

            TooHighGlazingPerformance = IsTooHighPerformance(PerformanceManager.SelectedGlazingUvalue, Building.Code.GlassPerformance);
        }

        /// <summary>
        /// Snapshots current U-values by UniqueId for each non-empty group. ToDictionary throws if
        /// two elements in one group share a UniqueId. An empty or null group leaves its backup
        /// null, which makes Reset skip it.
        /// </summary>
        private void SetSelectedPerformanceBackup()
        {
            if (_roofs != null && _roofs.Any())
            {
                RoofsPerformanceBackup = _roofs.ToDictionary(i => i.Id.UniqueId, j => j.Properties?.UValue ?? 0);
            }
            if (_groundFloors != null && _groundFloors.Any())
            {
                FloorsPerformanceBackup = _groundFloors.ToDictionary(i => i.Id.UniqueId, j => j.Properties?.UValue ?? 0);
            }
            if (_exteriorWalls != null && _exteriorWalls.Any())
            {
                WallsPerformanceBackup = _exteriorWalls.ToDictionary(i => i.Id.UniqueId, j => j.Properties?.UValue ?? 0);
            }
            if (_glassElements != null && _glassElements.Any())
            {
                GlazingPropertiesBackup = _glassElements.ToDictionary(i => i.Id.UniqueId, j => j.Properties?.UValue ?? 0);
            }
        }

        /// <summary>
        /// Commits the panel model as a copy to the building, so a later Reset returns to this
        /// point, and stores it in the permanent cache that GetData reads when a panel has no model
        /// yet.
        /// </summary>
        public void ContinueSetup()
        {
            Building.PerformanceManager = CopyModel(PerformanceManager);

            PermamentCacheManager.Instance.SetCacheModel(PerformanceManager);

            // With applyToAllElements false, only elements whose U-value is zero or less take the
            // selected value. For example, walls at 0.3 and 0 with 0.25 selected end up at 0.3 and
            // 0.25. No simulation mode is set and no refresh is requested.
            if (RoofsCacheMode)
            {
                ApplyProperties(_roofs, PerformanceManager.SelectedRoofsPerformance, false);
            }
            if (GroundFloorsCacheMode)
            {
                ApplyProperties(_groundFloors, PerformanceManager.SelectedGroundFloorsPerformance, false);
            }
            if (ExteriorWallsCacheMode)
            {
                ApplyProperties(_exteriorWalls, PerformanceManager.SelectedExteriorWallsPerformance, false);
            }
            if (GlazingCacheMode)
            {
                ApplyProperties(_glassElements, PerformanceManager.SelectedGlazingUvalue, false);
            }

            // Runs after the element values are filled, then notifies the OnContinueSetup
            // subscriber.
            ElroRia.Utils.BuildingTests.Utils.Instance.AutomaticTest();
            OnContinueSetup?.Invoke();
        }

        /// <summary>
        /// Writes all four selected values to their groups, then requests a single soft refresh
        /// covering all of them.
        /// </summary>
        private void ApplyAll()
        {
            ApplyRoofsProperties();
            ApplyGroundFloorsProperties();
            ApplyExteriorWallsProperties();
            ApplyGlazingProperties();

            if (CodeApplied)
            {
                CodeApplied = false;
            }

            _buildingCalculator.RefreshBuilding(RefreshTypeEnum.SoftRefresh);

        }

        /// <summary>
        /// Copies all four code values into the selected values. Outside onboarding it applies them
        /// at once through ApplyAll, which also clears CodeApplied again.
        /// </summary>
        public void ApplyCode()
        {
            PerformanceManager.SelectedRoofsPerformance = Building.Code.RoofPerformance;
            PerformanceManager.SelectedGroundFloorsPerformance = Building.Code.FloorPerformance;
            PerformanceManager.SelectedExteriorWallsPerformance = Building.Code.WallPerformance;
            PerformanceManager.SelectedGlazingUvalue = Building.Code.GlassPerformance;
            CodeApplied = true;

            if (!Onboarding)
            {
                ApplyAll();
            }

            SelectedCodeApplied = true;
        }

        /// <summary>
        /// Rolls the panel back to the last committed model and restores backed-up U-values, but
        /// only for groups whose values were written by an apply method since the last reset.
        /// </summary>
        private void Reset()
        {
            // Copies Building.PerformanceManager, which is either the last ContinueSetup commit or
            // the empty model that GetData created.
            PerformanceManager = CopyModel(Building.PerformanceManager);

            if (RoofsPerformanceBackup != null && RoofsSimulationMode)
            {
                // Elements missing from the backup keep their current value. Only UValue is
                // restored; the type and family names and the UseSelectedPerformance flag set by
                // ApplyProperties remain.
                _roofs.ToList().ForEach(i =>
                {
                    if (RoofsPerformanceBackup.ContainsKey(i.Id.UniqueId))
                    {
                        i.Properties.UValue = RoofsPerformanceBackup[i.Id.UniqueId];
                    }
                });
            }

            if (FloorsPerformanceBackup != null && GroundFloorsSimulationMode)
            {
                _groundFloors.ToList().ForEach(i =>
                {
                    if (FloorsPerformanceBackup.ContainsKey(i.Id.UniqueId))
                    {
                        i.Properties.UValue = FloorsPerformanceBackup[i.Id.UniqueId];
                    }
                });
            }

            if (WallsPerformanceBackup != null && ExteriorWallsSimulationMode)
            {
                _exteriorWalls.ToList().ForEach(i =>
                {
                    if (WallsPerformanceBackup.ContainsKey(i.Id.UniqueId))
                    {
                        i.Properties.UValue = WallsPerformanceBackup[i.Id.UniqueId];
                    }
                });
            }

            if (GlazingPropertiesBackup != null && GlazingSimulationMode)
            {
                _glassElements.ToList().ForEach(i =>
                {
                    if (GlazingPropertiesBackup.ContainsKey(i.Id.UniqueId))
                    {
                        i.Properties.UValue = GlazingPropertiesBackup[i.Id.UniqueId];
                    }
                });
            }

            // Cleared so a second Reset without a new apply leaves the element values alone.
            RoofsSimulationMode = false;
            GroundFloorsSimulationMode = false;
            ExteriorWallsSimulationMode = false;
            GlazingSimulationMode = false;

            if (CodeApplied)
            {
                CodeApplied = false;
            }

            // Recalculates with the restored values; on success RefreshData rebuilds the model
            // from them.
            _buildingCalculator.RefreshBuilding(RefreshTypeEnum.SoftRefresh);
        }

        /// <summary>
        /// Writes one U-value into a group. With applyToAllElements true every element is changed;
        /// with false only those whose U-value is zero or less. Each changed element gets the
        /// simulated name in both TypeName and FamilyName and UseSelectedPerformance set to true,
        /// which GetData later reads to turn cache mode on.
        /// </summary>
        public static void ApplyProperties(IEnumerable<FPBuildingElementModel> elements, double newUvalue, bool applyToAllElements = true)
        {
            elements.ToList().ForEach(i =>
            {
                if (i.Properties.UValue <= 0 || applyToAllElements)
                {
                    i.Properties.TypeName = i.Properties.FamilyName = AppInit.Instance.SimulatedTypeName;
                    i.Properties.UValue = newUvalue;
                    i.Properties.UseSelectedPerformance = true;
                }
            });
        }

        /// <summary>
        /// Field-by-field copy, so the panel, the building and the cache never share one instance
        /// and panel edits stay out of the building until ContinueSetup. Any field added to the
        /// model must be copied here too.
        /// </summary>
        private FPPerformanceManagerModel CopyModel(FPPerformanceManagerModel model)
        {
            return new FPPerformanceManagerModel()
            {
                OverallRoofsPerformance = model.OverallRoofsPerformance,
                SelectedRoofsPerformance = model.SelectedRoofsPerformance,
                RoofsArea = model.RoofsArea,

                OverallGroundFloorsPerformance = model.OverallGroundFloorsPerformance,
                SelectedGroundFloorsPerformance = model.SelectedGroundFloorsPerformance,
                GroundFloorsArea = model.GroundFloorsArea,

                OverallExteriorWallsPerformance = model.OverallExteriorWallsPerformance,
                SelectedExteriorWallsPerformance = model.SelectedExteriorWallsPerformance,
                ExteriorWallsArea = model.ExteriorWallsArea,

                OverallGlazingUvalue = model.OverallGlazingUvalue,
                SelectedGlazingUvalue = model.SelectedGlazingUvalue,
                OverallGlazingShgc = model.OverallGlazingShgc,
                OverallGlazingVlt = model.OverallGlazingVlt,
                GlazingArea = model.GlazingArea
            };
        }

        /// <summary>
        /// Compares at two decimals despite the parameter name, for all four groups. For example,
        /// 0.256 against 0.25 gives 0.26 &gt; 0.25, true, while 0.254 rounds to 0.25, false.
        /// </summary>
        private bool IsTooHighPerformance(double currentRoofValue, double codePerformance)
        {
            return Math.Round(currentRoofValue, 2) > Math.Round(codePerformance, 2);
        }

        #endregion


        #region fields

        /// <summary>
        /// Used to request soft recalculations after element U-values change.
        /// </summary>
        protected BuildingCalculator _buildingCalculator;

        private FPPerformanceManagerModel _performanceManager;

        private bool _selectedCodeApplied;

        #region roofs

        private bool _roofsSimulationMode;
        private bool _roofsCacheMode;

        private bool _noRoofs;
        private bool _noRoofsValue;
        private bool _tooHighRoofPerformance;
        private bool _areRoofsSelected;

        #endregion

        #region ground floors

        private bool _groundFloorsSimulationMode;
        private bool _groundFloorsCacheMode;

        private bool _noGroundFloors;
        private bool _noGroundFloorsValue;
        private bool _tooHighGroundFloorPerformance;
        private bool _areGroundFloorsSelected;

        #endregion

        #region exterior walls

        private bool _exteriorWallsSimulationMode;
        private bool _exteriorWallsCacheMode;

        private bool _noExteriorWalls;
        private bool _noExteriorWallsValue;
        private bool _tooHighExteriorWallPerformance;
        private bool _areWallsSelected;

        #endregion

        #region glassing

        private bool _glazingSimulationMode;
        private bool _glazingCacheMode;


        private bool _noGlazing;
        private bool _noGlazingValue;
        private bool _tooHighGlazingPerformance;
        private bool _areGlassItemsSelected;

        #endregion


        /// <summary>
        /// Rebuilt by every GetData call; the commands, apply methods and Reset act on the groups
        /// from the most recent call.
        /// </summary>
        IEnumerable<FPRoofElementModel> _roofs;
        IEnumerable<FPFloorElementModel> _groundFloors;
        IEnumerable<FPWallElementModel> _exteriorWalls;
        IEnumerable<FPGlazingElementModel> _glassElements;

        /// <summary>
        /// Cleared by the first GetData outside onboarding, right before the backups are taken.
        /// </summary>
        private bool _fistActivation = true;

        #endregion

        /// <summary>
        /// Called last in ContinueSetup, after the model is committed, cached and the automatic
        /// test has run.
        /// </summary>
        public Action OnContinueSetup { get; set; }
    }
}
