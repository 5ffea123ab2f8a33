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
        private static readonly Regex Placeholder = new Regex(@"\{(?<name>[A-Za-z_]\w*)\}", RegexOptions.Compiled);

        /// <summary>
        /// A placeholder names a property of the source. Positional placeholders such as "{0}" and names
        /// the source has no property for stay as they are, so string.Format can still fill the text
        /// afterwards. A null text gives null.
        /// </summary>
        public static string HaackFormat(string format, object source)
        {
            if (format == null)
            {
                return null;
            }

            return Placeholder.Replace(format, match =>
            {
                var property = source?.GetType().GetProperty(match.Groups["name"].Value);
                return property == null ? match.Value : Convert.ToString(property.GetValue(source), CultureInfo.CurrentCulture);
            });
        }
    }
}
