/*
 * Maps an update outcome to a status icon for WPF binding: success shows the OK image, not-in-file
 * the warning image and cannot-update the error image. The conversion is one-way.
 */
using Common_Revit.Enums;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Common_Revit.Converters
{
    public class UpdateStatusImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing assumes the bound value is an UpdateRevitEnum, so null or another type
            // throws here. Aliases share values, so NoChange, for example, shows the warning
            // image.
            var val = (UpdateRevitEnum)value;
            switch (val)
            {
                case UpdateRevitEnum.Success:
                    return new BitmapImage(
                        new Uri("pack://application:,,,/Common_Revit;component/Images/status-OK.png"));
                case UpdateRevitEnum.NotInFile:
                    return new BitmapImage(
                        new Uri("pack://application:,,,/Common_Revit;component/Images/status-WARNING.png"));
                case UpdateRevitEnum.CanNotUpdate:
                    return new BitmapImage(
                        new Uri("pack://application:,,,/Common_Revit;component/Images/status-ERROR.png"));

            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
