/*
 * Exposes a static helper that returns the volume of a Revit energy analysis space.
 */
using Autodesk.Revit.DB.Analysis;

namespace DorneVex2024.Revit
{
    public class ApiUtils2024
    {
        #region 2022+
        public static double GetEnergyAnalysisSpaceVolume(EnergyAnalysisSpace space)
        {
            // Passes the value through unchanged; a null space throws NullReferenceException.
            return space.Volume;
        }

        #endregion 2022+
    }
}
