/*
 * Stores the shading flag, raises the start event, then runs glazing percentage, performance and
 * bitmap surface mapping in that order.
 */
using ElroRia.Utils.BuildingAnalyze;
using NLog;

#pragma warning disable CS8618
namespace ValviTro.Utils.BuildingAnalyze;

public class BuildingAnalyzer : ElroRia.Utils.BuildingAnalyze.BuildingAnalyzer
{
    public override void AnalyzeBuilding(bool calculateShading)
    {
        _calculateShading = calculateShading;
        try
        {

            StaticBuildingData.OnBuildingCalculationStarted?.Invoke();

            GetPercentageGlazing();
            GetPerformance();
            MapBitmapSurfaces();
        }
        catch (Exception)
        {
            // An exception in any step ends the run and is reported only as a failed calculation.
            StaticBuildingData.OnBuildingCalculated?.Invoke(false);
        }
    }
}
