namespace DorneVex.Utils;

/// <summary>
/// The unit system shown to the user and the conversions between metric and imperial values.
/// Values are kept in metric; in imperial, walls, roofs and floors show an R-value and glass a U-value.
/// </summary>
public static class FPConvert
{
    /// <summary>W/m²K in one Btu/h·ft²·°F.</summary>
    private const double UFactor = 5.678263;

    /// <summary>W/m² in one Btu/h·ft².</summary>
    private const double HeatGainFactor = 3.154591;

    private const double MillimetresPerFoot = 304.8;

    private const double SquareFeetPerSquareMetre = 10.7639104;

    public static bool IsMetric { get; set; } = true;

    public static double Convert(FPConvertEnum kind, double value)
    {
        switch (kind)
        {
            case FPConvertEnum.UvalueImp:
            case FPConvertEnum.UValue_SquareMeters_K_to_SquareFeet_F_h:
                // U and R are reciprocal: R(imperial) = 5.678263 / U(metric) and back.
                return value <= 0 ? 0 : UFactor / value;
            case FPConvertEnum.UvalueGlassImp:
            case FPConvertEnum.CoefHigh:
                return value * UFactor;
            case FPConvertEnum.CoefLow:
                return value / UFactor;
            default:
                throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
        }
    }

    public static double Feet_To_Millimetres(double feet) => feet * MillimetresPerFoot;

    public static double Millimetres_To_Feet(double millimetres) => millimetres / MillimetresPerFoot;

    /// <summary>W/m² to Btu/h·ft².</summary>
    public static double MetricHeatGain_To_ImperialHeatGain(double wattsPerSquareMetre) => wattsPerSquareMetre / HeatGainFactor;

    public static double SquareMetersToSquareFeet(double squareMetres) => squareMetres * SquareFeetPerSquareMetre;
}
