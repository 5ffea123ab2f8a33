/*
 * A settings page that edits the stored public share options through a PublicShareOptionViewModel.
 * It subscribes to the event aggregator in the constructor and unsubscribes only when it is
 * deactivated with close. Settings load once on initialization, and ShouldSave is cleared on every
 * activation. The option model saves only if ShouldSave is set when the page is closed.
 */
using Caliburn.Micro;
using NLog;
using System.Threading;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class SettingsPublicShareViewModel : SettingsBaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Also returned as Name, the identifier of this page.
        /// </summary>
        private const string FormId = "PublicShare";

        private readonly IEventAggregator events;

        private PublicShareOptionViewModel publicShareOptionModel;
        private string titleName;

        private string menuImageName;

        public override string Name { get; } = FormId;

        public SettingsPublicShareViewModel(IViewModelComposite composite, PublicShareOptionViewModel publicShareModel, IEventAggregator events)
            : base(composite)
        {
            this.events = events;
            this.events.SubscribeOnPublishedThread(this);

            this.publicShareOptionModel = publicShareModel;
            this.titleName = composite.LocalizedStrings.PublicShareOptionView_Title;
            this.menuImageName = composite.BrandingImages.GetSettingsViewUploadAttachmentsTitleIcon();
        }

        public PublicShareOptionViewModel PublicShareOptionModel
        {
            get { return publicShareOptionModel; }
            set
            {
                // Equal values return early, so no change notification is raised. TitleName and
                // MenuImageName follow the same pattern.
                if (value == publicShareOptionModel) return;
                publicShareOptionModel = value;
                NotifyOfPropertyChange(() => PublicShareOptionModel);
            }
        }

        public override string DisplayName
        {
            get { return this.LocalizedStrings.PublicLinkSettingsView_Edit_Title; }
            set { }
        }

        /// <summary>
        /// Blocks saving only when automatic attachment upload and access-count expiry are both on
        /// and the count is invalid. For example, with upload off, an invalid count still returns
        /// true.
        /// </summary>
        public override bool CanSaveSettings
        {
            get
            {
                var isAccessCountValid = publicShareOptionModel.IsAutoExpireAccessCountAllowed && publicShareOptionModel.AccessCountIsValid();

                return (!publicShareOptionModel.IsAutomaticAttachmentUploadAllowed || !publicShareOptionModel.IsAutoExpireAccessCountAllowed) || isAccessCountValid;
            }
        }

        public override string TitleName
        {
            get { return titleName; }
            set
            {
                if (value == titleName) return;
                titleName = value;
                NotifyOfPropertyChange(() => TitleName);
            }
        }

        public override string MenuImageName
        {
            get { return menuImageName; }
            set
            {
                if (value == menuImageName) return;
                menuImageName = value;
                NotifyOfPropertyChange(() => MenuImageName);
            }
        }

        public void SaveSettings()
        {
            PublicShareOptionModel.SaveSettings();
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Passes true here, whereas PublicShareSettingsWrapViewModel's constructor passes
            // false.
            LoadSettings();
            Log.Debug("SettingsPublicLinkView is initialized.");
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // ShouldSave must be set again after each activation for a later close to save.
            ShouldSave = false;
            Log.Debug("SettingsPublicLinkView is activated.");
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Saving happens before the base deactivation runs. A deactivation without close never
            // saves.
            if (ShouldSave && close)
            {
                SaveSettings();
            }

            await base.OnDeactivateAsync(close, cancellationToken);

            // Unsubscribing only on close keeps the page receiving events while it is merely
            // deactivated.
            if (close)
            {
                events.Unsubscribe(this);
            }
            Log.Debug("SettingsPublicLinkView is deactivated.");
        }

        private void LoadSettings()
        {
            PublicShareOptionModel.LoadSettings(true);
        }
    }
}
