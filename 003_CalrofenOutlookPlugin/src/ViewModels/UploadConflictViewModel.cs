using System.Threading;
using System.Threading.Tasks;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Asked when the uploaded file already exists in the destination folder: keep both (Yes),
    /// overwrite (No) or cancel the upload.
    /// </summary>
    public class UploadConflictViewModel : BaseDialogViewModel
    {
        private string descriptionText;

        public UploadConflictViewModel(IViewModelComposite composite) : base(composite)
        {
            IsOkButtonVisible = false;
        }

        /// <summary>
        /// Name of the file that is already in the folder.
        /// </summary>
        public string DescriptionText
        {
            get => descriptionText;
            set
            {
                if (value == descriptionText)
                {
                    return;
                }

                descriptionText = value;
                NotifyOfPropertyChange(() => DescriptionText);
            }
        }

        /// <summary>
        /// The choice as an upload option; Ask means the upload was cancelled.
        /// </summary>
        public UploadConflictOption UploadConflict =>
            Result.Result == DialogSimpleResult.Yes ? UploadConflictOption.Rename
            : Result.Result == DialogSimpleResult.No ? UploadConflictOption.Overwrite
            : UploadConflictOption.Ask;

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            DisplayName = LocalizedStrings.UploadConflictView_Title;
            ButtonYesContent = LocalizedStrings.UploadConflictView_Button_KeepBoth_Content;
            ButtonYesTooltip = LocalizedStrings.UploadConflictView_Button_KeepBoth_Tooltip;
            ButtonNoContent = LocalizedStrings.UploadConflictView_Button_Overwrite_Content;
            ButtonNoTooltip = LocalizedStrings.UploadConflictView_Button_Overwrite_Tooltip;
        }
    }
}
