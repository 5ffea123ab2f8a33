using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calrofen.OutlookPlugin.Helpers
{
    public static class WpfHelpers
    {
        /// <summary>
        /// Settings shared by the plugin's windows: the brand's window icon, resizable, with a normal
        /// border; callers then set sizes.
        /// </summary>
        public static WindowsSettings GetDefaultWindowSettings(IBrandingImages brandingImages)
        {
            return new WindowsSettings
            {
                Icon = GetImageSourceFromResourceName(brandingImages, brandingImages.WindowIconResourceName),
                ResizeMode = ResizeMode.CanResize,
                SizeToContent = SizeToContent.Manual,
                WindowStyle = WindowStyle.SingleBorderWindow
            };
        }

        /// <summary>
        /// The decoded image of a brand resource, or null when the brand has none of that name.
        /// </summary>
        public static ImageSource GetImageSourceFromResourceName(IBrandingImages brandingImages, string resourceName)
        {
            using (var stream = brandingImages.GetResourceStream(resourceName))
            {
                // OnLoad decodes at once, so the stream can be closed afterwards.
                return stream == null ? null : BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        /// <summary>
        /// A GDI+ copy of a brand image for Ribbon callbacks, which cannot read the brand's
        /// resources themselves; null when the brand has no resource of that name.
        /// </summary>
        public static Bitmap ToBitmap(string resourceName, IBrandingImages brandingImages)
        {
            using (var stream = brandingImages.GetResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }

                // The copy no longer needs the stream, which GDI+ would otherwise keep reading.
                using (var image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }

    /// <summary>
    /// Window properties for IWindowManager; unset values keep the window's defaults.
    /// </summary>
    public class WindowsSettings
    {
        public double? Height { get; set; }

        public double? Width { get; set; }

        public double? MinHeight { get; set; }

        public double? MinWidth { get; set; }

        public ResizeMode? ResizeMode { get; set; }

        public SizeToContent? SizeToContent { get; set; }

        public WindowStyle? WindowStyle { get; set; }

        public ImageSource Icon { get; set; }

        /// <summary>
        /// The set values by Window property name, the form IWindowManager applies settings in.
        /// </summary>
        public IDictionary<string, object> ToDictionary()
        {
            var settings = new Dictionary<string, object>();
            Add(settings, nameof(Height), Height);
            Add(settings, nameof(Width), Width);
            Add(settings, nameof(MinHeight), MinHeight);
            Add(settings, nameof(MinWidth), MinWidth);
            Add(settings, nameof(ResizeMode), ResizeMode);
            Add(settings, nameof(SizeToContent), SizeToContent);
            Add(settings, nameof(WindowStyle), WindowStyle);
            Add(settings, nameof(Icon), Icon);
            return settings;
        }

        private static void Add(IDictionary<string, object> settings, string name, object value)
        {
            if (value != null)
            {
                settings.Add(name, value);
            }
        }
    }
}
