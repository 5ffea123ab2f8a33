using Calrofen.OutlookPlugin.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// <see cref="IValueConverter"/> that converts a <see cref="FileInfo"/> into its brand icon. The
    /// converter parameter names the <see cref="FileIconSize"/>; Small is used without one.
    /// </summary>
    [ValueConversion(typeof(FileInfo), typeof(ImageSource))]
    public class FileIconConverter : IValueConverter
    {
        readonly IBrandingImages brandingImages;

        public FileIconConverter(IBrandingImages brandingImages)
        {
            this.brandingImages = brandingImages;
        }

        /// <summary>
        /// Projects are folders without a parent folder; they, folders and loading placeholders get
        /// their own icons, files the icon of their extension.
        /// </summary>
        public static string GetImageResourceName(FileInfo fileInfo, FileIconSize size, FileIconState state, IBrandingImages brandingImages)
        {
            if (fileInfo.IsLoadingState)
            {
                state = FileIconState.Loading;
            }

            if (fileInfo.IsFolder)
            {
                return fileInfo.ParentFolderId == FileInfo.NoParentFolderIdValue
                    ? brandingImages.GetIconNameForProject(size, state)
                    : brandingImages.GetIconNameForFolder(size, state);
            }

            string extension = Path.GetExtension(fileInfo.Name ?? string.Empty).TrimStart('.');
            return brandingImages.GetIconNameForExtension(extension, size);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileInfo = value as FileInfo;
            if (fileInfo == null)
            {
                return null;
            }

            FileIconSize size = FileIconSize.Small;
            if (parameter is FileIconSize sizeParameter)
            {
                size = sizeParameter;
            }
            else if (parameter != null)
            {
                Enum.TryParse(parameter.ToString(), true, out size);
            }

            string resourceName = GetImageResourceName(fileInfo, size, FileIconState.Normal, brandingImages);
            return WpfHelpers.GetImageSourceFromResourceName(brandingImages, resourceName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
