/*
 * Turns a bound value into a WPF ImageSource. A System.Drawing.Icon is converted directly from its
 * native icon handle, and a string is treated as a resource name and looked up through WpfHelpers
 * with the injected branding images. Any other value, including null, yields null, and converting
 * back always throws.
 */
using Caliburn.Micro;
using Calrofen.OutlookPlugin.Helpers;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// <see cref="IValueConverter"/> implementation that converts resource name to <see cref="ImageSource"/> bitmap.
    /// </summary>
    [ValueConversion(typeof(string), typeof(ImageSource))]
    public class BrandImageConverter : IValueConverter
    {
        /// <summary>
        /// Supplied by the container and used only when the bound value is a string.
        /// </summary>
        readonly IBrandingImages brandingImages;

        public BrandImageConverter(IBrandingImages brandingImages)
        {
            this.brandingImages = brandingImages;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = value as System.Drawing.Icon;
            if (icon != null)
            {
                // Int32Rect.Empty takes the whole icon, and empty size options keep the icon's own
                // size.
                return Imaging.CreateBitmapSourceFromHIcon(
                    icon.Handle,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }

            var resourceName = value as string;
            return resourceName != null ? WpfHelpers.GetImageSourceFromResourceName(brandingImages, resourceName) : null;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="System.NotSupportedException">Not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
