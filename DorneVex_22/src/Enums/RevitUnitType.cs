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
    Watts,
    HRs_FT2_BTU,

    // Other names the add-ins use for the units above. Lengths entered or shown in the add-ins are millimetres
    // and areas square metres (FT, FEET and SQ_FT too: they convert those to and from Revit's feet and square
    // feet); Imperial is the metres of the building model, which Convert turns into those millimetres.
    Area = SquareMeters,
    SquareMeter = SquareMeters,
    SQ_FT = SquareMeters,
    Length = Millimeters,
    UT_Length = Millimeters,
    LinearDimension = Millimeters,
    Metric = Millimeters,
    FT = Millimeters,
    FEET = Millimeters,
    Imperial = Meters,
    DEG = DecimalDegrees,
    NONE = General,
    BTU_FT2_FTHRF = BTUPerHourSquareFeetFahrenheit
}
