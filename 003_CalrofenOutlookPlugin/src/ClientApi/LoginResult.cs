/*
 * Json.NET model of the server's reply to a login: success flag and result code, session id, user
 * id, linked teams, capability map, and optional URLs and notification text. InterfaceDefinition
 * is typed as object, so Json.NET keeps whatever JSON arrives as a generic token.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Calrofen.OutlookPlugin.ClientApi
{
    [JsonObject]
    public class LoginResult
    {
        [JsonProperty("loginResult")]
        public bool Result { get; set; }

        [JsonProperty("loginResultCode")]
        public string ResultCode { get; set; }

        [JsonProperty("capabilities")]
        public Dictionary<string, string> Capabilities { get; set; }

        [JsonProperty("jsessionid")]
        public string SessionId { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("notificationMessage")]
        public string NotificationMessage { get; set; }

        [JsonProperty("redirect")]
        public string RedirectUrl { get; set; }

        [JsonProperty("userID")]
        public int UserId { get; set; }

        [JsonProperty("teams")]
        public List<LinkedTeam> Teams { get; set; }

        [JsonProperty("interfaceDefinition")]
        public object InterfaceDefinition { get; set; }

        /// <summary>
        /// ExtraInfo and ServerBaseUri have no JsonProperty, so Json.NET binds them only to JSON
        /// members with their own names.
        /// </summary>
        public string ExtraInfo { get; set; }

        public Uri ServerBaseUri { get; set; }

        [JsonProperty("publicLinkViewUrl")]
        public string PublicLinkViewUrl { get; set; }
    }
}
