/*
 * One-way converter that shows the SHGC value at angle 0 from a List<Shgc>. Null, a value of
 * another type, or an empty list gives 0. A non-empty list must contain an entry with angle 0,
 * because First throws otherwise.
 */
using DorneVex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace GlassDatabase.tools.converters
{
    public class SolarHeatGainCoeffConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            List<Shgc> list = value as List<Shgc>;
            if (list != null && list.Any())
            {
                return list.First(i=>i.angle==0).value;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
