/*
 * Runs a DataExporterBase subclass through its export steps in a fixed order, project info first
 * and levels last. The combined result is stored as a ModelDX in BuildingCacheManager, where
 * BuildingReader later reads it. Progress is reported through the exporter's OnElementExported
 * hook, and the outcome through exportedCallback: true after caching, false after a stop.
 */
using System;
using DorneVex.Base;
using DorneVex.Enums;
using ElroRia.Model.DX;
using ElroRia.Utils;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using NLog;

namespace ElroRia.Utils.BuildingAnalyze
{
    public class BuildingWriter<T> where T : DataExporterBase, new()
    {
        private T _exporter;
        /// <summary>
        /// Set by StopExporting and checked after every export step; ExportToFile clears it at the
        /// start and again when it ends a run early.
        /// </summary>
        private bool _exportingStopped;
        protected readonly Logger _logger;

        public BuildingWriter(Logger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A stop takes effect only when the running step returns. The next check then reports
        /// false and skips the remaining steps and the cache write, so the cache keeps its previous
        /// model.
        /// </summary>
        public void ExportToFile(Action<double> progressChangedCallback, Action<bool> exportedCallback)
        {
            _exportingStopped = false;
            _exporter = new T();
            var exportingProgress = 0;

            // Set up the callback to report the export progress
            _exporter.OnElementExported = (exportedElements) =>
            {
                // exportedElements is the count of newly exported elements. The running sum over
                // the exporter's total gives a percentage: 50 of 200 reports 25.
                exportingProgress += exportedElements;
                progressChangedCallback?.Invoke((double)exportingProgress / _exporter.GetTotalNumberOfElements() * 100);
            };

            var project = _exporter.ExportProjectInfo();
            if (_exportingStopped)
            {
                _exportingStopped = false;
                exportedCallback?.Invoke(false);
                return;
            }

            var energyModelInfo = _exporter.ExportEnergyModelInfo();
            if (_exportingStopped)
            {
                _exportingStopped = false;
                exportedCallback?.Invoke(false);
                return;
            }

            var buildingElements = _exporter.ExportBuilding();
            if (_exportingStopped)
            {
                _exportingStopped = false;
                exportedCallback?.Invoke(false);
                return;
            }

            var (analyticalSurfaces, analyticalOpenings) = _exporter.ExportAnalyticalSurfacesAndOpenings();
            if (_exportingStopped)
            {
                _exportingStopped = false;
                exportedCallback?.Invoke(false);
                return;
            }

            var analyticalSpaces = _exporter.ExportAnalyticalSpaces();
            if (_exportingStopped)
            {
                _exportingStopped = false;
                exportedCallback?.Invoke(false);
                return;
            }

            var levels = _exporter.ExportLevels();
            if (_exportingStopped)
            {
                _exportingStopped = false;
                exportedCallback?.Invoke(false);
                return;
            }

            var xmlData = new ModelDX
            {
                DataSource = _exporter.DataSource,
                Project = project,
                EnergyModelInfo = energyModelInfo,
                BuildingElements = buildingElements,
                AnalyticalSurfaces = analyticalSurfaces,
                AnalyticalOpenings = analyticalOpenings,
                AnalyticalSpaces = analyticalSpaces,
                Levels = levels
            };

            BuildingCacheManager.Instance.SetCache(xmlData);
            exportedCallback?.Invoke(true);
        }

        public void StopExporting()
        {
            // Does nothing before the first export. Otherwise it sets the exporter's SignalToStop
            // flag and marks the run as stopped.
            if (_exporter != null)
            {
                _exporter.StopExporting();
                _exportingStopped = true;
            }
        }
    }
}
