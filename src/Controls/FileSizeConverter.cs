/*
 * Formats a long byte count as whole kilobytes; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using System.Windows;

namespace Starcounter.LogViewer.Controls
{
    public class FileSizeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var size = (long)value;
            // Integer division truncates, so 1536 gives "1 kB" and 1023 gives "0 kB"; a value that
            // is not a boxed long throws on the cast.
            return String.Format("{0} kB", (size / 1024));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
