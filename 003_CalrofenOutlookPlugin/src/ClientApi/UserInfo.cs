using Newtonsoft.Json;

namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// A user of the account, as user:list returns it.
    /// </summary>
    [JsonObject]
    public class UserInfo
    {
        [JsonProperty("id")]
        public int UserId { get; set; }

        [JsonProperty("fullname")]
        public string FullName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Guest (Connection) accounts may not upload attachments.
        /// </summary>
        [JsonProperty("teamGuest")]
        public bool TeamGuest { get; set; }
    }

    /// <summary>
    /// Contacts of the partner that supports the user, as outlook:supportinfo returns them.
    /// </summary>
    [JsonObject]
    public class SupportInfo
    {
        [JsonProperty("supportOwnerWebsite")]
        public string SupportOwnerWebsite { get; set; }

        [JsonProperty("supportPartnerEmail")]
        public string SupportPartnerEmail { get; set; }

        [JsonProperty("supportPartnerName")]
        public string SupportPartnerName { get; set; }

        [JsonProperty("supportPartnerPhone")]
        public string SupportPartnerPhone { get; set; }

        [JsonProperty("supportPartnerWebsite")]
        public string SupportPartnerWebsite { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        public SupportInfo Clone()
        {
            return (SupportInfo)MemberwiseClone();
        }

        /// <summary>
        /// Equal when all six values are equal, so a stored copy can be compared with a fetched one.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SupportInfo other &&
                   SupportOwnerWebsite == other.SupportOwnerWebsite &&
                   SupportPartnerEmail == other.SupportPartnerEmail &&
                   SupportPartnerName == other.SupportPartnerName &&
                   SupportPartnerPhone == other.SupportPartnerPhone &&
                   SupportPartnerWebsite == other.SupportPartnerWebsite &&
                   UserId == other.UserId;
        }

        public override int GetHashCode()
        {
            return (SupportPartnerEmail ?? string.Empty).GetHashCode() ^ (UserId ?? string.Empty).GetHashCode();
        }
    }
}
