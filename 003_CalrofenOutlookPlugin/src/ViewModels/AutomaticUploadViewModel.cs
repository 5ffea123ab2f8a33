using System;
using System.Threading;
using System.Threading.Tasks;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Asked before sending a mail with attachments: attach them as public links (Yes), as the
    /// original files (No), or cancel sending. The expander offers link settings for this mail.
    /// </summary>
    public class AutomaticUploadViewModel : BaseDialogViewModel
    {
        private bool isPublicLinkExpanderExpanded;
        private string descriptionText;

        public AutomaticUploadViewModel(IViewModelComposite composite, PublicShareOptionViewModel publicShareOptionModel) : base(composite)
        {
            // Yes, No and Cancel are the answers here. Ok has no meaning for this question.
            IsOkButtonVisible = false;
            IsCheckBoxVisible = true;

            // The link settings start from the stored defaults, as for a single file's link.
            PublicShareOptionModel = publicShareOptionModel;
            PublicShareOptionModel.LoadSettings(false);
            // While this stays false, GetEnableLinkParameters sends no password.
            PublicShareOptionModel.IsPasswordAllowed = false;
            // Passed on as IsUploadEnabled in the link parameters.
            PublicShareOptionModel.IsAutoUploadSetupEnabled = true;
        }

        public PublicShareOptionViewModel PublicShareOptionModel { get; }

        public string DescriptionText
        {
            get => descriptionText;
            set
            {
                // Equal values raise no change notification.
                if (value == descriptionText)
                {
                    return;
                }

                descriptionText = value;
                NotifyOfPropertyChange(() => DescriptionText);
            }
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
                // Settings made for this mail are not kept as a permanent answer.
                CheckBoxValue = false;
                NotifyOfPropertyChange(() => IsPublicLinkExpanderExpanded);
            }
        }

        /// <summary>
        /// Null when the link settings were not opened: the stored defaults then apply. FileId is
        /// left for the uploader to set per file.
        /// </summary>
        public PublicLinkParameters GetEnableLinkParameters()
        {
            if (!IsPublicLinkExpanderExpanded)
            {
                return null;
            }

            var model = PublicShareOptionModel;
            var downloadMode = PublicLinkDownloadMode.None;
            // Any share option that allows download turns download on. PDF documents get the PDF
            // mode and other files the original. Otherwise the mode stays None.
            if (model.PublicShareOptionsDownloadOnly || model.PublicShareOptionsViewDownload || model.PublicShareOptionsViewDownloadEdit)
            {
                downloadMode = model.IsPdfDocument ? PublicLinkDownloadMode.PortableDocumentFormat : PublicLinkDownloadMode.Original;
            }

            int? accessCount = null;
            // The checks come before the conversion, which throws on text that is not a whole
            // Int32 number. Blank text leaves the count null.
            if (model.IsAutoExpireAccessCountAllowed && model.AccessCountIsValid() && !string.IsNullOrWhiteSpace(model.AccessCount))
            {
                accessCount = Convert.ToInt32(model.AccessCount);
            }

            // FileUploadLimit is entered in megabytes and sent in bytes: 10 gives 10,485,760. Each
            // optional value stays null unless its feature is allowed and set.
            return new PublicLinkParameters
            {
                Password = model.IsPasswordAllowed ? model.SharePassword : null,
                DownloadMode = downloadMode,
                IsUploadEnabled = model.IsAutoUploadSetupEnabled,
                DurationTime = model.IsAutoExpireDateAllowed ? model.GetDurationTimeFromSelectedValue() : (long?)null,
                AccessCount = accessCount,
                FileUploadLimit = model.CanIsFileUploadLimitEnabled && model.IsFileUploadLimitEnabled && model.FileUploadLimit.HasValue
                    ? FileSize.ToBytes(model.FileUploadLimit.Value)
                    : (long?)null,
                ShareOption = model.ShareOption,
                IsEmailValidationEnabled = model.IsEmailValidationEnabled
            };
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Set after the base call, so this title replaces any title from the options.
            DisplayName = LocalizedStrings.CheckBoxDialogView_Title;
            // One flag chooses all five texts, so they are always singular or plural together.
            bool plural = DialogOptions.UsePluralLocalization;
            DescriptionText = plural ? LocalizedStrings.CheckBoxDialogView_Description_Plural : LocalizedStrings.CheckBoxDialogView_Description;
            ButtonYesContent = plural ? LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Content_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Content;
            ButtonNoContent = plural ? LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Content_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Content;
            ButtonYesTooltip = plural ? LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Tooltip_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachPublicLink_Tooltip;
            ButtonNoTooltip = plural ? LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Tooltip_Plural : LocalizedStrings.CheckBoxDialogView_Button_AttachOriginalFile_Tooltip;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            // Closing the window without a button cancels sending.
            if (close && Result == ExtendedDialogResult.Empty)
            {
                Result = new ExtendedDialogResult(DialogSimpleResult.Cancel, CheckBoxValue);
            }
        }
    }
}
