/*
 * Backs the Help page of the settings panel. It shows a help center entry and a contact section
 * filled from the partner support information, and it opens web pages or publishes a mail event
 * when the user clicks. Each activation reads SupportInfo from a SupportInfoCache resolved through
 * IoC. Assigning that value refills the description, phone, mail and website fields, whose setters
 * in turn raise the matching visibility flags. IsUserAuthenticated is derived from the same info
 * and drives CanContactUs. The event aggregator subscription made in the constructor and the
 * cancellation source made at initialization are both released only when the page is deactivated
 * with close set.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class SettingsHelpViewModel : SettingsBaseViewModel
    {
        private const string FormId = "Help";
        private const string MspUrl = "https://help.example/help/Content/1_GENERAL/Outlook_Plugin.htm";
        private readonly IEventAggregator events;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private string helpCenterTitle;
        private string helpCenterDescription;
        private string contactUsTitle;
        private string contactUsDescription;
        private string contactUsPhone;
        private string contactUsMail;
        private string contactUsUrl;
        private string titleName;
        private string menuImageName;
        private SupportInfo partnerSupportInfo;
        private bool isUserAuthenticated;

        /// <summary>
        /// Fixed texts and icons are set once here. The branding product name goes before the
        /// localized help center title and after the localized help center description.
        /// </summary>
        public SettingsHelpViewModel(IViewModelComposite composite, IEventAggregator eventAggregator) : base(composite)
        {
            Name = FormId;

            this.events = eventAggregator;
            // This subscription pairs with Unsubscribe in OnDeactivateAsync when close is true, so
            // a view model deactivated without closing stays subscribed.
            events.SubscribeOnPublishedThread(this);

            // Set titles and icons for menu and panel
            this.titleName = composite.LocalizedStrings.SettingsHelpView_Title;
            this.menuImageName = composite.BrandingImages.GetSettingsViewHelpTitleIcon();

            HelpCenterTitle = Branding.ServiceProductName + " " + LocalizedStrings.SettingsHelpView_Title_HelpCenter;
            HelpCenterDescription = LocalizedStrings.SettingsHelpView_Description_HelpCenter + " " + Branding.ServiceProductName;

            // The null fallback keeps the bound title an empty string when the localized resource
            // yields null.
            ContactUsTitle = LocalizedStrings.SettingsHelpView_Title_ContactUs ?? "";

            ContactUsPhoneImageName = BrandingImages.GetSettingsHelpPhoneIcon();
            ContactUsMailImageName = BrandingImages.GetSettingsHelpLetterIcon();
            ContactUsUrlImageName = BrandingImages.GetSettingsHelpGlobeIcon();
            HelpCenterImageName = BrandingImages.GetSettingsHelpLightBulbIcon();
            ContactUsImageName = BrandingImages.GetSettingsHelpQuestionIcon();
        }

        public string HelpCenterTitle
        {
            get => this.helpCenterTitle;
            set
            {
                if (value == this.helpCenterTitle) return;
                this.helpCenterTitle = value;
                NotifyOfPropertyChange(() => HelpCenterTitle);
            }
        }

        public string HelpCenterDescription
        {
            get => this.helpCenterDescription;
            set
            {
                if (value == this.helpCenterDescription) return;
                this.helpCenterDescription = value;
                NotifyOfPropertyChange(() => HelpCenterDescription);
            }
        }

        public string ContactUsTitle
        {
            get => this.contactUsTitle;
            set
            {
                if (value == this.contactUsTitle) return;
                this.contactUsTitle = value;
                NotifyOfPropertyChange(() => ContactUsTitle);
            }
        }

        public string ContactUsDescription
        {
            get => this.contactUsDescription;
            set
            {
                if (value == this.contactUsDescription) return;
                this.contactUsDescription = value;
                NotifyOfPropertyChange(() => ContactUsDescription);
            }
        }

        public string ContactUsPhone
        {
            get => this.contactUsPhone;
            set
            {
                if (value == this.contactUsPhone) return;
                this.contactUsPhone = value;
                NotifyOfPropertyChange(() => ContactUsPhone);
                NotifyOfPropertyChange(() => IsContactUsPhoneVisible);
            }
        }

        public string ContactUsMail
        {
            get => this.contactUsMail;
            set
            {
                if (value == this.contactUsMail) return;
                this.contactUsMail = value;
                NotifyOfPropertyChange(() => ContactUsMail);
                NotifyOfPropertyChange(() => IsContactUsMailVisible);
            }
        }

        public string ContactUsUrl
        {
            get => this.contactUsUrl;
            set
            {
                if (value == this.contactUsUrl) return;
                this.contactUsUrl = value;
                NotifyOfPropertyChange(() => ContactUsUrl);
                NotifyOfPropertyChange(() => IsContactUsUrlVisible);
            }
        }

        public string ContactUsPhoneImageName { get; set; }

        public string ContactUsMailImageName { get; set; }

        public string ContactUsUrlImageName { get; set; }

        public string HelpCenterImageName { get; set; }

        public string ContactUsImageName { get; set; }

        /// <summary>
        /// Assigning an unchanged value raises nothing. A real change raises both CanContactUs and
        /// IsUserAuthenticated, so the contact action's enabled state follows the flag.
        /// </summary>
        public bool IsUserAuthenticated
        {
            get => this.isUserAuthenticated;
            set
            {
                if (value == this.isUserAuthenticated) return;
                this.isUserAuthenticated = value;
                NotifyOfPropertyChange(() => CanContactUs);
                NotifyOfPropertyChange(() => IsUserAuthenticated);
            }
        }

        /// <summary>
        /// Caliburn.Micro uses a Can-prefixed property as the guard of the action with the same
        /// name, so this enables or disables ContactUs.
        /// </summary>
        public bool CanContactUs => IsUserAuthenticated;

        /// <summary>
        /// The three visibility flags are computed; the setters of phone, mail and address raise
        /// them.
        /// </summary>
        public bool IsContactUsPhoneVisible => !string.IsNullOrWhiteSpace(ContactUsPhone);

        public bool IsContactUsMailVisible => !string.IsNullOrWhiteSpace(ContactUsMail);

        public bool IsContactUsUrlVisible => !string.IsNullOrWhiteSpace(ContactUsUrl);

        public override string Name { get; }

        public override string TitleName
        {
            get => titleName;
            set
            {
                if (value == titleName) return;
                titleName = value;
                NotifyOfPropertyChange(() => TitleName);
            }
        }

        public override string MenuImageName
        {
            get => menuImageName;
            set
            {
                if (value == menuImageName) return;
                menuImageName = value;
                NotifyOfPropertyChange(() => MenuImageName);
            }
        }

        /// <summary>
        /// OnInitializeAsync creates this source, and OnDeactivateAsync with close set cancels and
        /// disposes it, so a close expects initialization to have run first.
        /// </summary>
        private CancellationTokenSource CancellationToken { get; set; }

        /// <summary>
        /// The setter refreshes the contact fields through PartnerSupportInfoChanged before
        /// announcing itself. It does nothing when the new value equals the old one under ==, so
        /// reassigning the same cached instance on re-activation leaves the fields as they are.
        /// </summary>
        private SupportInfo PartnerSupportInfo
        {
            get => partnerSupportInfo;
            set
            {
                if (value == partnerSupportInfo) return;
                partnerSupportInfo = value;
                PartnerSupportInfoChanged();
                NotifyOfPropertyChange(() => PartnerSupportInfo);
            }
        }

        /// <summary>
        /// Opens the fixed help center address held in MspUrl through NavigateTo.
        /// </summary>
        public void HelpCenter()
        {
            NavigateTo(MspUrl);
        }

        /// <summary>
        /// ContactUsUrl holds the partner website or, if that is blank, the owner website. A blank
        /// value is logged and nothing opens.
        /// </summary>
        public void PartnerWebsiteUrl()
        {
            NavigateTo(ContactUsUrl);
        }

        /// <summary>
        /// The mail link does not open a mail client itself; it takes the same event path as
        /// ContactUs.
        /// </summary>
        public void PartnerMailAddress()
        {
            ContactUs();
        }

        /// <summary>
        /// Publishing is skipped with an error log when no subscriber handles
        /// SettingsContactUsMailEvent. Otherwise the current PartnerSupportInfo, which may be null,
        /// travels with the event to the UI thread.
        /// </summary>
        public void ContactUs()
        {
            if (!events.HandlerExistsFor(typeof(SettingsContactUsMailEvent)))
            {
                Log.Error("No handler for SettingsContactUsMailEvent is subscribed.");
                return;
            }

            events.PublishOnUIThreadAsync(new SettingsContactUsMailEvent(PartnerSupportInfo));
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            CancellationToken = new CancellationTokenSource();
        }

        /// <summary>
        /// Support info is reloaded on every activation, so the contact details and the
        /// authenticated flag follow the cache each time the page is shown.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            await GetLoginInformationAsync();
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            // Only a real close releases the token source and the subscription. A plain
            // deactivation keeps both for the next activation.
            if (close)
            {
                // Request to stop operations.
                CancellationToken.Cancel();
                CancellationToken.Dispose();

                events.Unsubscribe(this);
            }
        }

        /// <summary>
        /// Failures never throw. A value that is not an http or https address, or a failing
        /// Process.Start, ends in an error log only.
        /// </summary>
        private void NavigateTo(string url)
        {
            if (!TryGetWebUri(url, out var uri))
            {
                Log.Error($"Navigate to '{url}' has failed: not a web address.");
                return;
            }

            try
            {
                // AbsoluteUri is passed so that a value given without a scheme starts with the
                // http prefix added by TryGetWebUri.
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Navigate to '{url}' has failed.");
            }
        }

        private static bool TryGetWebUri(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(url))
                return false;

            var text = url.Trim();
            if (!Uri.TryCreate(text, UriKind.Absolute, out uri) &&
                !Uri.TryCreate(Uri.UriSchemeHttp + Uri.SchemeDelimiter + text, UriKind.Absolute, out uri))
                return false;

            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }

        /// <summary>
        /// A null PartnerSupportInfo from the cache, such as after a logout, empties the contact
        /// fields.
        /// </summary>
        private void PartnerSupportInfoChanged()
        {
            // With null info the description keeps the localized prefix followed by a trailing
            // space. Phone, mail and website become null, so their rows hide.
            ContactUsDescription = LocalizedStrings.SettingsHelpView_Description_ContactUs_ContactMsp + " " +
                                PartnerSupportInfo?.SupportPartnerName;

            ContactUsPhone = PartnerSupportInfo?.SupportPartnerPhone;

            ContactUsMail = PartnerSupportInfo?.SupportPartnerEmail;

            // The partner website wins whenever it is non-blank, and only otherwise does the owner
            // website serve as the fallback.
            if (!string.IsNullOrWhiteSpace(PartnerSupportInfo?.SupportPartnerWebsite))
                ContactUsUrl = PartnerSupportInfo.SupportPartnerWebsite;
            else
                ContactUsUrl = PartnerSupportInfo?.SupportOwnerWebsite;
        }

        private async Task GetLoginInformationAsync()
        {
            // The cache is looked up from the container on each call rather than passed to the
            // constructor.
            var supportInfoCache = IoC.Get<SupportInfoCache>();
            // ConfigureAwait(false) lets the assignments below, and the property notifications
            // they raise, continue on whichever thread completes the cache task.
            PartnerSupportInfo = await supportInfoCache.GetSupportInfoAsync().ConfigureAwait(false);

            // For example, info with partner email "a@b" gives true. Info with a blank email, or
            // no info at all, gives false, which also disables ContactUs through CanContactUs.
            IsUserAuthenticated = PartnerSupportInfo != null && !string.IsNullOrWhiteSpace(PartnerSupportInfo.SupportPartnerEmail);
        }
    }
}
