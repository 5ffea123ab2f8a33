using Calrofen.OutlookPlugin.Helpers;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// <see cref="IValueConverter"/> that gives the downloaded thumbnail of a <see cref="FileInfo"/>,
    /// or its extra large brand icon while there is none.
    /// </summary>
    [ValueConversion(typeof(FileInfo), typeof(ImageSource))]
    public class FileThumbnailConverter : IValueConverter
    {
        readonly IBrandingImages brandingImages;

        public FileThumbnailConverter(IBrandingImages brandingImages)
        {
            this.brandingImages = brandingImages;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileInfo = value as FileInfo;
            if (fileInfo == null)
            {
                return null;
            }

            // A downloaded thumbnail takes precedence; until one is set, the icon stands in.
            if (fileInfo.Thumbnail != null)
            {
                return fileInfo.Thumbnail;
            }

            // This uses the same rules as the list icons, so folders, projects and loading
            // placeholders get their own pictures, only larger.
            string resourceName = FileIconConverter.GetImageResourceName(fileInfo, FileIconSize.ExtraLarge, FileIconState.Normal, brandingImages);
            return WpfHelpers.GetImageSourceFromResourceName(brandingImages, resourceName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
