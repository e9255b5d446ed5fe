using DorneVex.UI.Enums;

namespace DorneVex.UI.Utils;

public static class RevitUnitExtensions
{
    /// <summary>
    /// Converts a value in Revit's internal units (feet, square feet, cubic feet) to the metric unit the building
    /// model keeps for that kind: metres for Inch (a length), square metres for SquareFeet, cubic metres for CubicFeet.
    /// </summary>
    public static double ConvertFromInternalUnits(this double value, RevitUnitType unit) => unit switch
    {
        RevitUnitType.Inch => value * 0.3048,
        RevitUnitType.SquareFeet => value * 0.3048 * 0.3048,
        RevitUnitType.CubicFeet => value * 0.3048 * 0.3048 * 0.3048,
        _ => value
    };
}
