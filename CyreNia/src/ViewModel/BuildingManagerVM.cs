/*
 * Extends the shared building manager with a local building calculator whose solar-load results
 * are copied into the building manager once a calculation finishes. AnalyzeBuilding attaches a
 * one-shot handler before starting the base analysis. The handler stores the loads and sun points,
 * may clear the shading results, and publishes the manager to the static building data.
 */
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;
using BuildingCalculator = CyreNia.Utils.BuildingAnalyze.BuildingCalculator;
using System.Linq;
using FPCalc = ElroRia.ViewModel.CalculationProgressVM;
using FPMenu = ElroRia.Utils.MenuNavigatorEvents;

namespace CyreNia.ViewModel;

public class BuildingManagerVM : ElroRia.ViewModel.BuildingManagerVM
{
    #region Constructor
    public BuildingManagerVM(BuildingViewer3DVM buildingElements, FPMenu navigatorEvents) : base(buildingElements, navigatorEvents)
    {
        // Created here so that AnalyzeBuilding and the handler can cast _buildingCalculator back
        // to this concrete type.
        _buildingCalculator = new BuildingCalculator(Logger);
    }

    protected override void InitBuildingManagerData()
    {
        base.InitBuildingManagerData();
        CalculationProgress = new CalculationProgressVM();
    }

    public override void AnalyzeBuilding()
    {
        // The handler is attached before the base analysis starts, so a completion raised during
        // that call is still caught.
        var calculator = _buildingCalculator as BuildingCalculator;
        calculator.SolarLoadsCalculationDone += SolarLoadsCalculationDone;

        base.AnalyzeBuilding();
    }

    private void SolarLoadsCalculationDone(System.Collections.Generic.List<SolarLoadModel> solarLoads, System.Collections.Generic.List<SunPointObject> sunPoints)
    {
        var calculator = _buildingCalculator as BuildingCalculator;
        // The handler detaches itself, so each AnalyzeBuilding call gets exactly one callback and
        // repeated runs don't stack handlers.
        calculator.SolarLoadsCalculationDone -= SolarLoadsCalculationDone;

        BuildingManager.SolarLoads = solarLoads;
        BuildingManager.SolarDates = sunPoints;

        // Shading results are cleared only if shading is not being calculated and every wall
        // surface already has a shading percentage.
        if (!CalculateShading)
        {
            if (Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().All(i => i.ShadingPercentage != null))
            {
                ShadingResults = null;
            }
        }

        // A null list from the calculator leaves SolarLoadsAvailable false.
        SolarLoadsAvailable = BuildingManager.SolarLoads != null;

        StaticBuildingData.Building.BuildingManager = BuildingManager;
    }

    #endregion
}
