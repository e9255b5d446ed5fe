/*
 * Maps the program's RevitUnitType values onto Revit UnitTypeId identifiers and passes numbers
 * through Revit's UnitUtils, either between a named unit and Revit's internal units or directly
 * between two named units. Each method is a single switch expression over its arguments, so the
 * calls share no state and need no particular order. Unmapped input does not throw here; it comes
 * back as double.NaN, which callers must test with double.IsNaN because NaN compares unequal to
 * every value, itself included.
 */
using Autodesk.Revit.DB;
using DorneVex_22.Enums;

namespace DorneVex_22.Revit;

/// <summary>
/// The class holds no fields, so its static methods need no setup before use.
/// </summary>
public class RevitConvert2022
{
    /// <summary>
    /// Converts a value stored in Revit's internal units into the requested unit; for example, 1.0
    /// internal length with Meters gives 0.3048, because Revit stores length in feet.
    /// </summary>
    public static double ConvertFromInternalUnits(double res, RevitUnitType unitType) =>
        unitType switch
        {
            RevitUnitType.Meters => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.Meters),
            RevitUnitType.SquareMeters => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.SquareMeters),
            RevitUnitType.SquareFeet => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.SquareFeet),
            RevitUnitType.CubicMeters => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.CubicMeters),
            RevitUnitType.Millimeters => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.Millimeters),
            RevitUnitType.DecimalDegrees => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.Degrees),
            RevitUnitType.Radians => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.Radians),
            RevitUnitType.Percentage => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.Percentage),
            RevitUnitType.WattsPerSquareMeterKelvin => UnitUtils.ConvertFromInternalUnits(res,
                UnitTypeId.WattsPerSquareMeterKelvin),
            RevitUnitType.SquareMeterKelvinsPerWatt => UnitUtils.ConvertFromInternalUnits(res,
                UnitTypeId.SquareMeterKelvinsPerWatt),
            RevitUnitType.BTUPerHourSquareFeetFahrenheit => UnitUtils.ConvertFromInternalUnits(res,
                UnitTypeId.BritishThermalUnitsPerHourSquareFootDegreeFahrenheit),
            RevitUnitType.General => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.General),
            RevitUnitType.Watts => UnitUtils.ConvertFromInternalUnits(res, UnitTypeId.Watts),
            RevitUnitType.HRs_FT2_BTU => UnitUtils.ConvertFromInternalUnits(res,
                UnitTypeId.HourSquareFootDegreesFahrenheitPerBritishThermalUnit),
            _ => double.NaN
        };

    /// <summary>
    /// Inverse of ConvertFromInternalUnits with the same fourteen mapped cases, so a round trip
    /// returns the starting value up to floating-point rounding; for example, 2.0 with SquareMeters
    /// gives about 21.53 internal square feet. Unmapped types again give NaN.
    /// </summary>
    public static double ConvertToInternalUnits(double res, RevitUnitType unitType) =>
        unitType switch
        {
            RevitUnitType.Meters => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.Meters),
            RevitUnitType.SquareMeters => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.SquareMeters),
            RevitUnitType.SquareFeet => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.SquareFeet),
            RevitUnitType.CubicMeters => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.CubicMeters),
            RevitUnitType.Millimeters => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.Millimeters),
            RevitUnitType.DecimalDegrees => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.Degrees),
            RevitUnitType.Radians => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.Radians),
            RevitUnitType.Percentage => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.Percentage),
            RevitUnitType.WattsPerSquareMeterKelvin => UnitUtils.ConvertToInternalUnits(res,
                UnitTypeId.WattsPerSquareMeterKelvin),
            RevitUnitType.SquareMeterKelvinsPerWatt => UnitUtils.ConvertToInternalUnits(res,
                UnitTypeId.SquareMeterKelvinsPerWatt),
            RevitUnitType.BTUPerHourSquareFeetFahrenheit =>
                UnitUtils.ConvertToInternalUnits(res, UnitTypeId.BritishThermalUnitsPerHourSquareFootDegreeFahrenheit),
            RevitUnitType.General => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.General),
            RevitUnitType.Watts => UnitUtils.ConvertToInternalUnits(res, UnitTypeId.Watts),
            RevitUnitType.HRs_FT2_BTU => UnitUtils.ConvertToInternalUnits(res,
                UnitTypeId.HourSquareFootDegreesFahrenheitPerBritishThermalUnit),
            _ => double.NaN
        };

    /// <summary>
    /// Converts directly between two named units without passing through internal units, but only
    /// for the four listed ordered pairs. Order matters: (Meters, Millimeters) turns 2.5 into 2500,
    /// while (Millimeters, Meters) falls to the default and gives NaN, as does a pair of identical
    /// units. DecimalDegrees to Radians turns 180 into about 3.1416.
    /// </summary>
    public static double Convert(double res, RevitUnitType fromUnits, RevitUnitType toUnits) =>
        (fromUnits, toUnits) switch
        {
            (RevitUnitType.Meters, RevitUnitType.Millimeters) => UnitUtils.Convert(res, UnitTypeId.Meters,
                UnitTypeId.Millimeters),
            (RevitUnitType.DecimalDegrees, RevitUnitType.Radians) => UnitUtils.Convert(res,
                UnitTypeId.Degrees,
                UnitTypeId.Radians),
            (RevitUnitType.SquareMeters, RevitUnitType.SquareFeet) => UnitUtils.Convert(res,
                UnitTypeId.SquareMeters,
                UnitTypeId.SquareFeet),
            (RevitUnitType.SquareFeet, RevitUnitType.SquareMeters) => UnitUtils.Convert(res,
                UnitTypeId.SquareFeet,
                UnitTypeId.SquareMeters),
            _ => double.NaN
        };
}
