/*
 * Json.NET model of the public share link for one file: link, creation and expiry times, password
 * state, access counts, download mode, upload settings and share option. The string constants are
 * the wire values for downloadMode and shareOption, and PublicLinkParameters and
 * PublicShareOptionEx map their enums onto them.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calrofen.OutlookPlugin.ClientApi
{
    public class PublicLinkInfo
    {
        /// <summary>
        /// These are the values of DownloadMode; PublicLinkParameters.DownloadModeToString produces
        /// exactly these three.
        /// </summary>
        public const string DownloadModeNone = "none";
        public const string DownloadModeOriginal = "original";
        public const string DownloadModePdf = "pdf";

        /// <summary>
        /// These are the values of ShareOption; PublicShareOptionEx maps only VIEW_ONLY, DOWNLOAD,
        /// VIEW_DOWNLOAD and EDIT_DOWNLOAD_UPLOAD to and from its enum.
        /// </summary>
        public const string ShareOptionViewOnly = "VIEW_ONLY";
        public const string ShareOptionUploadOnly = "UPLOAD_ONLY";
        public const string ShareOptionDownload = "DOWNLOAD";
        public const string ShareOptionViewUpload = "VIEW_UPLOAD";
        public const string ShareOptionViewDownload = "VIEW_DOWNLOAD";
        public const string ShareOptionViewDownloadUpload = "VIEW_DOWNLOAD_UPLOAD";
        public const string ShareOptionEditDownloadUpload = "EDIT_DOWNLOAD_UPLOAD";

        [JsonProperty("fileID")]
        public long FileId { get; set; }

        [JsonProperty("fileLink")]
        public string FileLink { get; set; }

        /// <summary>
        /// Read as seconds since the Unix epoch.
        /// </summary>
        [JsonProperty("createTime")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime CreatedDateTime { get; set; }

        [JsonProperty("isDirectLink")]
        public bool IsDirectLink { get; set; }

        [JsonProperty("isPasswordProtected")]
        public bool IsPasswordProtected { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("accessCount")]
        public long AccessCount { get; set; }

        [JsonProperty("accessCountExpire")]
        public long AccessCountExpire { get; set; }
        
        [JsonProperty("downloadMode")]
        public string DownloadMode { get; set; }

        [JsonProperty("uploadEnabled")]
        public bool IsUploadEnabled { get; set; }

        /// <summary>
        /// Nullable, so a missing or null limit stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("fileUploadLimit")]
        public long? FileUploadLimit { get; set; }

        [JsonProperty("expirationTime")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime? ExpirationDateTime { get; set; }        

        [JsonProperty("isDisabled")]
        public bool IsDisabled { get; set; }
                
        [JsonProperty("shareOption")]
        public string ShareOption { get; set; }

        [JsonProperty("emailValidation")]
        public bool IsEmailValidation { get; set; }
    }
}
