using DorneVex.UI.Enums;
using DorneVex.UI.Utils;
using Xunit;

namespace Tests.DorneVex;

public class UiUnitTests
{
    [Fact]
    public void ConvertsRevitInternalFeetToInchesAndKeepsSquareFeet()
    {
        Assert.Equal(30.0, 2.5.ConvertFromInternalUnits(RevitUnitType.Inch), 9);
        Assert.Equal(12.5, 12.5.ConvertFromInternalUnits(RevitUnitType.SquareFeet), 9);
    }
}
