/*
 * Binding converter that picks a status icon from a single WarningLevelEnum, or from a list of
 * warnings by using the list's highest level. Red and yellow levels map to the error and
 * exclamation icons. Green maps to an information icon whose colour comes from the converter
 * parameter. Anything else maps to the success icon. Each call creates a new BitmapImage from a
 * pack URI into the DorneVex assembly.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;


namespace ElroRia.Utils.Converters
{
    public class ElementWarningIconConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
        CultureInfo culture)
        {
            var valueCast = value;
            if (valueCast is WarningLevelEnum warningLevel)
            {
                return WarningLevelToimage(warningLevel, parameter);
            }
            else if(valueCast is List<WarningItemObjectBase> list && list.Any())
            {
                // Max compares the enum values, so the warning with the largest underlying level
                // decides the icon. An empty list skips this branch.
                return WarningLevelToimage(list.Max(i => i.WarningLevel),parameter);
            }

            // Null, an empty list or a value of any other type all fall through to the success
            // icon.
            return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/successIcon.png"));

        }

        private BitmapImage WarningLevelToimage(WarningLevelEnum warningLevel, object parameter)
        {
            switch (warningLevel)
            {
                case WarningLevelEnum.RedWarning:
                    return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/errorIcon.png"));
                case WarningLevelEnum.YellowWarning:
                    return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/exclamationIcon.png"));
                case WarningLevelEnum.GreenWarning:
                    // The parameter is parsed as an ElementInformationEnum name. Null or
                    // unparseable text skips the colour switch.
                    if(System.Enum.TryParse(parameter?.ToString(), out ElementInformationEnum colorParameter))
                    {
                        switch (colorParameter)
                        {
                            case ElementInformationEnum.White:
                                return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/informationIcon_white.png"));
                            case ElementInformationEnum.Blue:
                                return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/informationIcon_blue.png"));
                            case ElementInformationEnum.Gray:
                                return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/informationIcon_gray.png"));

                        } 
                    }
                    // Blue is the default when parsing fails or when the parsed value is not
                    // White, Blue or Gray.
                    return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/informationIcon_blue.png"));

                // Any level other than red, yellow or green shows the success icon.
                default:
                    return new BitmapImage(new System.Uri("pack://application:,,,/DorneVex;component/Images/successIcon.png"));
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
