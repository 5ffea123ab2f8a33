/*
 * Converts between the PublicShareOption enum and the share option strings of the client API; four
 * options are mapped in both directions.
 */
namespace Calrofen.OutlookPlugin.ClientApi
{
    public static class PublicShareOptionEx
    {
        /// <summary>
        /// Any other enum value returns null, which the form builders then send as it is.
        /// </summary>
        public static string ToClientApiValue(this PublicShareOption shareOption)
        {
            switch (shareOption)
            {
                case PublicShareOption.ViewOnly:
                    return PublicLinkInfo.ShareOptionViewOnly;
                case PublicShareOption.Download:
                    return PublicLinkInfo.ShareOptionDownload;
                case PublicShareOption.ViewDownload:
                    return PublicLinkInfo.ShareOptionViewDownload;
                case PublicShareOption.EditDownloadUpload:
                    return PublicLinkInfo.ShareOptionEditDownloadUpload;
            }

            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Null, unknown text and the other PublicLinkInfo
        /// values such as UPLOAD_ONLY all become ViewDownload, and so does "view_only".
        /// </summary>
        public static PublicShareOption CreatePublicShareOption(string value)
        {
            switch (value)
            {
                case PublicLinkInfo.ShareOptionViewOnly:
                    return PublicShareOption.ViewOnly;
                case PublicLinkInfo.ShareOptionDownload:
                    return PublicShareOption.Download;
                case PublicLinkInfo.ShareOptionViewDownload:
                    return PublicShareOption.ViewDownload;
                case PublicLinkInfo.ShareOptionEditDownloadUpload:
                    return PublicShareOption.EditDownloadUpload;
            }

            return PublicShareOption.ViewDownload;
        }
    }
}
