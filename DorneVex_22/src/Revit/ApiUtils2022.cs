/*
 * Reads the analytical volume of a Revit energy analysis space.
 */
using Autodesk.Revit.DB.Analysis;

namespace DorneVex_22.Revit;

public class ApiUtils2022
{
    public static double GetEnergyAnalysisSpaceVolume(EnergyAnalysisSpace space) =>
        space.AnalyticalVolume;
}
