using System;
using System.Globalization;
using System.Windows.Data;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// <see cref="IValueConverter"/> that converts a <see cref="FileInfo"/> into the localized name
    /// of the link it is shared by: a public link while one is enabled, otherwise the team link.
    /// </summary>
    [ValueConversion(typeof(FileInfo), typeof(string))]
    public class FileLinkStatusConverter : IValueConverter
    {
        readonly LocalizedStrings localizedStrings;

        public FileLinkStatusConverter(LocalizedStrings localizedStrings)
        {
            this.localizedStrings = localizedStrings;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileInfo = value as FileInfo;
            if (fileInfo == null)
            {
                return null;
            }

            return fileInfo.IsPublicLink && fileInfo.PublicLink != null && !fileInfo.PublicLink.IsDisabled
                ? localizedStrings.FileInformationView_Status_PublicLink_Text
                : localizedStrings.FileInformationView_Status_TeamLink_Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
