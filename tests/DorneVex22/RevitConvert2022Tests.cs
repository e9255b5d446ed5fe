/*
 * Checks the Revit 2022 unit conversions: each internal value converted to a display unit and back
 * must return the starting value within nine decimals. Convert between two display units gives NaN
 * for a pair it does not handle, here millimetres to metres, while metres to millimetres works.
 */
using DorneVex_22.Enums;
using DorneVex_22.Revit;
using Xunit;

namespace Tests.DorneVex22;

public class RevitConvert2022Tests
{
    [Theory]
    [InlineData(10.0, RevitUnitType.Meters, 3.048)]
    [InlineData(1.0, RevitUnitType.Millimeters, 304.8)]
    [InlineData(100.0, RevitUnitType.SquareMeters, 9.290304)]
    [InlineData(1.0, RevitUnitType.CubicMeters, 0.028316846592)]
    [InlineData(Math.PI, RevitUnitType.DecimalDegrees, 180.0)]
    [InlineData(0.25, RevitUnitType.Percentage, 25.0)]
    [InlineData(5.678263337, RevitUnitType.BTUPerHourSquareFeetFahrenheit, 1.0)]
    [InlineData(1.0, RevitUnitType.HRs_FT2_BTU, 5.678263337)]
    [InlineData(10.763910417, RevitUnitType.Watts, 1.0)]
    public void ConvertsFromInternalUnitsAndBack(double internalValue, RevitUnitType unit, double expected)
    {
        var shown = RevitConvert2022.ConvertFromInternalUnits(internalValue, unit);

        Assert.Equal(expected, shown, 9);
        Assert.Equal(internalValue, RevitConvert2022.ConvertToInternalUnits(shown, unit), 9);
    }

    [Fact]
    public void ConvertsBetweenDisplayUnitsAndGivesNaNForAnUnknownPair()
    {
        Assert.Equal(2500.0, RevitConvert2022.Convert(2.5, RevitUnitType.Meters, RevitUnitType.Millimeters), 9);
        Assert.Equal(10.763910417, RevitConvert2022.Convert(1.0, RevitUnitType.SquareMeters, RevitUnitType.SquareFeet), 9);
        Assert.Equal(Math.PI / 2, RevitConvert2022.Convert(90.0, RevitUnitType.DecimalDegrees, RevitUnitType.Radians), 12);
        Assert.True(double.IsNaN(RevitConvert2022.Convert(1.0, RevitUnitType.Millimeters, RevitUnitType.Meters)));
    }
}
