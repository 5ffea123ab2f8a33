using System.Threading;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Error dialog shown when attachments could not be uploaded automatically. It offers only the
    /// Ok button and a "don't show again" box; the caller reads Result after it closes.
    /// </summary>
    public class AutomaticUploadErrorViewModel : BaseDialogViewModel
    {
        public AutomaticUploadErrorViewModel(IViewModelComposite composite) : base(composite)
        {
            IsYesButtonVisible = false;
            IsNoButtonVisible = false;
            IsCancelButtonVisible = false;
            IsCheckBoxVisible = true;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // Without a title in the options the window is named after the failed upload.
            if (string.IsNullOrWhiteSpace(DialogOptions.TitleName))
            {
                DisplayName = LocalizedStrings.UploadAttachmentsProgressView_ErrorMessage_Title;
            }
        }
    }
}
