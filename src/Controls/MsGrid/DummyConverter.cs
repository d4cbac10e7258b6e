/*
 * Identity converter: Convert and ConvertBack both return the value they receive, with no type
 * checks.
 */
using System;
using System.Windows.Data;

namespace Starcounter.LogViewer.Controls.MsGrid
{
    public class DummyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
