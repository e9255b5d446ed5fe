/*
 * Multi-binding converter that turns two bool inputs, hover in values[0] and EPD in values[1],
 * into a foreground brush. When not hovered the result is always white; when hovered, the EPD flag
 * picks one of two hex colours. It is one-way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace GlassDatabase.tools.converters
{
    public class EpdForegroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue appears before a binding resolves and counts as false; any other value
            // must be a bool, or the cast throws.
            bool hover = values[0] != DependencyProperty.UnsetValue && (bool)values[0];
            bool epd = values[1] != DependencyProperty.UnsetValue && (bool)values[1];
            if (!hover)
            {
                return Brushes.White;
            }
            // A new brush is parsed from the hex string on each call.
            var converter = new BrushConverter();
            if (!epd)
            {
                return (Brush)converter.ConvertFromString("#F05555");
            }
            return (Brush)converter.ConvertFromString("#55F055");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
