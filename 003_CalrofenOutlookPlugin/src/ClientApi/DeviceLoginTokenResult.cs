/*
 * Json.NET model of a device-login reply, holding only the string read from "token".
 */
using Newtonsoft.Json;

namespace Calrofen.OutlookPlugin.ClientApi
{
    [JsonObject]
    public class DeviceLoginTokenResult
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
