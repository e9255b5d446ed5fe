/*
 * Tracks the stages of the Revit calculation for a progress view by subscribing to the
 * calculator's stage callbacks in Load and removing them in Unload. Start handlers set a busy
 * flag, and the export and solar load ones also set the status text and advance the step counter.
 * End handlers clear the flag, and progress handlers store the reported value.
 */
using Autodesk.Revit.DB.Analysis;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using BuildingCalculator = CyreNia.Utils.BuildingAnalyze.BuildingCalculator;
using System.Collections.Generic;

namespace CyreNia.ViewModel;

public class CalculationProgressVM : ElroRia.ViewModel.CalculationProgressVM
{
    #region Overrides

    /// <summary>
    /// Shading adds one step: 5 when the building manager calculates shading, otherwise 4, which
    /// includes the case where BuildingManager is null.
    /// </summary>
    public override int NumberOfCalculationSteps => Building.BuildingManager?.CalculateShading == true ? 5 : 4;

    public override void Load(ElroRia.Utils.BuildingAnalyze.BuildingCalculator calculator)
    {
        base.Load(calculator);
        // Flags are reset before subscribing, with energy model creation marked active from the
        // start so the first stage shows as busy before its start callback fires.
        CreatingEnergyModel = true;
        ExportingBuilding = false;
        ExportingBuildingProgress = 0;
        CalculatingSolarLoads = false;
        CalculatingSolarLoadsProgress = 0;

        // Load requires the calculator to be this project's BuildingCalculator, since c is used
        // without a null check.
        var c = _buildingCalculator as BuildingCalculator;

        c.EnergyModelCreationStart += EnergyModelCreationStarted;
        c.EnergyModelCreated += EnergyModelCreated;
        c.BuildingExportStarted += BuildingExportStarted;
        c.BuildingExportProgressChanged += BuildingExportProgressChanged;
        c.BuildingExported += BuildingExported;
        c.SolarLoadsCalculationStarted += SolarLoadCalculationStarted;
        c.SolarLoadsCalculationProgressChanged += SolarLoadCalculationProgressChanged;
        c.SolarLoadsCalculationDone += SolarLoadsCalculationDone;
    }

    private void EnergyModelCreationStarted()
    {
        CreatingEnergyModel = true;
        CalculationStatus = ElroRia.Properties.Resources.CalcProgress_EnergyModelCreation;
    }

    private void EnergyModelCreated(EnergyAnalysisDetailModel eadm)
    {
        CreatingEnergyModel = false;
    }

    private void BuildingExportStarted()
    {
        ExportingBuilding = true;
        CalculationStatus = ElroRia.Properties.Resources.CalcProgress_BuildingExporting;
        // Energy model creation does not advance the step counter; only the export and solar load
        // start handlers do.
        CurrentCalculationStep += 1;
    }

    private void BuildingExportProgressChanged(double progress)
    {
        ExportingBuildingProgress = progress;
    }

    private void BuildingExported(bool success)
    {
        ExportingBuilding = false;
    }

    private void SolarLoadCalculationStarted(int solarLoadsCount)
    {
        CalculatingSolarLoads = true;
        CalculationStatus = ElroRia.Properties.Resources.CalcProgress_CalcSolarData;
        CurrentCalculationStep += 1;
    }

    private void SolarLoadCalculationProgressChanged(double progress)
    {
        CalculatingSolarLoadsProgress = progress;
    }

    private void SolarLoadsCalculationDone(List<SolarLoadModel> solarLoads, List<SunPointObject> sunPositions)
    {
        CalculatingSolarLoads = false;
    }

    protected override void Unload()
    {
        // Removes exactly the handlers added in Load, before the base cleanup runs.
        var c = _buildingCalculator as BuildingCalculator;

        c.EnergyModelCreationStart -= EnergyModelCreationStarted;
        c.EnergyModelCreated -= EnergyModelCreated;
        c.BuildingExportStarted -= BuildingExportStarted;
        c.BuildingExportProgressChanged -= BuildingExportProgressChanged;
        c.BuildingExported -= BuildingExported;
        c.SolarLoadsCalculationStarted -= SolarLoadCalculationStarted;
        c.SolarLoadsCalculationProgressChanged -= SolarLoadCalculationProgressChanged;
        c.SolarLoadsCalculationDone -= SolarLoadsCalculationDone;

        base.Unload();
    }
    #endregion
}
