/*
 * Extends the base building analyzer so that, after glazing percentages and performance are
 * computed, solar loads are calculated and their start, progress and completion are reported
 * through three callback properties. AnalyzeBuilding creates new calculators on each run, passes
 * the progress callback into the solar loads calculator, and gives OnSolarLoadsCalculationDone as
 * the completion continuation. That continuation derives sun positions from the per-item results,
 * reports both lists, then maps bitmap surfaces.
 */
using DorneVex;
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using ElroRia.Model;
using DorneVex.Extensions;
using Common_Revit.Utils;
using Common_Revit.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using Autodesk.Revit.DB;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB.Analysis;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using ElroRia.Utils.Objects.ApiObjects;
using Document = Autodesk.Revit.DB.Document;
using System.Windows;

namespace CyreNia.Utils.BuildingAnalyze
{
    public class BuildingAnalyzer : ElroRia.Utils.BuildingAnalyze.BuildingAnalyzer
    {
        private ElroRia.Utils.BuildingAnalyze.SolarLoadsCalculator _solarLoadsCalculator;
        private SunPositionsCalculator _sunPositionsCalculator;

        public Action<int> SolarLoadsCalculationStarted { get; set; }
        public Action<double> SolarLoadsCalculationProgressChanged { get; set; }
        public Action<List<SolarLoadModel>, List<SunPointObject>> SolarLoadsCalculationDone { get; set; }

        public override void AnalyzeBuilding(bool calculateShading)
        {
            _solarLoadsCalculator = new ElroRia.Utils.BuildingAnalyze.SolarLoadsCalculator();
            _sunPositionsCalculator = new SunPositionsCalculator();
            _calculateShading = calculateShading;
            try
            {
                StaticBuildingData.OnBuildingCalculationStarted?.Invoke();
                GetPercentageGlazing();
                GetPerformance();

                // The start callback receives the number of grouped surfaces, read before
                // GetSolarLoads runs.
                SolarLoadsCalculationStarted?.Invoke(_solarLoadsCalculator.GroupedSurfaces.Count);
                // The delegate held at this moment is copied into the calculator, so handlers
                // added to this property afterwards are not called for this run.
                _solarLoadsCalculator.SolarLoadsCalculationProgressChanged = SolarLoadsCalculationProgressChanged;
                _solarLoadsCalculator.GetSolarLoads(OnSolarLoadsCalculationDone);
            }
            catch (Exception)
            {
                // Only exceptions thrown while the try block runs reach here; they are reported as
                // a failed calculation.
                StaticBuildingData.OnBuildingCalculated?.Invoke(false);
            }
        }

        private void OnSolarLoadsCalculationDone(List<SolarLoadModel> solarLoads, List<SolarLoadItemObject> solarLoadItems)
        {
            var sunPositions = _sunPositionsCalculator.GetSunPositions(solarLoadItems);
            SolarLoadsCalculationDone?.Invoke(solarLoads, sunPositions);
            MapBitmapSurfaces();
        }
    }
}
