/*
 * Settings for creating a public link for a file, turned into form fields by ToFormData. Unlike
 * PublicLinkModifyParameters, it always sends the download mode, share option, upload flag and
 * direct-link flag. Password, duration, access count, upload limit and the three optional switches
 * are added only when set. The static fields are sentinel values for duration and access count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Calrofen.OutlookPlugin.ClientApi
{
    public class PublicLinkParameters
    {
        /// <summary>
        /// These extreme long values stand apart from real durations. ToFormData does not treat
        /// them specially, so DurationTimeUnlimitedValue is sent as 9223372036854775807.
        /// </summary>
        public static readonly long DurationTimeCustomValue = Int64.MinValue;

        public static readonly long DurationTimeUnlimitedValue = Int64.MaxValue;

        /// <summary>
        /// Passed through AccessCount, which ToFormData writes as accessCountExpire=-1.
        /// </summary>
        public static readonly int UnlimitedAccessCountValue = -1;   // Unlimited downloads.

        public long FileId { get; set; }

        public string Password { get; set; }

        public PublicLinkDownloadMode DownloadMode { get; set; }

        public PublicShareOption ShareOption { get; set; }

        public bool IsUploadEnabled { get; set; }

        public bool IsDirectLink { get; set; }

        public long? DurationTime { get; set; }

        public long? AccessCount { get; set; }

        public long? FileUploadLimit { get; set; }

        public bool? IsPdfDocument { get; set; }

        public bool? IsEmailValidationEnabled { get; set; }

        public bool? IsWatermarkApplied { get; set; }

        internal IDictionary<string, string> ToFormData()
        {
            var formData = new Dictionary<string, string>
                               {
                                   { "fileID", FileId.ToString(NumberFormatInfo.InvariantInfo) },
                               };

            // A null password is left out, but an empty string is sent as an empty password field.
            if (this.Password != null)
            {
                formData.Add("password", Password);
            }

            // DownloadModeToString returns null for an enum value it doesn't map, and that null
            // becomes the field value.
            formData.Add("downloadMode", DownloadModeToString(this.DownloadMode));
            formData.Add("shareOption", this.ShareOption.ToClientApiValue());
            formData.Add("uploadEnabled", this.IsUploadEnabled.ToString().ToLowerInvariant());
            formData.Add("directLink", this.IsDirectLink.ToString().ToLowerInvariant());

            if (this.DurationTime.HasValue)
            {
                formData.Add("durationTime", this.DurationTime.Value.ToString(NumberFormatInfo.InvariantInfo));
            }

            if (this.AccessCount.HasValue)
            {
                // The property is AccessCount, but the form key is accessCountExpire, matching
                // PublicLinkInfo.AccessCountExpire.
                formData.Add("accessCountExpire", this.AccessCount.Value.ToString(NumberFormatInfo.InvariantInfo));
            }

            if (this.FileUploadLimit.HasValue)
            {
                formData.Add("fileUploadLimit", this.FileUploadLimit.Value.ToString(NumberFormatInfo.InvariantInfo));
            }

            if (this.IsPdfDocument.HasValue)
            {
                formData.Add("isPdfDocument", this.IsPdfDocument.Value.ToString().ToLowerInvariant());
            }

            if (this.IsEmailValidationEnabled.HasValue)
            {
                formData.Add("isEmailValidationEnabled", this.IsEmailValidationEnabled.Value.ToString().ToLowerInvariant());
            }

            if (this.IsWatermarkApplied.HasValue)
            {
                formData.Add("isWatermarkApplied", this.IsWatermarkApplied.Value.ToString().ToLowerInvariant());
            }

            return formData;
        }

        /// <summary>
        /// Each known mode maps to the matching PublicLinkInfo constant, e.g.
        /// PortableDocumentFormat gives "pdf". Any other value, such as an undefined cast, yields
        /// null.
        /// </summary>
        public static string DownloadModeToString(PublicLinkDownloadMode mode)
        {
            switch (mode)
            {
                case PublicLinkDownloadMode.None:
                    return PublicLinkInfo.DownloadModeNone;
                case PublicLinkDownloadMode.Original:
                    return PublicLinkInfo.DownloadModeOriginal;
                case PublicLinkDownloadMode.PortableDocumentFormat:
                    return PublicLinkInfo.DownloadModePdf;
            }

            return null;
        }
    }
}
