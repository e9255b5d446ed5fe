/*
 * Checks the extension that turns Revit internal values into the model's metric units; the third
 * argument of each Assert.Equal is the number of decimal places compared.
 */
using DorneVex.UI.Enums;
using DorneVex.UI.Utils;
using Xunit;

namespace Tests.DorneVex;

public class UiUnitTests
{
    [Fact]
    public void ConvertsRevitInternalUnitsToTheModelsMetricUnits()
    {
        Assert.Equal(3.048, 10.0.ConvertFromInternalUnits(RevitUnitType.Inch), 9);
        Assert.Equal(9.290304, 100.0.ConvertFromInternalUnits(RevitUnitType.SquareFeet), 9);
        Assert.Equal(0.028316846592, 1.0.ConvertFromInternalUnits(RevitUnitType.CubicFeet), 12);
    }
}
