/*
 * Defines the contract BuildingWriter drives: one export method per part of the building model, a
 * total element count and a per-batch progress hook. It also holds a stop flag for cancellation.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Utils.Objects;
using NLog;
using DorneVex.Base;
using DorneVex.Model;
using DorneVex.Utils.CacheUtils;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using DorneVex.Utils;
using DorneVex.Model.CacheModels;

namespace ElroRia.Utils.BuildingAnalyze
{
    public abstract class DataExporterBase
    {
        protected Logger _log;
        protected bool SignalToStop { get; set; }
        public abstract DataSourceEnum DataSource { get; }
        public Action<int> OnElementExported { get; set; }
        public abstract int GetTotalNumberOfElements();

        public DataExporterBase()
        {
            // The logger is named after the runtime type, so each subclass logs under its own full
            // name.
            _log = LogManager.GetLogger(GetType().FullName);
        }

        public void StopExporting()
        {
            // Only sets the flag. Nothing here resets it, and BuildingWriter creates a fresh
            // exporter for every run.
            SignalToStop = true;
        }

        public abstract DXProject ExportProjectInfo();
        public abstract DXEnergyModelInfo ExportEnergyModelInfo();
        public abstract List<DXBuildingElement> ExportBuilding();
        public abstract Tuple<List<DXAnalyticalSurface>, List<DXAnalyticalOpening>> ExportAnalyticalSurfacesAndOpenings();
        public abstract List<DXSpace> ExportAnalyticalSpaces();
        public abstract List<DXLevel> ExportLevels();

    }
}
