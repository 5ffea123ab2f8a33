using Newtonsoft.Json;

namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// Result of commands that only report success, such as link:disable. A bare boolean
    /// {"result":true} is wrapped into this class by CalrofenClientApi.
    /// </summary>
    [JsonObject]
    public class ClientApiResult
    {
        [JsonProperty("result")]
        public bool Result { get; set; }
    }

    /// <summary>
    /// Result of file:upload and outlook:addattachment: the stored file.
    /// </summary>
    [JsonObject]
    public class UploadFileResult
    {
        [JsonProperty("file")]
        public FileInfo FileInfo { get; set; }
    }
}
