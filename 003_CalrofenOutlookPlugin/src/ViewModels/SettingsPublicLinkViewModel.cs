/*
 * Backs the public-link settings page. It holds the link options as change-notifying properties
 * bound to the view, loads them from the plugin configuration resolved through IoC, writes them
 * back as strings when the page closes with ShouldSave set, and builds request objects for
 * creating or modifying a public link. A static constructor builds the shared duration and
 * automatic-upload option lists once. The instance constructor subscribes to the event aggregator
 * and fills defaults, which LoadSettings overrides from stored values at initialization and again
 * before each request is built. Setters cascade into one another, and save validity depends on the
 * access count, which must parse as a positive 32-bit integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Models;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class SettingsPublicLinkViewModel : SettingsBaseViewModel
    {
        /// <summary>
        /// Assigned inside the static constructor at the same moment it is added to Durations; it
        /// is the default selection and the fallback when a stored duration matches no list entry.
        /// </summary>
        internal static readonly PublicLinkDurationModel OneMonthDuration;
        /// <summary>
        /// First entry of FeatureOptions, so InitializeDefaultValues selects it through
        /// FirstOrDefault.
        /// </summary>
        internal static readonly AutomaticUploadOptionModel AskUploadOption;

        private const string FormId = "PublicLink";

        /// <summary>
        /// Returns the form id "PublicLink".
        /// </summary>
        public override string Name { get; } = FormId;

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by every instance. LoadSettings matches stored milliseconds against these entries
        /// by exact equality, so only these six durations can be restored.
        /// </summary>
        private static readonly IList<PublicLinkDurationModel> Durations = new List<PublicLinkDurationModel>();

        private readonly IEventAggregator events;
        
        /// <summary>
        /// Holds Ask, Disabled and Enabled in that order; each instance wraps the list in its own
        /// BindableCollection.
        /// </summary>
        private static readonly IList<AutomaticUploadOptionModel> FeatureOptions;

        /// <summary>
        /// Starts true. LoadSettings and SaveSettings do not read or write it, so it keeps this
        /// value unless the view changes it.
        /// </summary>
        private bool isUploadEnabled = true;

        private string titleName;
        private string menuImageName;
        private bool isWatermarkApplied;
        private bool isPdfDocument;
        private bool isEmailValidationEnabled;
        private bool isAutoExpireAccessCountAllowed;
        private bool isAutoExpireDateAllowed;
        private bool isStandardLink;
        private bool isDirectLink;
        private bool isDownloadEnabled;
        private bool downloadModeOriginal;
        private bool isPasswordProtectedAllowed;
        private bool downloadModePdf;
        private bool isFileUploadLimitEnabled;
        /// <summary>
        /// Null means no limit. When it is set, GetEnableLinkParameters and GetLinkModifyParameters
        /// convert it with FileSize.ToBytes.
        /// </summary>
        private double? fileUploadLimit;

        private string linkPassword;
        /// <summary>
        /// Kept as text for the bound text box and checked by AccessCountIsValid each time it is
        /// used.
        /// </summary>
        private string accessCount;
        private IObservableCollection<PublicLinkDurationModel> durationTime;
        private PublicLinkDurationModel selectedDurationTime;
        private AutomaticUploadOptionModel selectedAutomaticUploadOption;
        private IObservableCollection<AutomaticUploadOptionModel> automaticUploadOptions;
        /// <summary>
        /// Has no public property. It defaults to ViewOnly, is replaced by the stored
        /// "PublicShareOption" integer, and is passed unchanged into both request objects.
        /// </summary>
        private PublicShareOption shareOption;

        static SettingsPublicLinkViewModel()
        {
            Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Day", TimeSpan.FromDays(1)));
            Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Week", TimeSpan.FromDays(7)));
            // The assignment inside Add stores this entry in OneMonthDuration as well as in the
            // list.
            Durations.Add(OneMonthDuration = PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Month", TimeSpan.FromDays(30)));
            Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_2Months", TimeSpan.FromDays(60)));
            Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_6Months", TimeSpan.FromDays(180)));
            Durations.Add(PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_1Year", TimeSpan.FromDays(365)));
          
            FeatureOptions = new List<AutomaticUploadOptionModel>();
            
            AskUploadOption = new AutomaticUploadOptionModel
            {
                DisplayNameLocalizationKey = "SettingsPublicLinkView_AutomaticUploadAttachment_Ask",
                AutomaticUploadFeature = AutomaticUploadOption.Ask
            };
            FeatureOptions.Add(AskUploadOption);
            FeatureOptions.Add(new AutomaticUploadOptionModel
                               {
                                   DisplayNameLocalizationKey = "SettingsPublicLinkView_AutomaticUploadAttachment_Disabled",
                                   AutomaticUploadFeature = AutomaticUploadOption.Disabled
                               });
            FeatureOptions.Add(new AutomaticUploadOptionModel
                               {
                                   DisplayNameLocalizationKey = "SettingsPublicLinkView_AutomaticUploadAttachment_Enabled",
                                   AutomaticUploadFeature = AutomaticUploadOption.Enabled
                               });
        }

        /// <summary>
        /// Configuration is not read here, only defaults are set. The subscription made here is
        /// removed in OnDeactivateAsync when the page closes.
        /// </summary>
        public SettingsPublicLinkViewModel(IViewModelComposite composite,
                                           IEventAggregator events)
            : base(composite)
        {
            this.events = events;
            this.events.SubscribeOnPublishedThread(this);
            InitializeDefaultValues(composite);
        }
        
        /// <summary>
        /// True for Ask and Enabled. SaveSettings writes the link keys only when this is true, and
        /// CanSaveSettings skips access-count checking when it is false.
        /// </summary>
        public bool IsAutomaticAttachmentUploadAllowed => SelectedAutomaticUploadOption.AutomaticUploadFeature != AutomaticUploadOption.Disabled;

        public bool IsAutoExpireAccessCountAllowed
        {
            get { return isAutoExpireAccessCountAllowed; }
            set
            {
                // The equality guard, repeated in every setter, prevents redundant notifications
                // and stops the cascading setters from calling each other without end.
                if (value == isAutoExpireAccessCountAllowed) return;
                isAutoExpireAccessCountAllowed = value;
                NotifyOfPropertyChange(() => IsAutoExpireAccessCountAllowed);
                // Raising AccessCount lets the view re-run ValidateProperty on the count box
                // whenever this checkbox is toggled, and CanSaveSettings is re-evaluated at the
                // same time.
                NotifyOfPropertyChange(() => AccessCount);
                NotifyOfPropertyChange(() => CanSaveSettings);
            }
        }

        public bool IsAutoExpireDateAllowed
        {
            get { return isAutoExpireDateAllowed; }
            set
            {
                if (value == isAutoExpireDateAllowed) return;
                isAutoExpireDateAllowed = value;
                NotifyOfPropertyChange(() => IsAutoExpireDateAllowed);
            }
        }

        public bool IsDirectLink
        {
            get { return isDirectLink; }
            set
            {
                if (value == isDirectLink) return;
                isDirectLink = value;
                // Switching to a direct link forces download on in original mode. Switching it off
                // leaves both values as they are.
                if (IsDirectLink)
                {
                    IsDownloadEnabled = true;
                    DownloadModeOriginal = true;
                }
                NotifyOfPropertyChange(() => IsDirectLink);
                NotifyOfPropertyChange(() => IsDownloadEnabled);
                NotifyOfPropertyChange(() => IsDownloadControlEnabled);
                // Both derived control states depend on this value: IsDownloadControlEnabled
                // directly, and IsDownloadRadioControlEnabled through the download flag it may
                // have just forced on.
                NotifyOfPropertyChange(() => IsDownloadRadioControlEnabled);
            }
        }

        public bool IsDownloadEnabled
        {
            get { return isDownloadEnabled; }
            set
            {
                if (value == isDownloadEnabled) return;
                isDownloadEnabled = value;
                NotifyOfPropertyChange(() => IsDownloadEnabled);
                // IsDownloadRadioControlEnabled mirrors this value, so its binding has to be
                // refreshed here.
                NotifyOfPropertyChange(() => IsDownloadRadioControlEnabled);
            }
        }

        public bool DownloadModeOriginal
        {
            get { return downloadModeOriginal; }
            set
            {
                if (value == downloadModeOriginal) return;
                downloadModeOriginal = value;
                NotifyOfPropertyChange(() => DownloadModeOriginal);
            }
        }

        public bool IsPasswordProtectedAllowed
        {
            get { return isPasswordProtectedAllowed; }
            set
            {
                if (value == isPasswordProtectedAllowed) return;
                isPasswordProtectedAllowed = value;
                NotifyOfPropertyChange(() => IsPasswordProtectedAllowed);
            }
        }

        public bool DownloadModePdf
        {
            get { return downloadModePdf; }
            set
            {
                if (value == downloadModePdf) return;
                downloadModePdf = value;
                NotifyOfPropertyChange(() => DownloadModePdf);
            }
        }

        public bool IsStandardLink
        {
            get { return isStandardLink; }
            set
            {
                if (value == isStandardLink) return;
                isStandardLink = value;
                NotifyOfPropertyChange(() => IsStandardLink);
                NotifyOfPropertyChange(() => IsDownloadControlEnabled);
                NotifyOfPropertyChange(() => IsDownloadRadioControlEnabled);
            }
        }

        public bool IsUploadEnabled
        {
            get { return isUploadEnabled; }
            set
            {
                if (value == isUploadEnabled) return;
                isUploadEnabled = value;
                NotifyOfPropertyChange(() => IsUploadEnabled);
            }
        }

        public bool IsFileUploadLimitEnabled
        {
            get { return isFileUploadLimitEnabled; }
            set
            {
                if (value == isFileUploadLimitEnabled) return;
                isFileUploadLimitEnabled = value;
                NotifyOfPropertyChange(() => IsFileUploadLimitEnabled);
                // Turning the limit off clears the value to null. Turning it on asks the view to
                // focus the limit field. The null assignment does not call back into this setter,
                // because the FileUploadLimit setter acts only on a non-null value.
                if (!isFileUploadLimitEnabled)
                {
                    FileUploadLimit = null;
                }
                else
                {
                    FocusElement(nameof(FileUploadLimit));
                }
            }
        }
        
        public double? FileUploadLimit
        {
            get { return fileUploadLimit; }
            set
            {
                if (value == fileUploadLimit) return;
                fileUploadLimit = value;
                NotifyOfPropertyChange(() => FileUploadLimit);
                // A concrete value switches the flag on. For example, setting 5 while the flag is
                // false stores 5, then sets the flag to true, which focuses the field. The chain
                // stops there because the enabling branch does not touch FileUploadLimit.
                if (value.HasValue)
                {
                    IsFileUploadLimitEnabled = true;
                }
            }
        }

        public bool IsPdfDocument
        {
            get { return isPdfDocument; }
            set
            {
                if (value == isPdfDocument) return;
                isPdfDocument = value;
                NotifyOfPropertyChange(() => IsPdfDocument);
            }
        }

        public bool IsWatermarkApplied
        {
            get { return isWatermarkApplied; }
            set
            {
                if (value == isWatermarkApplied) return;
                isWatermarkApplied = value;
                NotifyOfPropertyChange(() => IsWatermarkApplied);
            }
        }

        public bool IsEmailValidationEnabled
        {
            get { return isEmailValidationEnabled; }
            set
            {
                if (value == isEmailValidationEnabled) return;
                isEmailValidationEnabled = value;
                NotifyOfPropertyChange(() => IsEmailValidationEnabled);
            }
        }

        public string LinkPassword
        {
            get { return linkPassword; }
            set
            {
                if (value == linkPassword) return;
                linkPassword = value;
                NotifyOfPropertyChange(() => LinkPassword);
            }
        }

        public string AccessCount
        {
            get { return accessCount; }
            set
            {
                if (value == accessCount) return;
                accessCount = value;
                NotifyOfPropertyChange(() => AccessCount);
                NotifyOfPropertyChange(() => CanSaveSettings);
            }
        }

        /// <summary>
        /// The download checkbox is locked while a direct link is chosen, since IsDirectLink forces
        /// download on.
        /// </summary>
        public bool IsDownloadControlEnabled => !isDirectLink;

        public bool IsDownloadRadioControlEnabled => IsDownloadEnabled;

        public IObservableCollection<PublicLinkDurationModel> DurationTime
        {
            get { return durationTime; }
            set
            {
                if (value == durationTime) return;
                durationTime = value;
                NotifyOfPropertyChange(() => DurationTime);
            }
        }

        public PublicLinkDurationModel SelectedDurationTime
        {
            get { return selectedDurationTime; }
            set
            {
                // Compares references, so the value must be an entry taken from DurationTime.
                if (value == selectedDurationTime) return;
                selectedDurationTime = value;
                NotifyOfPropertyChange(() => SelectedDurationTime);
            }
        }
        #region AutomaticUploadAttachment

        public IObservableCollection<AutomaticUploadOptionModel> AutomaticUploadOptions
        {
            get { return automaticUploadOptions; }
            set
            {
                if (value == automaticUploadOptions) return;
                automaticUploadOptions = value;
                NotifyOfPropertyChange(() => AutomaticUploadOptions);
            }
        }
        public AutomaticUploadOptionModel SelectedAutomaticUploadOption
        {
            get { return selectedAutomaticUploadOption; }
            set
            {
                if (value == selectedAutomaticUploadOption) return;
                selectedAutomaticUploadOption = value;
                NotifyOfPropertyChange(() => SelectedAutomaticUploadOption);
                NotifyOfPropertyChange(() => IsAutomaticUploadOptionControlsVisible);
                NotifyOfPropertyChange(() => CanSaveSettings);
            }
        }

        /// <summary>
        /// Uses the same test as IsAutomaticAttachmentUploadAllowed, so the option controls are
        /// hidden exactly when the link settings are not saved.
        /// </summary>
        public bool IsAutomaticUploadOptionControlsVisible => SelectedAutomaticUploadOption.AutomaticUploadFeature != AutomaticUploadOption.Disabled;

        #endregion

        public override string DisplayName
        {
            get { return LocalizedStrings.PublicLinkSettingsView_Edit_Title; }
            // Assignments are ignored, so the displayed title is always the localized edit title.
            set { }
        }

        /// <summary>
        /// False only when automatic upload is not Disabled, access-count expiry is on, and the
        /// count is invalid. For example, Ask with expiry on and AccessCount "0" gives false.
        /// Selecting Disabled with the same values gives true.
        /// </summary>
        public override bool CanSaveSettings
        {
            get
            {
                var isAccessCountValid = true;
                if (IsAutoExpireAccessCountAllowed)
                {
                    isAccessCountValid = AccessCountIsValid();
                }

                return (!IsAutomaticAttachmentUploadAllowed || IsAutoExpireAccessCountAllowed == false) || isAccessCountValid;
            }
        }

        public override string TitleName { get { return titleName; }
            set
            {
                if (value == titleName) return;
                titleName = value;
                NotifyOfPropertyChange(() => TitleName);
            }
        }

        public override string MenuImageName { get { return menuImageName; }
            set
            {
                if (value == menuImageName) return;
                menuImageName = value;
                NotifyOfPropertyChange(() => MenuImageName);
            }
        }

        /// <summary>
        /// Set only by LoadSettings, so it stays null until the page has been initialized or a
        /// request has been built. Until then SaveSettings does nothing.
        /// </summary>
        private OutlookPluginConfiguration Config { get; set; }


        public void SaveSettings()
        {
            if (Config == null)
            {
                return;
            }

            // Stores the enum's numeric value and is written even for Disabled. All other keys are
            // written only when upload is not Disabled, so their previously stored values stay as
            // they were.
            Config.SaveConfigurationData("IsAutoUploadEnabled", Convert.ToInt32(SelectedAutomaticUploadOption.AutomaticUploadFeature).ToString());

            if (IsAutomaticAttachmentUploadAllowed)
            {
                Config.SaveConfigurationData("DownloadModeOriginal", Convert.ToInt32(DownloadModeOriginal).ToString());
                Config.SaveConfigurationData("DownloadModePdf", Convert.ToInt32(DownloadModePdf).ToString());
                Config.SaveConfigurationData("IsDownloadEnabled", Convert.ToInt32(IsDownloadEnabled).ToString());

                // An invalid count is saved as flag "0" and an empty AccessCount, so the next
                // LoadSettings finds expiry off and no count.
                Config.SaveConfigurationData("IsAutoExpireAccessCountAllowed", AccessCountIsValid() ? Convert.ToInt32(IsAutoExpireAccessCountAllowed).ToString() : "0");
                Config.SaveConfigurationData("IsAutoExpireDateAllowed", Convert.ToInt32(IsAutoExpireDateAllowed).ToString());

                Config.SaveConfigurationData("IsDirectLink", Convert.ToInt32(IsDirectLink).ToString());
                Config.SaveConfigurationData("IsStandardLink", Convert.ToInt32(IsStandardLink).ToString());
                // Stored in milliseconds, the unit LoadSettings matches against Durations.
                Config.SaveConfigurationData("DurationTime", GetDurationTimeFromSelectedValue().ToString());
                Config.SaveConfigurationData("AccessCount", AccessCountIsValid() ? AccessCount : string.Empty);
                // The PDF choice is stored under "PdfVersion", which LoadSettings reads back into
                // IsPdfDocument.
                Config.SaveConfigurationData("PdfVersion", Convert.ToInt32(IsPdfDocument).ToString());
                Config.SaveConfigurationData("IsWatermarkApplied", Convert.ToInt32(IsWatermarkApplied).ToString());
                Config.SaveConfigurationData("IsEmailValidationEnabled", Convert.ToInt32(IsEmailValidationEnabled).ToString());
            }
        }

        /// <summary>
        /// Reloads configuration first. Any property whose key has a stored value is overwritten,
        /// so the result follows saved settings rather than unsaved edits to those properties.
        /// </summary>
        public PublicLinkParameters GetEnableLinkParameters()
        {
            LoadSettings();
            // Mode is None when download is off. When download is on it is PDF if IsPdfDocument is
            // set and Original otherwise.
            var downloadMode = PublicLinkDownloadMode.None;
            if (IsDownloadEnabled)
            {
                downloadMode = PublicLinkDownloadMode.Original;
                if (IsPdfDocument)
                {
                    downloadMode = PublicLinkDownloadMode.PortableDocumentFormat;
                }
            }
            // Stays null when date expiry is off, and AccessCount and the upload limit likewise
            // stay null when their options are off, leaving those fields unset in the request.
            long? durationTime = null;
            if (IsAutoExpireDateAllowed)
            {
                durationTime = GetDurationTimeFromSelectedValue();
            }

            var accessCount = (long?) null;
            if (IsAutoExpireAccessCountAllowed && AccessCountIsValid())
            {
                // Converts the validated text. For example, "25" becomes 25.
                accessCount = Convert.ToInt64(AccessCount) > int.MaxValue ? int.MaxValue : Convert.ToInt32(AccessCount);
            }
            
            long? uploadLimit = null;
            
            if (IsFileUploadLimitEnabled && FileUploadLimit.HasValue)
            {
                uploadLimit = FileSize.ToBytes(FileUploadLimit.Value);
            }

            return new PublicLinkParameters
                   {
                       DownloadMode = downloadMode,
                       IsUploadEnabled = IsUploadEnabled,
                       IsDirectLink = IsDirectLink,
                       DurationTime = durationTime,
                       AccessCount = accessCount,
                       IsEmailValidationEnabled = IsEmailValidationEnabled,
                       IsPdfDocument = IsPdfDocument,
                       IsWatermarkApplied = IsWatermarkApplied,
                       ShareOption = shareOption,
                       FileUploadLimit = uploadLimit,
                   };
        }

        /// <summary>
        /// Unlike GetEnableLinkParameters, this states every setting explicitly. Disabled expiry
        /// options are sent as the unlimited sentinels rather than null, and the password is either
        /// cleared or set.
        /// </summary>
        public PublicLinkModifyParameters GetLinkModifyParameters()
        {
            LoadSettings();

            var settings = new PublicLinkModifyParameters();

            settings.SetDirectLink = IsDirectLink;
            var downloadMode = PublicLinkDownloadMode.None;
            if (IsDownloadEnabled)
            {
                downloadMode = PublicLinkDownloadMode.Original;
                if (IsPdfDocument)
                {
                    downloadMode = PublicLinkDownloadMode.PortableDocumentFormat;
                }
            }
            settings.SetDownloadMode = PublicLinkParameters.DownloadModeToString(downloadMode);

            settings.SetUploadEnabled = IsUploadEnabled;
            
            // With password protection off the request clears any password; otherwise it sends
            // LinkPassword as it stands.
            if (IsPasswordProtectedAllowed == false)
            {
                settings.ClearPassword = true;
            }
            else
            {
                settings.SetPassword = LinkPassword;
            }
            
            if (IsAutoExpireDateAllowed == false)
            {
                 settings.SetDurationTime = PublicLinkParameters.DurationTimeUnlimitedValue;
            }
            else
            {
                settings.SetDurationTime = GetDurationTimeFromSelectedValue();
            }

            // Starts from the unlimited sentinel, so an invalid or disabled count removes any
            // existing limit on the link.
            settings.AccessCountExpire = PublicLinkParameters.UnlimitedAccessCountValue;
            if (IsAutoExpireAccessCountAllowed && AccessCountIsValid())
            {
                settings.AccessCountExpire = Convert.ToInt64(AccessCount) > int.MaxValue
                                                 ? int.MaxValue
                                                 : Convert.ToInt32(AccessCount);
            }

            settings.ShareOption = shareOption;

            // Without an active limit the field is left at its default in the request object.
            if (IsFileUploadLimitEnabled && FileUploadLimit.HasValue)
            {
                settings.FileUploadLimit = FileSize.ToBytes(FileUploadLimit.Value);
            }

            return settings;
        }

        /// <summary>
        /// Checks only "AccessCount". An invalid count while expiry is on sets ErrorMessage and
        /// returns the message; a valid or unchecked count clears ErrorMessage. Any other name
        /// returns empty and leaves ErrorMessage as it is.
        /// </summary>
        public override string ValidateProperty(string name)
        {
            string validResult = String.Empty;
            if (name == "AccessCount")
            {
                if (IsAutoExpireAccessCountAllowed && AccessCountIsValid() == false)
                {
                    validResult = "Some form data are invalid.";
                    ErrorMessage = validResult;
                }
                else
                {
                    ErrorMessage = String.Empty;
                }
            }

            return validResult;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Runs after base initialization, so the bound defaults are replaced by stored values
            // before the page is first shown.
            LoadSettings();
            Log.Debug("SettingsPublicLinkView is initialized.");
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Reset on every activation, so only changes made after activating can lead to a save.
            // The notifications re-run validation against the loaded values.
            ShouldSave = false;
            NotifyOfPropertyChange(() => CanSaveSettings);
            NotifyOfPropertyChange(() => AccessCount);
            Log.Debug("SettingsPublicLinkView is activated.");
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Saves only when the page is closing with ShouldSave set. Deactivating without
            // closing keeps edits in memory but writes nothing.
            if (ShouldSave && close)
            {
                SaveSettings();
            }
            await base.OnDeactivateAsync(close, cancellationToken);
            if (close)
            {
                // Unsubscribes only on close, pairing with the constructor's subscription.
                events.Unsubscribe(this);
            }
            Log.Debug("SettingsPublicLinkView is deactivated.");
        }

        private void InitializeDefaultValues(IViewModelComposite composite)
        {
            // Writes the fields directly, so no change notification fires for these two values.
            titleName = composite.LocalizedStrings.SettingsPublicLinkView_Title;
            menuImageName = composite.BrandingImages.GetSettingsViewUploadAttachmentsTitleIcon();

            AutomaticUploadOptions = new BindableCollection<AutomaticUploadOptionModel>(FeatureOptions);
            // Selects Ask, the first entry of FeatureOptions.
            SelectedAutomaticUploadOption = AutomaticUploadOptions.FirstOrDefault();

            IsStandardLink = true;
            IsDownloadEnabled = true;
            DownloadModeOriginal = true;
            DownloadModePdf = false;
            DurationTime = new BindableCollection<PublicLinkDurationModel>(Durations);

            IsAutoExpireDateAllowed = false;
            IsAutoExpireAccessCountAllowed = false;
            // One month is the default duration, even though date expiry starts off.
            SelectedDurationTime = OneMonthDuration;

            IsEmailValidationEnabled = false;
            IsWatermarkApplied = false;
            shareOption = PublicShareOption.ViewOnly;
        }

        /// <summary>
        /// Valid only when the text parses as an Int32 greater than zero. For example, "" and "abc"
        /// fail, "0" fails, "3000000000" fails because it overflows Int32, and "12" passes.
        /// </summary>
        private bool AccessCountIsValid()
        {
            if (string.IsNullOrWhiteSpace(AccessCount))
            {
                return false;
            }
            if (Int32.TryParse(AccessCount, out int count) == false)
            {
                return false;
            }
            if (count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the selected entry's milliseconds.
        /// </summary>
        private long GetDurationTimeFromSelectedValue()
        {
            return SelectedDurationTime.DurationInMilliseconds;
        }

        /// <summary>
        /// Resolves the configuration from IoC on every call. Each key is applied only when present
        /// and not blank. Boolean keys treat "0" as false and any other text as true, so "1" and
        /// "yes" both mean true.
        /// </summary>
        private void LoadSettings()
        {
            Config = IoC.Get<OutlookPluginConfiguration>();
            string settingValue = Config.GetConfigurationValue("IsAutoUploadEnabled");
            long durationInMilliseconds;

            // Selects the option whose enum value equals the stored number; a number matching no
            // option leaves the current selection.
            if (string.IsNullOrWhiteSpace(settingValue) == false &&
                int.TryParse(settingValue, out int rawValue))
            {
                foreach (var featureOption in AutomaticUploadOptions)
                {
                    if ((int) featureOption.AutomaticUploadFeature == rawValue)
                    {
                        SelectedAutomaticUploadOption = featureOption;
                        break;
                    }
                }
            }

            // load unlimited number of downloads
            settingValue = Config.GetConfigurationValue("IsAutoExpireAccessCountAllowed");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                IsAutoExpireAccessCountAllowed = settingValue == "0" ? false : true;
            }

            // load unlimited duration time
            settingValue = Config.GetConfigurationValue("IsAutoExpireDateAllowed");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                IsAutoExpireDateAllowed = settingValue == "0" ? false : true;
            }

            //Load IsDirectLink
            settingValue = Config.GetConfigurationValue("IsDirectLink");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                // Loaded before the download keys, so stored IsDownloadEnabled and
                // DownloadModeOriginal values are applied after the forcing in the IsDirectLink
                // setter and win.
                IsDirectLink = settingValue == "0" ? false : true;
            }
            //Load IsDownloadEnabled
            settingValue = Config.GetConfigurationValue("IsDownloadEnabled");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                IsDownloadEnabled = settingValue == "0" ? false : true;
            }
            //Load DownloadModeOriginal
            settingValue = Config.GetConfigurationValue("DownloadModeOriginal");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                DownloadModeOriginal = settingValue == "0" ? false : true;
            }
            //Load DownloadModePdf
            settingValue = Config.GetConfigurationValue("DownloadModePdf");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                DownloadModePdf = settingValue == "0" ? false : true;
            }
            //Load IsStandardLink
            settingValue = Config.GetConfigurationValue("IsStandardLink");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                IsStandardLink = settingValue == "0" ? false : true;
            }
            //Load PublicShareOption
            settingValue = Config.GetConfigurationValue("PublicShareOption");
            if (string.IsNullOrWhiteSpace(settingValue) == false &&
                int.TryParse(settingValue, out int publicShareOption))
            {
                // The stored integer is cast straight to the enum.
                shareOption = (PublicShareOption) publicShareOption;
            }
            
            //Load AccessCount
            settingValue = Config.GetConfigurationValue("AccessCount");
            // Parsed as a long and re-formatted, so "007" becomes "7". Values beyond Int32 still
            // load but then fail AccessCountIsValid.
            if (string.IsNullOrWhiteSpace(settingValue) == false && long.TryParse(settingValue, out long accessCount))
            {
                AccessCount = accessCount.ToString();
            }

            settingValue = Config.GetConfigurationValue("PdfVersion");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                IsPdfDocument = settingValue == "0" ? false : true;
            }

            settingValue = Config.GetConfigurationValue("IsEmailValidationEnabled");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                IsEmailValidationEnabled = settingValue == "0" ? false : true;
            }

            settingValue = Config.GetConfigurationValue("IsWatermarkApplied");
            if (string.IsNullOrWhiteSpace(settingValue) == false)
            {
                IsWatermarkApplied = settingValue == "0" ? false : true;
            }
            
            // Must run after AccessCount is loaded. A missing or invalid count switches expiry off
            // even if the stored flag said on.
            if (AccessCountIsValid() == false)
            {
                IsAutoExpireAccessCountAllowed = false;
            }

            settingValue = Config.GetConfigurationValue("DurationTime");
            // Resets to one month before the lookup, so a missing or unmatched duration does not
            // keep the earlier selection. For example, a stored value for 45 days matches no entry
            // and yields one month.
            SelectedDurationTime = OneMonthDuration;

            if (string.IsNullOrWhiteSpace(settingValue) == false &&
                long.TryParse(settingValue, out durationInMilliseconds))
            {
                foreach (PublicLinkDurationModel duration in Durations)
                {
                    if (duration.DurationInMilliseconds == durationInMilliseconds)
                    {
                        SelectedDurationTime = duration;
                        break;
                    }
                }
            }

            settingValue = Config.GetConfigurationValue("FileUploadLimit");
            // Parsed as an int. Through the FileUploadLimit setter a stored value also turns the
            // limit flag on, while an absent key leaves both the limit and the flag unchanged.
            if (string.IsNullOrWhiteSpace(settingValue) == false && int.TryParse(settingValue, out int fileUploadLimit))
            {
                FileUploadLimit = fileUploadLimit;
            }
        }
    }
}
