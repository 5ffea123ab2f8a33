using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// This event contains the partner support information used for the contact-us mail.
    /// </summary>
    public class SettingsContactUsMailEvent
    {
        /// <summary>
        /// Holds the result of Clone rather than the caller's instance, so later changes to the
        /// cache do not reach this event. Null gives null.
        /// </summary>
        public SettingsContactUsMailEvent(SupportInfo supportInfo)
        {
            PartnerSupportInfo = supportInfo?.Clone();
        }

        public SupportInfo PartnerSupportInfo { get; private set; }
    }
}
