using System;
using System.Globalization;
using System.Windows.Data;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// <see cref="IValueConverter"/> that shows a server time (UTC) as local date and short time in
    /// the view's culture; no value gives null.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime dateTime ? dateTime.ToLocalTime().ToString("g", culture) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
