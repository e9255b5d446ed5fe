namespace DorneVex.Utils;

/// <summary>
/// The conversions of <see cref="FPConvert.Convert"/>.
/// </summary>
public enum FPConvertEnum
{
    /// <summary>Imperial R-value of a wall, roof or floor (ft²·°F·h/Btu) to metric U-value (W/m²K).</summary>
    UvalueImp,
    /// <summary>Imperial U-value of glass (Btu/h·ft²·°F) to metric U-value (W/m²K).</summary>
    UvalueGlassImp,
    /// <summary>Metric U-value (W/m²K) to imperial R-value (ft²·°F·h/Btu).</summary>
    UValue_SquareMeters_K_to_SquareFeet_F_h,
    /// <summary>W/m²K to Btu/h·ft²·°F.</summary>
    CoefLow,
    /// <summary>Btu/h·ft²·°F to W/m²K.</summary>
    CoefHigh
}
