using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Calrofen.OutlookPlugin.Helpers
{
    /// <summary>
    /// Fills named placeholders from an object's properties: "{ProductName} by {CompanyName}".
    /// </summary>
    public static class HaackFormatter
    {
        private static readonly Regex Placeholder = new Regex(@"\{\{|\}\}|\{(?<name>[A-Za-z_][\w.]*)(?::(?<format>[^{}]*))?\}", RegexOptions.Compiled);

        /// <summary>
        /// A placeholder names a property, or a dotted property path, and may add a format after a
        /// colon: "{Created:yyyy}". Positional placeholders such as "{0}", doubled braces and names
        /// the source has no property for stay as they are, so string.Format can still fill the
        /// text afterwards. A null text gives null.
        /// </summary>
        public static string HaackFormat(string format, object source)
        {
            if (format == null)
            {
                return null;
            }

            return Placeholder.Replace(format, match =>
            {
                var name = match.Groups["name"];
                if (!name.Success)
                {
                    return match.Value;
                }

                object value = source;
                foreach (var propertyName in name.Value.Split('.'))
                {
                    var property = value?.GetType().GetProperty(propertyName);
                    if (property == null)
                    {
                        return match.Value;
                    }

                    value = property.GetValue(value);
                }

                var valueFormat = match.Groups["format"];
                return valueFormat.Success && value is IFormattable formattable
                    ? formattable.ToString(valueFormat.Value, CultureInfo.CurrentCulture)
                    : Convert.ToString(value, CultureInfo.CurrentCulture);
            });
        }
    }
}
