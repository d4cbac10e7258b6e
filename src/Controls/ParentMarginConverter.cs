/*
 * Subtracts 20 from a double, but keeps the original value when the result would not be positive.
 */
using System;
using System.Windows.Data;

namespace Starcounter.LogViewer.Controls
{
    [ValueConversion(typeof(double), typeof(double))]
    public class ParentMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var dVal = (double)value;
            var retVal = dVal - 20;
            // 50 gives 30, while 20 and 15 come back unchanged because 0 and -5 are not above 0.
            // ConvertBack always yields null.
            return retVal > 0 ? retVal : dVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
