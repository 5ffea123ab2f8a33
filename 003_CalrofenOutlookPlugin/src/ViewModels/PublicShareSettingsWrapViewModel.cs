/*
 * Bridges a public-share option view model and the public link API for one file. The constructor
 * loads settings with false, then forces password off and auto-upload on. SetPublicLinkInfo copies
 * an existing link into the option model. GetEnableLinkParameters and GetLinkModifyParameters
 * later read that same model back out into request objects for creating or changing a link.
 * FileInfo must be assigned before either getter runs, since both read FileInfo.FileId.
 * AllowPublicAccess and CloseWindow close the window with true or false as the result.
 */
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Models;
using System;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class PublicShareSettingsWrapViewModel : BaseViewModel
    {
        public PublicShareSettingsWrapViewModel(IViewModelComposite composite, PublicShareOptionViewModel viewModel)
            : base(composite)
        {
            PublicShareOptionModel = viewModel;
            IsEditMode = false;

            // LoadSettings runs first, so the two flags set below override whatever it loaded.
            PublicShareOptionModel.LoadSettings(false);

            // With the password turned off here, GetLinkModifyParameters clears the link password
            // unless IsPasswordAllowed is set back to true later.
            PublicShareOptionModel.IsPasswordAllowed = false;
            PublicShareOptionModel.IsAutoUploadSetupEnabled = true;
        }

        public PublicShareOptionViewModel PublicShareOptionModel { get; set; }
        public void AllowPublicAccess()
        {
            // Closes with true as the result, while CloseWindow passes false, so the two outcomes
            // can be told apart.
            TryCloseAsync(true);
        }
        public void CloseWindow()
        {
            TryCloseAsync(false);
        }

        public override string DisplayName
        {
            // The setter is empty, so any assignment to DisplayName is discarded and the title
            // stays fixed.
            get { return LocalizedStrings.PublicLinkSettingsView_Title_Part1 + " a file"; }
            set { }
        }
        public FileInfo FileInfo { get; set; }

        /// <summary>
        /// Builds a new entry on each read: the custom-date choice, made from a resource key and
        /// TimeSpan.MinValue. SetPublicLinkInfo selects it when a link has an explicit expiration
        /// date.
        /// </summary>
        private PublicLinkDurationModel CustomDurationTime
        {
            get { return PublicLinkDurationModel.FromTimeSpan("PublicLinkSettingsView_Duration_CustomDate", TimeSpan.MinValue); }
        }

        public bool IsEditMode { get; set; }
        /// <summary>
        /// Builds create-link parameters. Each optional limit stays null unless its switch in the
        /// option model is on and, where checked, its value is present or valid.
        /// </summary>
        public PublicLinkParameters GetEnableLinkParameters()
        {
            var fileId = FileInfo.FileId;
            var password = PublicShareOptionModel.SharePassword;

            PublicLinkDownloadMode enablePublicDownloadMode = PublicLinkDownloadMode.None;
            // For example, download-only sharing gives Original, or PortableDocumentFormat when
            // IsPdfDocument is set. View-only sharing gives None.
            if (IsDownload)
            {
                enablePublicDownloadMode = PublicLinkDownloadMode.Original;

                if (PublicShareOptionModel.IsPdfDocument)
                    enablePublicDownloadMode = PublicLinkDownloadMode.PortableDocumentFormat;
            }

            long? enableDurationTime = null;
            if (PublicShareOptionModel.IsAutoExpireDateAllowed)
                enableDurationTime = PublicShareOptionModel.GetDurationTimeFromSelectedValue();

            int? enableAccessCount = null;
            // AccessCount is converted to a 64-bit number first and clamped, so "3000000000"
            // becomes int.MaxValue instead of making Convert.ToInt32 overflow.
            if (PublicShareOptionModel.IsAutoExpireAccessCountAllowed && PublicShareOptionModel.AccessCountIsValid())
                enableAccessCount = Convert.ToInt64(PublicShareOptionModel.AccessCount) > int.MaxValue ? int.MaxValue : Convert.ToInt32(PublicShareOptionModel.AccessCount);

            long? enableFileUploadLimit = null;
            // The limit goes through FileSize.ToBytes here. SetPublicLinkInfo applies
            // FileSize.ToMegaBytes for the opposite direction.
            if (PublicShareOptionModel.CanIsFileUploadLimitEnabled && PublicShareOptionModel.IsFileUploadLimitEnabled && (PublicShareOptionModel.FileUploadLimit != null))
            {
                var maxBytes = PublicShareOptionModel.FileUploadLimit;
                if (maxBytes != null) enableFileUploadLimit = FileSize.ToBytes((double)maxBytes);
            }

            return new PublicLinkParameters
            {
                FileId = fileId,
                Password = password,
                DownloadMode = enablePublicDownloadMode,
                IsUploadEnabled = PublicShareOptionModel.IsAutoUploadSetupEnabled,
                DurationTime = enableDurationTime,
                AccessCount = enableAccessCount,
                FileUploadLimit = enableFileUploadLimit,
                ShareOption = PublicShareOptionModel.ShareOption,
                IsEmailValidationEnabled = PublicShareOptionModel.IsEmailValidationEnabled
            };
        }

        /// <summary>
        /// Builds change parameters for an existing link. Unlike GetEnableLinkParameters,
        /// switched-off options are given explicit values rather than left null: an unlimited
        /// duration, the unlimited access count and a cleared password.
        /// </summary>
        public PublicLinkModifyParameters GetLinkModifyParameters()
        {
            var parameters = new PublicLinkModifyParameters
            {
                FileId = FileInfo.FileId,
                ShareOption = PublicShareOptionModel.ShareOption
            };

            PublicLinkDownloadMode disablePublicDownloadMode = PublicLinkDownloadMode.None;
            if (IsDownload)
            {
                disablePublicDownloadMode = PublicLinkDownloadMode.Original;
                if (PublicShareOptionModel.IsPdfDocument)
                    disablePublicDownloadMode = PublicLinkDownloadMode.PortableDocumentFormat;
            }

            // The download mode is always set, in its string form, even when it is None.
            parameters.SetDownloadMode = PublicLinkParameters.DownloadModeToString(disablePublicDownloadMode);

            // The upload flag is written only when these controls are visible. Otherwise
            // SetUploadEnabled keeps its initial value.
            if (PublicShareOptionModel.IsAutomaticUploadOptionControlsVisible)
            {
                parameters.SetUploadEnabled = PublicShareOptionModel.IsAutomaticAttachmentUploadAllowed;
            }

            if (!PublicShareOptionModel.IsPasswordAllowed)
            {
                parameters.ClearPassword = true;
            }
            else
            {
                parameters.SetPassword = PublicShareOptionModel.SharePassword;
            }

            parameters.SetDurationTime = !PublicShareOptionModel.IsAutoExpireDateAllowed
                ? PublicLinkParameters.DurationTimeUnlimitedValue
                : (long?)PublicShareOptionModel.GetDurationTimeFromSelectedValue();

            // Starts at the unlimited value, so a disabled or invalid count resets the limit. The
            // clamp matches the one in GetEnableLinkParameters.
            int? disableAccessCountExpire = PublicLinkParameters.UnlimitedAccessCountValue;
            if (PublicShareOptionModel.IsAutoExpireAccessCountAllowed && PublicShareOptionModel.AccessCountIsValid())
                disableAccessCountExpire = Convert.ToInt64(PublicShareOptionModel.AccessCount) > int.MaxValue ? int.MaxValue : Convert.ToInt32(PublicShareOptionModel.AccessCount);
            parameters.AccessCountExpire = disableAccessCountExpire;

            // FileUploadLimit is left unset when the limit is off. Unlike duration and access
            // count, it gets no explicit reset value.
            if (PublicShareOptionModel.CanIsFileUploadLimitEnabled && PublicShareOptionModel.IsFileUploadLimitEnabled)
            {
                if (PublicShareOptionModel.FileUploadLimit != null)
                    parameters.FileUploadLimit = FileSize.ToBytes((double)PublicShareOptionModel.FileUploadLimit);
            }

            return parameters;
        }

        /// <summary>
        /// True for any of the three sharing choices that include download. View-only is the one
        /// choice left out.
        /// </summary>
        private bool IsDownload { get { return PublicShareOptionModel.PublicShareOptionsViewDownload || PublicShareOptionModel.PublicShareOptionsDownloadOnly || PublicShareOptionModel.PublicShareOptionsViewDownloadEdit; } }

        /// <summary>
        /// Copies an existing link into the option model. Only some fields are reset. An access
        /// count of zero or less, a download mode other than "pdf" or a null upload limit leaves
        /// the model's previous value in place. A null expiration, by contrast, turns date expiry
        /// off explicitly.
        /// </summary>
        public void SetPublicLinkInfo(PublicLinkInfo publicLink)
        {
            PublicShareOptionModel.IsAutoUploadSetupEnabled = publicLink.IsUploadEnabled;
            PublicShareOptionModel.SharePassword = publicLink.Password;
            PublicShareOptionModel.IsEmailValidationEnabled = publicLink.IsEmailValidation;

            // Each case sets exactly one of the four flags true. A share option matching none of
            // the cases leaves all four flags unchanged.
            switch (PublicShareOptionEx.CreatePublicShareOption(publicLink.ShareOption))
            {
                case PublicShareOption.ViewOnly:
                    PublicShareOptionModel.PublicShareOptionsViewOnly = true;
                    PublicShareOptionModel.PublicShareOptionsDownloadOnly = false;
                    PublicShareOptionModel.PublicShareOptionsViewDownload = false;
                    PublicShareOptionModel.PublicShareOptionsViewDownloadEdit = false;
                    break;
                case PublicShareOption.Download:
                    PublicShareOptionModel.PublicShareOptionsViewOnly = false;
                    PublicShareOptionModel.PublicShareOptionsDownloadOnly = true;
                    PublicShareOptionModel.PublicShareOptionsViewDownload = false;
                    PublicShareOptionModel.PublicShareOptionsViewDownloadEdit = false;
                    break;
                case PublicShareOption.ViewDownload:
                    PublicShareOptionModel.PublicShareOptionsViewOnly = false;
                    PublicShareOptionModel.PublicShareOptionsDownloadOnly = false;
                    PublicShareOptionModel.PublicShareOptionsViewDownload = true;
                    PublicShareOptionModel.PublicShareOptionsViewDownloadEdit = false;
                    break;
                case PublicShareOption.EditDownloadUpload:
                    PublicShareOptionModel.PublicShareOptionsViewOnly = false;
                    PublicShareOptionModel.PublicShareOptionsDownloadOnly = false;
                    PublicShareOptionModel.PublicShareOptionsViewDownload = false;
                    PublicShareOptionModel.PublicShareOptionsViewDownloadEdit = true;
                    break;
            }

            if (publicLink.AccessCountExpire > 0)
            {
                PublicShareOptionModel.IsAutoExpireAccessCountAllowed = true;
                PublicShareOptionModel.AccessCount = publicLink.AccessCountExpire.ToString();
            }

            if (publicLink.ExpirationDateTime != null)
            {
                PublicShareOptionModel.IsAutoExpireDateAllowed = true;
                // The expiration is stored in local time, and the custom-date entry is selected so
                // that this date serves as the chosen duration.
                PublicShareOptionModel.CustomDurationDateTime = publicLink.ExpirationDateTime.Value.ToLocalTime();
                PublicShareOptionModel.SelectedDurationTime = CustomDurationTime;
            }
            else
            {
                PublicShareOptionModel.IsAutoExpireDateAllowed = false;
            }

            if (publicLink.FileUploadLimit != null)
                PublicShareOptionModel.FileUploadLimit = FileSize.ToMegaBytes((long)publicLink.FileUploadLimit);

            if (publicLink.DownloadMode == "pdf")
                PublicShareOptionModel.IsPdfDocument = true;
        }
    }
}
