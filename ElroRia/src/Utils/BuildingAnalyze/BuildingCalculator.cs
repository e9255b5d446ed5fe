/*
 * Runs the analysis of the current building and restores its cached data. The constructor gets the
 * reader and extractor from NavigationService and has the subclass create the analyzer.
 * SubscribeBuildingAnalyzer passes the analyzer's map, view and shading events on to the public
 * Action properties. CalculateBuilding and QuickCalculateBuilding hook OnBuildingCalculated to the
 * static StaticBuildingData event before they start. That handler unhooks itself, writes wall and
 * space data to the temporary cache and may raise DataRefreshed. GetCachedBuilding reads and
 * extracts the building, then fills it from the permanent and temporary caches.
 */
using DorneVex.Base;
using DorneVex.Utils;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElroRia.Utils.BuildingAnalyze {
    public abstract class BuildingCalculator : BindableBase {

        #region Protected Properties

        /// <summary>
        /// OnBuildingCalculated raises DataRefreshed only while this is true and then resets it;
        /// this class only ever sets it to false.
        /// </summary>
        protected bool _dataRefreshing = false;
        protected BuildingReader BuildingReader { get; }

        protected BuildingExtractor BuildingExtractor { get; }

        /// <summary>
        /// Has a setter because InitBuildingAnalyzer, which the subclass implements, must assign
        /// it.
        /// </summary>
        protected BuildingAnalyzer BuildingAnalyzer { get; set; }

        protected NLog.Logger _logger;

        #endregion Protected Properties



        #region Public Properties

        public Action<bool> BuildingExtracted { set; get; }

        public Action<int> MapSurfacesStarted { set; get; }
        public Action<double> MapSurfacesProgressChanged { set; get; }
        public Action<List<BitmapSurfaceMapObject>> MapSurfacesDone { set; get; }

        public Action<int> VsaCalculationStarted { set; get; }
        public Action<double> VsaCalculationProgressChanged { set; get; }
        public Action<List<BitmapCalculatorObject>> VsaCalculationDone { set; get; }

        public Action<int> ShadingCalculationStarted { set; get; }
        public Action<double> ShadingCalculationProgressChanged { set; get; }
        public Action<List<ShadingSurfaceItemObject>> ShadingCalculationDone { set; get; }

        public Action DataRefreshed { set; get; }
        #endregion Public Properties

        #region Constructors

        public BuildingCalculator(Logger log) {

            _logger = log;

            BuildingReader = NavigationService.Instance.CreateLocalObjectInstance<BuildingReader>();
            BuildingExtractor = NavigationService.Instance.CreateLocalObjectInstance<BuildingExtractor>();
            // This virtual call runs before the derived constructor body, so the override cannot
            // rely on anything that body sets.
            InitBuildingAnalyzer();
        }

        /// <summary>
        /// Each relay first calls DoEvents so that pending window messages, such as progress
        /// repaints, are handled. A null public action just drops the event. Calling this twice on
        /// the same analyzer adds a second set of relays, and every event is then forwarded twice.
        /// </summary>
        protected void SubscribeBuildingAnalyzer(BuildingAnalyzer buildingAnalyzer) {
            // Map Surfaces
            buildingAnalyzer.MapSurfacesStarted += (int mapsCount) => {
                System.Windows.Forms.Application.DoEvents();
                MapSurfacesStarted?.Invoke(mapsCount);
            };
            buildingAnalyzer.MapSurfacesProgressChanged += (double progress) => {
                System.Windows.Forms.Application.DoEvents();
                MapSurfacesProgressChanged?.Invoke(progress);
            };
            buildingAnalyzer.MapSurfacesDone += (List<BitmapSurfaceMapObject> results) => {
                System.Windows.Forms.Application.DoEvents();
                MapSurfacesDone?.Invoke(results);
            };

            // View Calculation
            buildingAnalyzer.VsaCalculationStarted += (int bitmapsCount) => {
                System.Windows.Forms.Application.DoEvents();
                VsaCalculationStarted?.Invoke(bitmapsCount);
            };
            buildingAnalyzer.VsaCalculationProgressChanged += (double progress) => {
                System.Windows.Forms.Application.DoEvents();
                VsaCalculationProgressChanged?.Invoke(progress);
            };
            buildingAnalyzer.VsaCalculationDone += (List<BitmapCalculatorObject> results) => {
                System.Windows.Forms.Application.DoEvents();
                VsaCalculationDone?.Invoke(results);
            };
           
            //Shading Calculation
            buildingAnalyzer.ShadingCalculationStarted += (int bitmapsCount) => {
                System.Windows.Forms.Application.DoEvents();
                ShadingCalculationStarted?.Invoke(bitmapsCount);
            };
            buildingAnalyzer.ShadingCalculationProgressChanged += (double progress) => {
                System.Windows.Forms.Application.DoEvents();
                ShadingCalculationProgressChanged?.Invoke(progress);
            };
            buildingAnalyzer.ShadingCalculationDone += (List<ShadingSurfaceItemObject> results) => {
                System.Windows.Forms.Application.DoEvents();
                ShadingCalculationDone?.Invoke(results);
            };
        }
        #endregion Constructors


        #region Public Methods
        public abstract void ExportAndExtractBuilding(Action<bool> callback = null);
        public abstract void RefreshBuilding(RefreshTypeEnum refreshType = RefreshTypeEnum.Auto);
        /// <summary>
        /// Each call adds one OnBuildingCalculated subscription, and the handler removes it once
        /// the calculation reports back.
        /// </summary>
        public void CalculateBuilding() {
            StaticBuildingData.OnBuildingCalculated += OnBuildingCalculated;

            // Shading is requested only when both Building and BuildingManager exist and
            // CalculateShading is true.
            bool withShading = StaticBuildingData.Building != null 
                && StaticBuildingData.Building.BuildingManager != null 
                && StaticBuildingData.Building.BuildingManager.CalculateShading;

            // reset shading
            var walls = StaticBuildingData.Building?.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().ToList() ?? new List<FPWallSurfaceModel>();
                // Clearing every wall's ShadingPercentage keeps values from an earlier run from
                // outliving a run that skips shading.
                if (walls.Any(i => i.ShadingPercentage != null)) {
                walls.Where(i => i.ShadingPercentage != null).ToList().ForEach(i => i.ShadingPercentage = null);
            }

            // Results arrive through the relayed events and then through OnBuildingCalculated.
            BuildingAnalyzer.AnalyzeBuilding(withShading);
        }
        public void QuickCalculateBuilding() {
            StaticBuildingData.OnBuildingCalculated += OnBuildingCalculated;

            BuildingAnalyzer.QuickBuildingAnalyze();
        }


        /// <summary>
        /// Reads the building before extracting it. Cached data is applied only when extraction
        /// succeeds, but the callback always receives the success flag.
        /// </summary>
        public void GetCachedBuilding(Action<bool> callback) {
            BuildingReader.GetBuilding();
            BuildingExtractor.ExtractBuildingAsync((bool success) => {
                if (success) {
                    PopulateCachedData();
                }
                callback?.Invoke(success);
            });
        }
        #endregion Public Methods

        #region Protected Methods
        protected abstract void InitBuildingAnalyzer();
        /// <summary>
        /// Unsubscribes first, so each subscription made by a calculate call is handled exactly
        /// once.
        /// </summary>
        protected virtual void OnBuildingCalculated(bool success) {
            StaticBuildingData.OnBuildingCalculated -= OnBuildingCalculated;

            // Only wall surfaces are stored, keyed to the current energy model ID and document
            // title.
            FPTemporaryCacheModel cacheModel = new() {
                EnergyModelId = DorneVex.StaticInit.EnergyModelID,
                DocumentTitle = DorneVex.StaticInit.DocumentTitle,
                Surfaces = StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().Select(i => TemporaryCacheManager.Instance.SurfaceToCacheModel(i)).ToList(),
                Spaces = StaticBuildingData.Building.AnalyticalSpaces.Select(i => TemporaryCacheManager.Instance.SpaceToCacheModel(i)).ToList(),
            };

            // The new cache is set before CleanUpCache runs, so the cleanup sees the entry that
            // was just written.
            TemporaryCacheManager.Instance.SetCache(cacheModel);
            TemporaryCacheManager.Instance.CleanUpCache();

            if (_dataRefreshing) {
                _dataRefreshing = false;
                DataRefreshed?.Invoke();
            }
        }

        /// <summary>
        /// Applies the permanent cache (code, performance values, building manager) before the
        /// temporary cache (per-surface and per-space data). Either cache may be missing, and then
        /// its part is skipped.
        /// </summary>
        protected void PopulateCachedData() {
            var permamentCache = PermamentCacheManager.Instance.GetCache();
            var temporaryCache = TemporaryCacheManager.Instance.GetCache();

            if (permamentCache != null) {
                StaticBuildingData.Building.Code = permamentCache.Code;

                ApplyPerformanceManagerValues(permamentCache);

                StaticBuildingData.Building.BuildingManager = permamentCache.BuildingManager;
            }

            if (temporaryCache != null) {
                // Entries are matched by ElementId. Entries with no matching wall or space are
                // ignored. If IDs are duplicated, only the first model found receives the data.
                foreach (var item in temporaryCache.Surfaces) {
                    var wall = StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().FirstOrDefault(i => i.Id.ElementId == item.SurfaceId);
                    if (wall == null) { continue; }
                    wall.InsertCachedDataToSurafce(item);
                }
                foreach (var item in temporaryCache.Spaces) {
                    var space = StaticBuildingData.Building.AnalyticalSpaces.FirstOrDefault(i => i.Id.ElementId == item.SpaceId);
                    if (space == null) { continue; }
                    space.InsertCachedDataToSpace(item);
                }
            }
        }

        /// <summary>
        /// With no cached PerformanceManager, the building keeps its current manager and no element
        /// values change.
        /// </summary>
        private void ApplyPerformanceManagerValues(FPPermamentCacheModel permamentCache) {
            if (permamentCache.PerformanceManager == null) { return; }

            var model = StaticBuildingData.Building;

            StaticBuildingData.Building.PerformanceManager = permamentCache.PerformanceManager;

            // Covers roofs, floors on the ground-floor level, exterior walls other than curtain
            // walls, and glazing taken from GetAllElements. These queries are only evaluated
            // inside ApplyProperties.
            var roofs = model.BuildingElements.OfType<FPRoofElementModel>();
            var groundFloors = model.BuildingElements.OfType<FPFloorElementModel>().Where(i => i.Level.IsGroundFloorLevel);
            var exteriorWalls = model.BuildingElements.OfType<FPWallElementModel>().Where(i => i.Function == DXElementFunctionEnum.Exterior && i.Kind != WallKindEnum.Curtain);
            var glazings = model.BuildingElements.GetAllElements().OfType<FPGlazingElementModel>().ToList();
            ElroRia.ViewModel.PerformanceManagerVM.ApplyProperties(roofs, model.PerformanceManager.SelectedRoofsPerformance, false);
            ElroRia.ViewModel.PerformanceManagerVM.ApplyProperties(groundFloors, model.PerformanceManager.SelectedGroundFloorsPerformance, false);
            ElroRia.ViewModel.PerformanceManagerVM.ApplyProperties(exteriorWalls, model.PerformanceManager.SelectedExteriorWallsPerformance, false);
            ElroRia.ViewModel.PerformanceManagerVM.ApplyProperties(glazings, model.PerformanceManager.SelectedGlazingUvalue, false);
        }
        #endregion Protected Methods
    }
}
