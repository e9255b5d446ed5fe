using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorneVex.Utils.Converters;

/// <summary>
/// Turns an image file name (the converter parameter, else the value) into the image in the
/// Images folder of an assembly: DorneVex's, or the assembly of the given target type when that is
/// a project type. The image's ToString() is its pack URI.
/// </summary>
public class LocalImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var imageName = (parameter ?? value)?.ToString();
        if (string.IsNullOrEmpty(imageName)) return null;

        var assemblyName = targetType == null || targetType == typeof(object) || targetType.Assembly == typeof(ImageSource).Assembly
            ? typeof(LocalImageSourceConverter).Assembly.GetName().Name
            : targetType.Assembly.GetName().Name;

        var image = new BitmapImage();
        image.BeginInit();
        // Loaded when first used, so a caller may still test whether the resource exists.
        image.CreateOptions = BitmapCreateOptions.DelayCreation;
        image.UriSource = new Uri($"pack://application:,,,/{assemblyName};component/Images/{imageName}");
        image.EndInit();
        return image;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
