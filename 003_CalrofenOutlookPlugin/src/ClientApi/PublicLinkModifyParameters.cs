/*
 * Collects the changes to make to an existing public link and turns them into form fields for the
 * client API. Only FileId and ShareOption are always sent. Every other setting is nullable or a
 * string and is sent only when set, so a request names just the fields that should change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Calrofen.OutlookPlugin.ClientApi
{
    public class PublicLinkModifyParameters
    {
        public long FileId { get; set; }

        public PublicShareOption ShareOption { get; set; }

        public long? SetDurationTime { get; set; }

        public bool? ClearPassword { get; set; }

        public string SetPassword { get; set; }

        public string SetDownloadMode { get; set; }

        public bool? SetUploadEnabled { get; set; }

        public bool? SetDirectLink { get; set; }

        public int? AccessCountExpire { get; set; }

        public long? FileUploadLimit { get; set; }

        public bool? IsPdfDocument { get; set; }

        public bool? IsEmailValidationEnabled { get; set; }

        public bool? IsWatermarkApplied { get; set; }

        /// <summary>
        /// Booleans are written in lowercase and numbers in the invariant culture. Example: FileId
        /// 42, ShareOption Download, SetDurationTime 3600 and nothing else give fileID=42,
        /// shareOption=DOWNLOAD, setDurationTime=3600.
        /// </summary>
        public IDictionary<string, string> ToFormData()
        {
            // If ShareOption has no mapping in ToClientApiValue, the shareOption entry holds null.
            var formData = new Dictionary<string, string>
                           {
                               { "fileID", FileId.ToString(NumberFormatInfo.InvariantInfo) },
                               { "shareOption", ShareOption.ToClientApiValue() }
                           };

            if (SetDirectLink.HasValue)
            {
                // HasValue was checked, so ToString on the nullable itself gives "True" or
                // "False", which is lowercased just like the .Value calls below.
                formData.Add("setDirectLink", SetDirectLink.ToString().ToLowerInvariant());
            }

            // An empty string counts as not set, the same as null.
            if (!string.IsNullOrEmpty(SetDownloadMode))
            {
                formData.Add("setDownloadMode", SetDownloadMode);
            }

            if (SetUploadEnabled.HasValue)
            {
                formData.Add("setUploadEnabled", SetUploadEnabled.ToString().ToLowerInvariant());
            }

            if (ClearPassword.HasValue)
            {
                formData.Add("clearPassword", ClearPassword.Value.ToString().ToLowerInvariant());
            }

            // An empty SetPassword sends nothing; clearing a password is a separate field,
            // ClearPassword.
            if (!string.IsNullOrEmpty(SetPassword))
            {
                formData.Add("setPassword", SetPassword);
            }

            if (SetDurationTime.HasValue)
            {
                formData.Add("setDurationTime", SetDurationTime.Value.ToString(NumberFormatInfo.InvariantInfo));
            }

            if (AccessCountExpire.HasValue)
            {
                formData.Add("accessCountExpire", AccessCountExpire.Value.ToString(NumberFormatInfo.InvariantInfo));
            }

            if (FileUploadLimit.HasValue)
            {
                formData.Add("fileUploadLimit", FileUploadLimit.Value.ToString(NumberFormatInfo.InvariantInfo));
            }

            if (IsPdfDocument.HasValue)
            {
                formData.Add("isPdfDocument", IsPdfDocument.Value.ToString().ToLowerInvariant());
            }

            if (IsEmailValidationEnabled.HasValue)
            {
                formData.Add("isEmailValidationEnabled", IsEmailValidationEnabled.Value.ToString().ToLowerInvariant());
            }

            if (IsWatermarkApplied.HasValue)
            {
                formData.Add("isWatermarkApplied", IsWatermarkApplied.Value.ToString().ToLowerInvariant());
            }

            return formData;
        }
    }
}
