// Stand-in for the Revit host's API (Autodesk.Revit.DB.Analysis): not Revit itself, only the members this code base calls.
namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisSpace
    {
        /// <summary>Volume of the space in cubic feet (Revit 2023 and later).</summary>
        public double Volume { get; set; }

        /// <summary>The same volume under its name up to Revit 2022.</summary>
        public double AnalyticalVolume => Volume;
    }
}
