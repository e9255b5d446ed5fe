namespace DorneVex_22.Enums;

public enum RevitUnitType
{
    Meters,
    Millimeters,
    DecimalDegrees,
    Radians,
    SquareMeters,
    CubicMeters,
    SquareFeet,
    Percentage,
    WattsPerSquareMeterKelvin,
    SquareMeterKelvinsPerWatt,
    BTUPerHourSquareFeetFahrenheit,
    General,
    Watts
}
