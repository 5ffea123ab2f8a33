/*
 * Json.NET model of one file or folder entry from the client API, with its id, name, time, size,
 * sharing flags, permissions and optional public link details. The JsonIgnore members exist only
 * on the client: the loading flag, the IsNotFolder shortcut and the downloaded thumbnail.
 * CreateDummyFileInfo and IsDummyFileInfo work as a pair: the first builds a placeholder folder,
 * and the second recognises it by its zero id and zero parent id.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calrofen.OutlookPlugin.ClientApi
{
    public class FileInfo
    {
        /// <summary>
        /// Zero as ParentFolderId means no parent. A missing "parentFolderID" also leaves this
        /// value after deserialising, since long defaults to 0.
        /// </summary>
        public const int NoParentFolderIdValue = 0;

        [JsonProperty("id")]
        public long FileId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("folder")]
        public bool IsFolder { get; set; }

        /// <summary>
        /// The server sends seconds since the Unix epoch; the nullable type lets a null or missing
        /// "time" stay null.
        /// </summary>
        [JsonProperty("time")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime? ModificationDateTime { get; set; }

        [JsonProperty("online")]
        public bool IsOnline { get; set; }

        [JsonProperty("rcID")]
        public long RemoteClientId { get; set; }

        [JsonProperty("size")]
        public long FileSize { get; set; }

        [JsonProperty("filecount")]
        public long FileCount { get; set; }

        [JsonProperty("fileLink")]
        public string FileLink { get; set; }

        [JsonProperty("isPublicLink")]
        public bool IsPublicLink { get; set; }

        [JsonProperty("isLinkable")]
        public bool IsLinkable { get; set; }

        [JsonProperty("isShareable")]
        public bool IsShareable { get; set; }

        [JsonProperty("parentFolderID")]
        public long ParentFolderId { get; set; }

        [JsonProperty("changedByUserName")]
        public string ChangedByUserName { get; set; }

        [JsonProperty("changedByUserId")]
        public int ChangedByUserId { get; set; }

        /// <summary>
        /// This flag is neither read from nor written to JSON; CreateDummyFileInfo sets it to true.
        /// </summary>
        [JsonIgnore]
        public bool IsLoadingState { get; set; }

        [JsonIgnore]
        public bool IsNotFolder => !IsFolder;

        [JsonProperty("publicLinkDetails")]
        public PublicLinkInfo PublicLink { get; set; }

        [JsonProperty("isArchived")]
        public bool IsArchived { get; set; }

        [JsonProperty("thumbnailUrl")]
        public string ThumbnailUrl { get; set; }

        [JsonProperty("publicDownloadableAsPdf")]
        public bool DownloadableAsPdf { get; set; }

        [JsonProperty("canUpload")]
        public bool CanUpload { get; set; }

        [JsonProperty("permissions")]
        public string Permissions { get; set; }

        /// <summary>
        /// The downloaded thumbnail image (an ImageSource); typed as object so the client API's data also loads where
        /// WPF is absent.
        /// </summary>
        [JsonIgnore]
        public object Thumbnail { get; set; }

        /// <summary>
        /// Fields not set here keep their defaults, e.g. size 0, no public link and no permissions.
        /// </summary>
        public static FileInfo CreateDummyFileInfo( string localizedName )
        {
            return new FileInfo
                   {
                       // Normal FileIds counter starts with 1 in db.
                       FileId = 0,

                       IsFolder = true,
                       ParentFolderId = NoParentFolderIdValue,
                       Name = localizedName,
                       IsLoadingState = true
                   };
        }

        /// <summary>
        /// Only id, folder flag and parent id are checked, not Name or IsLoadingState, so any
        /// folder whose id and parent id are both 0 also counts as the placeholder.
        /// </summary>
        public bool IsDummyFileInfo()
        {
            return this.FileId == 0 && this.IsFolder && this.ParentFolderId == NoParentFolderIdValue;
        }
    }
}
