/*
 * Runs a full building calculation for Revit: it creates an energy analysis model, checks that it
 * has analytical spaces and surfaces, exports it to a file with progress, reads the building back,
 * optionally fills it from the permanent cache, and extracts it asynchronously. Each stage reports
 * through a public callback so a progress view can follow it, and the caller's callback receives
 * false as soon as a stage fails. InitBuildingAnalyzer wraps the analyzer's solar load callbacks
 * so that pending window messages are processed before they are relayed. Refresh requests go to
 * RefreshUtils, whose refresh file data is cleared when a calculation finishes.
 */
using Autodesk.Revit.DB.Analysis;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.Utils.SessionLogging;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using Window = System.Windows.Window;

namespace CyreNia.Utils.BuildingAnalyze
{


    public class BuildingCalculator : ElroRia.Utils.BuildingAnalyze.BuildingCalculator
    {
        private BuildingWriter<RevitExporter> BuildingWriter { get; }

        private RefreshUtils RefreshUtils { get; }
        /// <summary>
        /// When RefreshUtils is null this yields the enum's zero value.
        /// </summary>
        public RefreshTypeEnum RefreshType => RefreshUtils?.RefreshType() ?? 0;
        public System.Action EnergyModelCreationStart { get; set; }
        public System.Action<EnergyAnalysisDetailModel> EnergyModelCreated { get; set; }
        public System.Action BuildingExportStarted { get; set; }
        public System.Action<double> BuildingExportProgressChanged { get; set; }
        public System.Action<bool> BuildingExported { get; set; }
        public System.Action<int> SolarLoadsCalculationStarted { get; set; }
        public System.Action<double> SolarLoadsCalculationProgressChanged { get; set; }
        public System.Action<List<SolarLoadModel>, List<SunPointObject>> SolarLoadsCalculationDone { get; set; }

        public BuildingCalculator(Logger log) : base(log)
        {
            BuildingWriter = new BuildingWriter<RevitExporter>(GetTransactionManager.Instance.TransactionManager, log);
            RefreshUtils = DorneVex.Utils.NavigationService.Instance.CreateLocalObjectInstance<RefreshUtils>();
        }

        protected override void InitBuildingAnalyzer()
        {
            // The analyzer is created as this project's type, so the cast below succeeds; the
            // relays are attached before SubscribeBuildingAnalyzer hands it to the base class.
            BuildingAnalyzer = new BuildingAnalyzer();

            var buildingAnalyzer = this.BuildingAnalyzer as BuildingAnalyzer;

            buildingAnalyzer.SolarLoadsCalculationStarted += (int solarLoadsCount) =>
            {
                // DoEvents lets pending window messages, such as repaints of the progress view, be
                // processed before subscribers are notified.
                System.Windows.Forms.Application.DoEvents();
                SolarLoadsCalculationStarted?.Invoke(solarLoadsCount);
            };

            buildingAnalyzer.SolarLoadsCalculationProgressChanged += (double progress) =>
            {
                System.Windows.Forms.Application.DoEvents();
                SolarLoadsCalculationProgressChanged?.Invoke(progress);
            };

            buildingAnalyzer.SolarLoadsCalculationDone += (List<SolarLoadModel> solarLoads, List<SunPointObject> sunPositions) =>
            {
                System.Windows.Forms.Application.DoEvents();
                // The session log records a solar load analysis only when it completes, not when
                // it starts.
                FpSessionLoggingUtils.Instance.AddSessionOperation(TORNEVIOSessionOperation.SolarLoadAnalysis);
                SolarLoadsCalculationDone?.Invoke(solarLoads, sunPositions);
            };

            SubscribeBuildingAnalyzer(this.BuildingAnalyzer);
        }

        #region Public Main Functions

        public override void ExportAndExtractBuilding(Action<bool> callback = null)
        {
            EnergyModelCreationStart?.Invoke();


            // Both caches are emptied before the new model is built, so nothing cached by a
            // previous run remains when the new export is read.
            TemporaryCacheManager.Instance.CleanUpCache();
            BuildingCacheManager.Instance.CleanUpCache();


            BuildingWriter.CreateEnergyModel((EnergyAnalysisDetailModel energyModel) => {
                // A null model skips these checks and is passed on unchanged; OnEnergyModelCreated
                // then reports false.
                if (energyModel != null)
                {
                    // Spaces are checked before surfaces, so a model lacking both shows only the
                    // spaces message. In either case subscribers receive null so the creation
                    // stage ends, and the caller gets false.
                    if (energyModel.GetAnalyticalSpaces().Count == 0)
                    {
                        MessageBox.Show(Resources.NoAnalyticalSpacesInModel, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        EnergyModelCreated?.Invoke(null);
                        callback?.Invoke(false);
                        return;
                    }
                    else if (energyModel.GetAnalyticalSurfaces().Count == 0)
                    {
                        MessageBox.Show(Resources.NoAnalyticalSurfacesInModel, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        EnergyModelCreated?.Invoke(null);
                        callback?.Invoke(false);
                        return;
                    }
                }
                EnergyModelCreated?.Invoke(energyModel);
                this.OnEnergyModelCreated(energyModel, callback);
            });
        }

        protected override void OnBuildingCalculated(bool success)
        {
            // The base handling runs first, then the temporary cache and refresh file data are
            // cleared whether the calculation succeeded or not.
            base.OnBuildingCalculated(success);

            TemporaryCacheManager.Instance.CleanUpCache();
            this.RefreshUtils.ClearRefreshFileData();
        }


        private void OnEnergyModelCreated(EnergyAnalysisDetailModel energyModel, Action<bool> callback)
        {
            if (energyModel == null)
            {
                callback?.Invoke(false);
                return;
            }
            //Export EnergyModeL to File
            BuildingExportStarted?.Invoke();
            // Progress is relayed unchanged; completion continues in OnBuildingExported with the
            // caller's original callback.
            this.BuildingWriter.ExportToFile((double progress) =>
            {
                BuildingExportProgressChanged?.Invoke(progress);
            }, (bool exported) => OnBuildingExported(exported, callback));
        }

        private void OnBuildingExported(bool exported, Action<bool> callback)
        {
            BuildingExported?.Invoke(exported);
            if (!exported)
            {
                callback?.Invoke(false);
                return;
            }

            //Building has been exported successfully
            this.BuildingReader.GetBuilding();
            // Cached data is applied only outside a data refresh, and after GetBuilding, so that
            // it fills the building just read.
            if (PermamentCacheManager.Instance.IsDataCached() && !_dataRefreshing)
            {
                this.PopulateCachedData();
            }

            // The extraction result goes to BuildingExtracted subscribers first, then to the
            // caller.
            this.BuildingExtractor.ExtractBuildingAsync((extracted) =>
            {
                BuildingExtracted?.Invoke(extracted);
                callback?.Invoke(extracted);
            });
        }

        #endregion


        public override void RefreshBuilding(RefreshTypeEnum refreshType = RefreshTypeEnum.Current)
        {
            this.RefreshUtils.Refresh(this, refreshType);
            // The refresh is logged after Refresh returns, whatever refresh type was requested.
            FpSessionLoggingUtils.Instance.AddSessionOperation(TORNEVIOSessionOperation.BuildingRefresh);
        }


        public void StopExporting()
        {
            BuildingWriter.StopExporting();
        }
    }
}
