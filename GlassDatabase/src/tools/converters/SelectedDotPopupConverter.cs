/*
 * Multi-binding converter that picks a dot's colour from values[0] and values[1], both
 * DotChartObject, and an EPD flag in values[2]. The checks run in order: fewer than three values,
 * then EPD true, then a missing object, then the GlassModel _id comparison. Only when both dots
 * refer to the same _id is the result orange.
 */
using GlassDatabase.tools.objects;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DorneVex.Model;

namespace GlassDatabase.tools.converters
{
    public class SelectedDotPopupConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 3)
            {
                return new SolidColorBrush(Color.FromRgb(0, 178, 216));
            }
            DotChartObject obj1 = values[0] as DotChartObject;
            DotChartObject obj2 = values[1] as DotChartObject;

            // A non-bool value, including UnsetValue, counts as false.
            bool isEpd = values[2] is bool && (bool)values[2];
            // This check comes before the id comparison, so an EPD dot never turns orange.
            if (isEpd)
            {
                return new SolidColorBrush(Color.FromRgb(240, 85, 85));
            }
            if (obj1 == null || obj2 == null)
            {
                return new SolidColorBrush(Color.FromRgb(0, 178, 216));

            }
            // This is the same _id test as DotChartCompare; both Items must be GlassModel
            // instances here.
            if ((obj1.Item as GlassModel)._id != (obj2.Item as GlassModel)._id)
            {
                return new SolidColorBrush(Color.FromRgb(0, 178, 216));
            }
            return Brushes.Orange;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
