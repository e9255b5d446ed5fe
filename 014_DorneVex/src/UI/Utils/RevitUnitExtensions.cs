using DorneVex.UI.Enums;

namespace DorneVex.UI.Utils;

public static class RevitUnitExtensions
{
    /// <summary>
    /// Converts a value in Revit's internal units (feet, square feet, cubic feet) to the unit.
    /// </summary>
    public static double ConvertFromInternalUnits(this double value, RevitUnitType unit) => unit switch
    {
        RevitUnitType.Inch => value * 12,
        _ => value
    };
}
