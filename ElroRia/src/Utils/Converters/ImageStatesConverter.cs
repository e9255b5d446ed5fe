/*
 * Binding converter that maps an image path to its hovered or disabled variant in the same folder.
 * A parameter of exactly "hovered" adds _hovered, and any other non-null parameter adds _disabled.
 * A null value or a null parameter gives an empty string.
 */
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace ElroRia.Utils.Converters;

public class ImageStatesConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null || parameter == null)
        {
            return string.Empty;
        }

        var initialFilePath = value.ToString();
        var fileNameWithOutExtension = Path.GetFileNameWithoutExtension(initialFilePath);
        var initialFileName = Path.GetFileName(initialFilePath);
        var path = initialFilePath!.Substring(0, initialFilePath.Length - initialFileName.Length);

        var newFileName = fileNameWithOutExtension + (parameter.ToString() == "hovered" ? "_hovered" : "_disabled");
        var extension = Path.GetExtension(initialFilePath);
        // For example, icons/save.png with parameter hovered gives icons/save_hovered.png.
        var completeNewFileName = path + newFileName + extension;
        return completeNewFileName;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
