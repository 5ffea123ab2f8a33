/*
 * Extends the base dialog with an expandable set of public-link options: link type, download mode,
 * password, expiry by date or by access count, and upload. OnInitializeAsync swaps in singular or
 * plural captions and seeds the options from a SettingsPublicLinkViewModel resolved through IoC.
 * The user then edits the options through bindings. GetEnableLinkParameters turns the final state
 * into a PublicLinkParameters, or null when the section is collapsed or the check box is ticked.
 * Several setters notify computed properties that read their field, and the duration selection and
 * the custom date keep each other consistent. A close without any button press is recorded as
 * Cancel.
 */
using System;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Models;
using Caliburn.Micro;

namespace Calrofen.OutlookPlugin.ViewModels
{
    using Integration;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    public class CheckBoxDialogViewModel : BaseDialogViewModel
    {
        /// <summary>
        /// Shared across all instances and kept as fields, so code can recognise the one-month
        /// default and the custom-date entry by identity.
        /// </summary>
        internal static readonly PublicLinkDurationModel OneMonthDuration;
        internal static readonly PublicLinkDurationModel CustomDuration;
        private static readonly IList<PublicLinkDurationModel> Durations;
        private SettingsPublicLinkViewModel publicLinkSettings;

        private bool isPublicLinkExpanderExpanded;
        private string configurePublicLinkExpanderHeaderContent;
        private bool isDirectLink;
        private bool isStandardLink;
        private bool isDownloadEnabled;
        private bool downloadModeOriginal;
        private bool downloadModePdf;
        private bool isUploadEnabled;
        private bool isAutoExpireAccessCountAllowed;
        private bool isAutoExpireDateAllowed;
        private bool isPasswordProtectedAllowed;
        private string linkPassword;
        private string accessCount;

        public int fileUploadLimitSize;

        private IObservableCollection<PublicLinkDurationModel> durationTime;
        private PublicLinkDurationModel selectedDurationTime;
        private DateTime? customDurationDateTime;

        /// <summary>
        /// Builds the duration list once per process, in display order: 1, 7, 30, 60, 180 and 365
        /// days, then the custom entry. The custom entry carries TimeSpan.MinValue; its real span
        /// is computed from CustomDurationDateTime in GetDurationTimeFromSelectedValue.
        /// </summary>
        static CheckBoxDialogViewModel()
        {
            Durations = new List<PublicLinkDurationModel>();

            OneMonthDuration = PublicLinkDurationModel.FromTimeSpan(
                "PublicLinkSettingsView_Duration_1Month",
                TimeSpan.FromDays(30));

            CustomDuration = PublicLinkDurationModel.FromTimeSpan(
                "PublicLinkSettingsView_Duration_CustomDate",
                TimeSpan.MinValue);

            Durations.Add(PublicLinkDurationModel.FromTimeSpan(
                "PublicLinkSettingsView_Duration_1Day",
                TimeSpan.FromDays(1)));
            Durations.Add(PublicLinkDurationModel.FromTimeSpan(
                "PublicLinkSettingsView_Duration_1Week",
                TimeSpan.FromDays(7)));
            Durations.Add(OneMonthDuration);
            Durations.Add(PublicLinkDurationModel.FromTimeSpan(
                "PublicLinkSettingsView_Duration_2Months",
                TimeSpan.FromDays(60)));
            Durations.Add(PublicLinkDurationModel.FromTimeSpan(
                "PublicLinkSettingsView_Duration_6Months",
                TimeSpan.FromDays(180)));
            Durations.Add(PublicLinkDurationModel.FromTimeSpan(
                "PublicLinkSettingsView_Duration_1Year",
                TimeSpan.FromDays(365)));
            Durations.Add(CustomDuration);
        }

        /// <summary>
        /// Defaults before initialization: check box shown, options collapsed, a standard link with
        /// original-file download, and date expiry on with one month selected.
        /// </summary>
        public CheckBoxDialogViewModel(IViewModelComposite composite) : base(composite)
        {
            IsCheckBoxVisible = true;
            IsPublicLinkExpanderExpanded = false;

            IsStandardLink = true;

            IsDownloadEnabled = true;
            DownloadModeOriginal = true;

            // Each instance wraps the shared list in its own BindableCollection. The collection
            // belongs to one dialog, but the duration objects inside it are shared.
            DurationTime = new BindableCollection<PublicLinkDurationModel>(Durations);
            IsAutoExpireDateAllowed = true;
            SelectedDurationTime = OneMonthDuration;
        }

        public bool IsPublicLinkExpanderExpanded
        {
            get => isPublicLinkExpanderExpanded;
            set
            {
                if (value == isPublicLinkExpanderExpanded)
                {
                    return;
                }

                isPublicLinkExpanderExpanded = value;
                // Toggling the section in either direction clears the check box. IsDontAskVisible
                // and DontAskValue both read the expander state, so they are notified too; while
                // expanded, both read false.
                CheckBoxValue = false;

                NotifyOfPropertyChange(() => IsPublicLinkExpanderExpanded);
                NotifyOfPropertyChange(() => IsDontAskVisible);
                NotifyOfPropertyChange(() => DontAskValue);
            }
        }

        public string ConfigurePublicLinkExpanderHeaderContent
        {
            get => configurePublicLinkExpanderHeaderContent;
            set
            {
                if (value == configurePublicLinkExpanderHeaderContent)
                {
                    return;
                }

                configurePublicLinkExpanderHeaderContent = value;
                NotifyOfPropertyChange(() => ConfigurePublicLinkExpanderHeaderContent);
            }
        }

        public bool IsAutoExpireAccessCountAllowed
        {
            get => isAutoExpireAccessCountAllowed;
            set
            {
                if (value == isAutoExpireAccessCountAllowed)
                {
                    return;
                }

                isAutoExpireAccessCountAllowed = value;
                NotifyOfPropertyChange(() => IsAutoExpireAccessCountAllowed);
                // Whether AccessCount is validated depends on this flag, so its binding and the
                // Yes guard are refreshed.
                NotifyOfPropertyChange(() => AccessCount);
                NotifyOfPropertyChange(() => CanYesButton);
            }
        }

        public bool IsAutoExpireDateAllowed
        {
            get => isAutoExpireDateAllowed;
            set
            {
                if (value == isAutoExpireDateAllowed)
                {
                    return;
                }

                isAutoExpireDateAllowed = value;
                NotifyOfPropertyChange(() => IsAutoExpireDateAllowed);
            }
        }

        public bool IsDirectLink
        {
            get => isDirectLink;
            set
            {
                if (value == isDirectLink)
                {
                    return;
                }

                // IsDownloadEnabled and the control-state properties below all read isDirectLink,
                // so each is notified even though only one field changed.
                isDirectLink = value;
                NotifyOfPropertyChange(() => IsDirectLink);
                NotifyOfPropertyChange(() => IsDownloadEnabled);
                NotifyOfPropertyChange(() => IsUploadEnabledVisible);
                NotifyOfPropertyChange(() => IsDownloadControlEnabled);
                NotifyOfPropertyChange(() => IsDownloadRadioControlEnabled);
                NotifyOfPropertyChange(() => IsDownloadRadioControlVisible);
            }
        }

        public bool IsDownloadEnabled
        {
            // A direct link always reports download as enabled, whatever isDownloadEnabled holds.
            // The stored flag is kept and takes effect again once the link is no longer direct.
            get
            {
                if (isDirectLink)
                {
                    return true;
                }
                else
                {
                    return isDownloadEnabled;
                }
            }
            set
            {
                // The comparison is against the stored field, not the getter, so a set made while
                // the link is direct still updates the hidden flag.
                if (value == isDownloadEnabled)
                {
                    return;
                }

                //if download Enable & no Dowload Type --> Set default to original
                if ((value) && (!downloadModeOriginal) && (!downloadModePdf))
                {
                    DownloadModeOriginal = true;
                }

                isDownloadEnabled = value;
                NotifyOfPropertyChange(() => IsDownloadEnabled);
                NotifyOfPropertyChange(() => IsDownloadRadioControlEnabled);
                NotifyOfPropertyChange(() => IsDownloadRadioControlVisible);
            }
        }

        public bool DownloadModeOriginal
        {
            get => downloadModeOriginal;
            set
            {
                if (value == downloadModeOriginal)
                {
                    return;
                }

                downloadModeOriginal = value;
                NotifyOfPropertyChange(() => DownloadModeOriginal);
            }
        }

        public bool DownloadModePdf
        {
            get => downloadModePdf;
            set
            {
                if (value == downloadModePdf)
                {
                    return;
                }

                downloadModePdf = value;
                NotifyOfPropertyChange(() => DownloadModePdf);
            }
        }

        public bool IsStandardLink
        {
            get => isStandardLink;
            set
            {
                if (value == isStandardLink)
                {
                    return;
                }

                isStandardLink = value;
                NotifyOfPropertyChange(() => IsStandardLink);
                NotifyOfPropertyChange(() => IsDownloadControlEnabled);
                NotifyOfPropertyChange(() => IsDownloadRadioControlEnabled);
                NotifyOfPropertyChange(() => IsDownloadRadioControlVisible);
            }
        }

        /// <summary>
        /// Download controls are locked for direct links, where download is forced on.
        /// </summary>
        public bool IsDownloadControlEnabled
        {
            get
            {
                if (isDirectLink)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsDownloadRadioControlEnabled
        {
            get
            {
                // IsDownloadControlEnabled is the opposite of isDirectLink, and a direct link
                // forces IsDownloadEnabled to true. So this is true for any direct link, and for a
                // standard link only when download is enabled; for example, a standard link with
                // download off gives false.
                return (IsDownloadEnabled && IsDownloadControlEnabled) || (isDirectLink && IsDownloadEnabled);
            }
        }

        public bool IsDownloadRadioControlVisible
        {
            get
            {
                return IsDownloadRadioControlEnabled;
            }
        }

        [SuppressMessage("ReSharper", "UnusedMember.Global", Justification = "Field is set by data binding")]
        public bool IsPasswordProtectedAllowed
        {
            get => isPasswordProtectedAllowed;
            set
            {
                if (value == isPasswordProtectedAllowed)
                {
                    return;
                }

                isPasswordProtectedAllowed = value;
                NotifyOfPropertyChange(() => IsPasswordProtectedAllowed);
            }
        }

        /// <summary>
        /// Kept as text so the view can bind a free-form box; only AccessCountIsValid and
        /// GetEnableLinkParameters parse it.
        /// </summary>
        public string AccessCount
        {
            get => accessCount;
            set
            {
                if (value == accessCount)
                {
                    return;
                }

                accessCount = value;
                NotifyOfPropertyChange(() => AccessCount);
                NotifyOfPropertyChange(() => CanYesButton);
            }
        }

        public int FileUploadLimitSize
        {
            get => fileUploadLimitSize;
            set
            {
                if (value == fileUploadLimitSize)
                {
                    return;
                }

                fileUploadLimitSize = value;

                // Refreshes AccessCount and the Yes guard so bindings re-query them after the
                // limit changes.
                NotifyOfPropertyChange(() => AccessCount);
                NotifyOfPropertyChange(() => CanYesButton);
            }
        }

        public bool IsUploadEnabledVisible
        {
            get
            {
                //hide if file upload
                if (IsDirectLink)
                {
                    return false;
                }

                return false;
            }
        }

        public bool IsUploadEnabled
        {
            get => isUploadEnabled;
            set
            {
                if (value == isUploadEnabled)
                {
                    return;
                }

                isUploadEnabled = value;
                NotifyOfPropertyChange(() => IsUploadEnabled);
            }
        }

        public string LinkPassword
        {
            get => linkPassword;
            set
            {
                if (value == linkPassword)
                {
                    return;
                }

                linkPassword = value;
                NotifyOfPropertyChange(() => LinkPassword);
            }
        }

        public DateTime? DisplayDateStart
        {
            // Evaluated on every read, so it follows the clock rather than the time the dialog was
            // opened.
            get { return DateTime.Today; }
        }

        public IObservableCollection<PublicLinkDurationModel> DurationTime
        {
            get => durationTime;
            set
            {
                if (ReferenceEquals(value, durationTime))
                {
                    return;
                }

                durationTime = value;
                NotifyOfPropertyChange(() => DurationTime);
            }
        }

        public PublicLinkDurationModel SelectedDurationTime
        {
            get { return selectedDurationTime; }
            set
            {
                // Reference comparison, so only the very same instance counts as no change.
                if (ReferenceEquals(value, selectedDurationTime))
                {
                    return;
                }

                selectedDurationTime = value;
                NotifyOfPropertyChange(() => SelectedDurationTime);

                // Picking any entry other than the custom one clears the custom date. This does
                // not loop back, because a null date skips the reselect in CustomDurationDateTime.
                if (!CustomDuration.Equals(value))
                {
                    CustomDurationDateTime = null;
                }
            }
        }

        public DateTime? CustomDurationDateTime
        {
            get => customDurationDateTime;
            set
            {
                if (value == customDurationDateTime)
                {
                    return;
                }

                customDurationDateTime = value;
                NotifyOfPropertyChange(() => CustomDurationDateTime);

                // Picking a date selects the custom entry. If that entry is already selected, the
                // reference check in SelectedDurationTime returns early, so the date is kept.
                if (value.HasValue)
                {
                    SelectedDurationTime = CustomDuration;
                }
            }
        }

        /// <summary>
        /// Caliburn.Micro's naming convention ties this guard to the YesButton action. It is true
        /// when access-count expiry is off; when expiry is on, it is true only if AccessCount is a
        /// positive int. For example, "0" or "abc" disables the button and "5" enables it.
        /// </summary>
        public bool CanYesButton
        {
            get
            {
                var isAccessCountValid = IsAutoExpireAccessCountAllowed && AccessCountIsValid ();

                return !IsAutoExpireAccessCountAllowed || isAccessCountValid;
            }
        }

        public bool IsDontAskVisible
        {
            get
            {
                // False while the settings section is expanded, regardless of IsCheckBoxVisible.
                return !isPublicLinkExpanderExpanded && IsCheckBoxVisible;
            }
            set
            {
                // Writes IsCheckBoxVisible directly, so setting true while the section is expanded
                // changes the flag, but the getter still returns false.
                if (value == IsCheckBoxVisible)
                {
                    return;
                }

                IsCheckBoxVisible = value;
                NotifyOfPropertyChange(() => IsDontAskVisible);
            }
        }

        public bool DontAskValue
        {
            // Reads false whenever IsDontAskVisible is false, even if CheckBoxValue is still true;
            // the setter writes CheckBoxValue regardless of visibility.
            get => IsDontAskVisible && CheckBoxValue;
            set
            {
                if (value == CheckBoxValue)
                {
                    return;
                }

                CheckBoxValue = value;
                NotifyOfPropertyChange(() => DontAskValue);
            }
        }

        /// <summary>
        /// Returns null when the section is collapsed or the check box is ticked, so callers must
        /// treat null as no link settings chosen.
        /// </summary>
        public PublicLinkParameters GetEnableLinkParameters()
        {
            if (!IsPublicLinkExpanderExpanded || DontAskValue)
            {
                return null;
            }

            string password = LinkPassword;
            var downloadMode = PublicLinkDownloadMode.None;
            // With download disabled, the mode stays None. Otherwise Original takes precedence
            // over PDF, and the mode also stays None if neither flag is set.
            if (IsDownloadEnabled)
            {
                if (downloadModeOriginal)
                {
                    downloadMode = PublicLinkDownloadMode.Original;
                }
                else if (downloadModePdf)
                {
                    downloadMode = PublicLinkDownloadMode.PortableDocumentFormat;
                }
            }

            long? durationTime = null;
            // A duration is sent only when date expiry is on; otherwise it is null.
            if (IsAutoExpireDateAllowed)
            {
                durationTime = GetDurationTimeFromSelectedValue();
            }

            int? accessCount = null;
            // A count is passed only when access-count expiry is on and the text parses to a
            // positive int; for example, "25" becomes 25. Otherwise AccessCount stays null.
            if (IsAutoExpireAccessCountAllowed && AccessCountIsValid ())
            {
                accessCount = Convert.ToInt64(AccessCount) > int.MaxValue ? int.MaxValue : Convert.ToInt32(AccessCount);
            }


            return new PublicLinkParameters
                         {
                             Password = password,
                             DownloadMode = downloadMode,
                             IsUploadEnabled = IsUploadEnabled,
                             IsDirectLink = IsDirectLink,
                             DurationTime = durationTime,
                             AccessCount = accessCount
                         };
        }

        /// <summary>
        /// Returns an empty string for valid or unchecked properties. For AccessCount it also
        /// writes ErrorMessage: it sets the message when a count is required but invalid and clears
        /// it otherwise. Clearing it also removes any text the base set from the options' extended
        /// description.
        /// </summary>
        public override string ValidateProperty(string name)
        {
            var result = string.Empty;

            switch (name)
            {
                case nameof(AccessCount):
                    if (IsAutoExpireAccessCountAllowed && !AccessCountIsValid())
                    {
                        result = "Some form data are invalid.";
                        ErrorMessage = result;
                    }
                    else
                    {
                        ErrorMessage = string.Empty;
                    }
                    break;
                case nameof(FileUploadLimitSize):
                    break;
            }

            return result;
        }

        /// <summary>
        /// Base initialization runs first, so the title, Yes and No captions and tooltips, and main
        /// description that it copied from the options are replaced here. The replacements are
        /// fixed singular or plural texts chosen by UsePluralLocalization.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            DisplayName = LocalizedStrings.CheckBoxDialogView_Title;

            ButtonYesContent = DialogOptions.UsePluralLocalization ? LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Content_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Content;
            ButtonNoContent = DialogOptions.UsePluralLocalization ? LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Content_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Content;

            ButtonYesTooltip = DialogOptions.UsePluralLocalization ? LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Tooltip_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Tooltip;
            ButtonNoTooltip = DialogOptions.UsePluralLocalization ? LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Tooltip_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Tooltip;

            MainDescription = DialogOptions.UsePluralLocalization ? LocalizedStrings.CheckBoxDialogView_Description_Plural : LocalizedStrings.CheckBoxDialogView_Description;
            ConfigurePublicLinkExpanderHeaderContent = DialogOptions.UsePluralLocalization ? LocalizedStrings.CheckBoxDialogView_Extender_ConfigurePublicLink_Header_Plural : LocalizedStrings.CheckBoxDialogView_Extender_ConfigurePublicLink_Header;

            // GetEnableLinkParameters on the settings must return an object here, because its
            // members are read without a null check.
            publicLinkSettings = IoC.Get<SettingsPublicLinkViewModel>();
            var tempParams = publicLinkSettings.GetEnableLinkParameters();

            // Enabling download while both mode flags are false would default to Original. The
            // constructor already set Original, and the assignments below then set both flags from
            // the settings; for example, a PDF setting ends with Original false and PDF true.
            IsDownloadEnabled = tempParams.DownloadMode != PublicLinkDownloadMode.None;
            IsStandardLink = !tempParams.IsDirectLink;
            IsDirectLink = tempParams.IsDirectLink;

            DownloadModeOriginal = tempParams.DownloadMode == PublicLinkDownloadMode.Original;
            DownloadModePdf = tempParams.DownloadMode == PublicLinkDownloadMode.PortableDocumentFormat;

            IsAutoExpireDateAllowed = publicLinkSettings.IsAutoExpireDateAllowed;

            // Without date expiry, the selection keeps the one-month default.
            if (publicLinkSettings.IsAutoExpireDateAllowed)
            {
                SelectedDurationTime = publicLinkSettings.SelectedDurationTime;
            }

            IsAutoExpireAccessCountAllowed = publicLinkSettings.IsAutoExpireAccessCountAllowed;
            // A missing count in the settings yields null text, which fails validation only when
            // access-count expiry is on.
            AccessCount = tempParams.AccessCount?.ToString();
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            // A close without a button press leaves Result empty, so it is recorded here as
            // Cancel. This path reads DontAskValue, which is false while the settings section is
            // expanded; the button methods read CheckBoxValue directly.
            if (close)
            {
                if (Result == ExtendedDialogResult.Empty)
                {
                    Result = new ExtendedDialogResult(DialogSimpleResult.Cancel, DontAskValue);
                }
            }
        }

        /// <summary>
        /// Requires text that int.TryParse accepts and that is above zero. Null or blank gives
        /// false, "3000000000" overflows int and gives false, "0" and "-2" give false, and "12"
        /// gives true.
        /// </summary>
        private bool AccessCountIsValid()
        {
            if (String.IsNullOrWhiteSpace(AccessCount))
            {
                return false;
            }
            if (int.TryParse(AccessCount, out int accessCount) == false)
            {
                return false;
            }

            if (accessCount <= 0)
            {
                return false;
            }
            return true;
        }

        private bool FileUploadLimitSizeIsValid()
        {
            return true;
        }

        /// <summary>
        /// Returns milliseconds; non-custom entries return their preset span. For the custom entry,
        /// expiry is one day after the picked value, converted to UTC and measured from now. For
        /// example, picking today at midnight when it is noon gives 12 hours, or 43,200,000 ms. No
        /// date, or an expiry already past, returns the unlimited value.
        /// </summary>
        private long GetDurationTimeFromSelectedValue()
        {
            if (SelectedDurationTime.Equals(CustomDuration))
            {
                if (!CustomDurationDateTime.HasValue)
                {
                    return PublicLinkParameters.DurationTimeUnlimitedValue;
                }

                var expirationDate = CustomDurationDateTime.Value.AddDays(1).ToUniversalTime();
                var deltaTime =  expirationDate - DateTime.UtcNow;
                if(deltaTime.TotalMilliseconds < 0)
                {
                    return PublicLinkParameters.DurationTimeUnlimitedValue;
                }

                return Convert.ToInt64(deltaTime.TotalMilliseconds);
            }

            return SelectedDurationTime.DurationInMilliseconds;
        }
    }
}
