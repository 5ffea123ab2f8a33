using System;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.Models
{
    /// <summary>
    /// One entry of the link duration list: its localization key and its length in milliseconds,
    /// the unit of the durationTime form field. Entries equal by value, so a newly built custom
    /// entry matches the shared one.
    /// </summary>
    public class PublicLinkDurationModel
    {
        public string DisplayNameLocalizationKey { get; set; }

        public long DurationInMilliseconds { get; set; }

        /// <summary>
        /// For example, one day gives 86,400,000 ms. TimeSpan.MinValue, which marks the custom date
        /// entry, stays a negative value.
        /// </summary>
        public static PublicLinkDurationModel FromTimeSpan(string displayNameLocalizationKey, TimeSpan duration)
        {
            return new PublicLinkDurationModel
            {
                DisplayNameLocalizationKey = displayNameLocalizationKey,
                DurationInMilliseconds = (long)duration.TotalMilliseconds
            };
        }

        public override bool Equals(object obj)
        {
            return obj is PublicLinkDurationModel other &&
                   DurationInMilliseconds == other.DurationInMilliseconds &&
                   DisplayNameLocalizationKey == other.DisplayNameLocalizationKey;
        }

        public override int GetHashCode()
        {
            return DurationInMilliseconds.GetHashCode();
        }
    }

    /// <summary>
    /// One entry of the automatic upload choice list.
    /// </summary>
    public class AutomaticUploadOptionModel
    {
        public string DisplayNameLocalizationKey { get; set; }

        public AutomaticUploadOption AutomaticUploadFeature { get; set; }
    }
}
