using System.Globalization;
using System.Windows.Data;

namespace DorneVex.Utils.Converters;

/// <summary>
/// Shows a value in the document's units (<see cref="FPConvert.IsMetric"/>) and in the current
/// culture, the units and culture in which the views' code reads typed text back.
/// Bound to one metric value, the parameter says what it is: "Length" (mm, feet in imperial),
/// "SolidUValue" (W/m²K, the R-value of a wall, roof or floor in imperial) or "GlassUValue" (W/m²K,
/// Btu/h·ft²·°F in imperial). Bound to a metric value and its imperial one (a MultiBinding), it
/// shows the one of the document's units, in the parameter's number format when one is given.
/// </summary>
public class DocumentUnitsConverter : IValueConverter, IMultiValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not double metric) return value;

        var shown = FPConvert.IsMetric ? metric : parameter switch
        {
            "Length" => FPConvert.Millimetres_To_Feet(metric),
            "SolidUValue" => FPConvert.Convert(FPConvertEnum.UValue_SquareMeters_K_to_SquareFeet_F_h, metric),
            "GlassUValue" => FPConvert.Convert(FPConvertEnum.CoefLow, metric),
            _ => metric
        };
        // Not the binding's culture (en-US unless ConverterCulture or Language is set): the code
        // parses the text with the current one.
        return shown.ToString(CultureInfo.CurrentCulture);
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        var value = values[FPConvert.IsMetric ? 0 : 1];
        return value is double shown ? shown.ToString(parameter as string, CultureInfo.CurrentCulture) : value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
