/*
 * Binding converter that turns an image path into a variant path by adding an underscore and the
 * converter parameter before the extension. A null value gives an empty string, and a null
 * parameter returns the value unchanged. Converting back is not supported.
 */
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace ElroRia.Utils.Converters;

public class ChartTabItemImageConverter : IValueConverter
{

    public object Convert(object value, Type targetType, object parameter,
    CultureInfo culture)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (parameter == null)
        {
            return value;
        }

        var valueString = value.ToString();
        var initialFileName = Path.GetFileName(valueString);
        var initialFileNameWithOutExtension = Path.GetFileNameWithoutExtension(valueString);
        var extension = Path.GetExtension(valueString);
        // The folder part is found by removing the file name from the full string, so the result
        // keeps the original directory text.
        var path = valueString.Substring(0, valueString.Length - initialFileName.Length);
        // For example, the value Images/chart.png with parameter 2 gives Images/chart_2.png.
        var completeNewFileName = $"{path}{initialFileNameWithOutExtension}_{parameter}{extension}";
        return completeNewFileName;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
