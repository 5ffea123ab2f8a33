using Calrofen.OutlookPlugin.Helpers;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// <see cref="IValueConverter"/> that converts a size in bytes into readable text, e.g. "1.5 MB".
    /// </summary>
    [ValueConversion(typeof(long), typeof(string))]
    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is long size ? size.ToReadableBytesString() : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
