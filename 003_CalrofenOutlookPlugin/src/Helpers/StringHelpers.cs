using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Calrofen.OutlookPlugin.Helpers
{
    public static class StringHelpers
    {
        private static readonly string[] ByteUnits = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Size in the largest binary unit that keeps the number at least 1, with up to two
        /// decimals in the current culture: 1536 gives "1.5 KB".
        /// </summary>
        public static string ToReadableBytesString(this long bytes)
        {
            return ToReadableBytesString(bytes, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// As ToReadableBytesString, in the invariant culture, for logs.
        /// </summary>
        public static string ToReadableBytesStringInvariant(this long bytes)
        {
            return ToReadableBytesString(bytes, CultureInfo.InvariantCulture);
        }

        public static bool Contains(string source, string value, StringComparison comparison)
        {
            return source != null && source.IndexOf(value, comparison) >= 0;
        }

        /// <summary>
        /// Replaces every occurrence of value, matched without regard to case.
        /// </summary>
        public static string ReplaceIgnoreCase(this string source, string value, string newValue)
        {
            return Regex.Replace(source, Regex.Escape(value), match => newValue, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        private static string ToReadableBytesString(long bytes, IFormatProvider formatProvider)
        {
            double size = bytes;
            var unit = 0;
            while (Math.Abs(size) >= 1024 && unit < ByteUnits.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            return size.ToString("0.##", formatProvider) + " " + ByteUnits[unit];
        }
    }

    /// <summary>
    /// Converts between the megabytes users enter and the bytes the server takes.
    /// </summary>
    public static class FileSize
    {
        private const double BytesPerMegaByte = 1024 * 1024;

        public static long ToBytes(double megaBytes)
        {
            return (long)(megaBytes * BytesPerMegaByte);
        }

        public static double ToMegaBytes(long bytes)
        {
            return bytes / BytesPerMegaByte;
        }
    }
}
