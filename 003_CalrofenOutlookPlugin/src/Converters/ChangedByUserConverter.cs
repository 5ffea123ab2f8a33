using Calrofen.OutlookPlugin.ClientApi;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calrofen.OutlookPlugin.Converters
{
    /// <summary>
    /// Value converter that converts <see cref="FileInfo"/> into changed by user name
    /// using information stored in <see cref="Integration.UserInfoCache"/>.
    /// <para>Convert value takes <see cref="FileInfo"/> as an input parameter.</para>
    /// <para>Value returned from this converter corresponds to <see cref="UserInfo.FullName"/>
    /// field for changed by user.</para>
    /// </summary>
    public class ChangedByUserConverter : IValueConverter
    {
        readonly LocalizedStrings localizedStrings;
        readonly Integration.UserInfoCache userInfoCache;

        public ChangedByUserConverter(
            LocalizedStrings localizedStrings,
            Integration.UserInfoCache userInfoCache)
        {
            this.localizedStrings = localizedStrings;
            this.userInfoCache = userInfoCache;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileInfo = value as FileInfo;
            // Values that are not a FileInfo give null, so the binding shows nothing.
            if (fileInfo == null)
            {
                return null;
            }

            var changedByUserInfo = userInfoCache.GetUserInfo(fileInfo.ChangedByUserId);
            // Unknown ids, and an empty cache before the user list loads, both show a localized
            // placeholder.
            if (changedByUserInfo == null)
            {
                return localizedStrings.FileInformationView_ChangedBy_MissingUserInfo_Text;
            }

            return changedByUserInfo.FullName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
