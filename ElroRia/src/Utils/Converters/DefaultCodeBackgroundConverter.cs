/*
 * Binding converter that returns a WhiteSmoke brush when the value is a string equal to
 * Resources.DefaultCodeUsage, and White for any other value, including values that are not
 * strings. Converting back is not supported.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using ElroRia.Properties;


namespace ElroRia.Utils.Converters;

public class DefaultCodeBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
    CultureInfo culture)
    {
        return value as string == Resources.DefaultCodeUsage
          ? Brushes.WhiteSmoke : Brushes.White;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
