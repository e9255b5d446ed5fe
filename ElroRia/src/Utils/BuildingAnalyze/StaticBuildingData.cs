/*
 * The one building model that every view and calculation shares, with the broadcasts around it:
 * a calculation has started, a calculation has finished (true on success) and the selection of
 * mesh elements has changed. The broadcasts are plain delegate properties, so any class may raise
 * them with ?.Invoke.
 */
using System;
using System.Collections.Generic;
using ElroRia.Model;

namespace ElroRia.Utils.BuildingAnalyze
{
    public static class StaticBuildingData
    {
        public static FPBuildingModel Building { get; set; }

        public static Action OnBuildingCalculationStarted { get; set; }

        public static Action<bool> OnBuildingCalculated { get; set; }

        public static Action<List<FPMeshElementModel>> SelectionChanged { get; set; }
    }
}
