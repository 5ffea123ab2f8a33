/*
 * Json.NET model of one entry in a login reply's teams list: its numeric id, name, email, user
 * name, full name and whether it is validated.
 */
using Newtonsoft.Json;

namespace Calrofen.OutlookPlugin.ClientApi
{
    [JsonObject]
    public class LinkedTeam
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("isValidated")]
        public bool IsValidated { get; set; }

        [JsonProperty("fullname")]
        public string FullName { get; set; }
    }
}
