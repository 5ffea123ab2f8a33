/*
 * View model for the screen shown after an upload. It displays the uploaded file and parent folder
 * names and lets the user create a public link, attach, or close. InitializeModel must run first:
 * it writes the uploaded file into the injected FileInformationViewModel, which backs
 * UploadedFileInfo, and fills the displayed names. CreatePublicLink opens one of two settings
 * dialogs depending on the shared IsOfficeWebshares flag. On confirmation it enables and lists
 * links through the client API service and closes with true only when an enabled link results. The
 * CancellationTokenSource is shared with that service and is cancelled by CloseWindow.
 */
using Autofac;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class UploadFileDoneViewModel : BaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The injected model is stored in the field directly, bypassing the UploadedFileModel
        /// setter, so no change notification fires here.
        /// </summary>
        public UploadFileDoneViewModel(IViewModelComposite composite, FileInformationViewModel fileInformationViewModel) : base(composite)
        {
            CancellationToken = new CancellationTokenSource();
            uploadedFileModel = fileInformationViewModel;
        }

        /// <summary>
        /// Passed to each CalrofenClientApiService created by CreatePublicLink; once CloseWindow
        /// cancels it, it stays cancelled for any later request.
        /// </summary>
        public CancellationTokenSource CancellationToken { get; set; }

        public FileInfo ParentFolderInfo { get; set; }

        /// <summary>
        /// Has no storage of its own: it reads and writes through the current UploadedFileModel and
        /// raises no change notification.
        /// </summary>
        public FileInfo UploadedFileInfo
        {
            get { return uploadedFileModel.SelectedFileInfo; }
            set { uploadedFileModel.SelectedFileInfo = value; }
        }

        private FileInformationViewModel uploadedFileModel;

        public FileInformationViewModel UploadedFileModel
        {
            get { return uploadedFileModel; }
            set
            {
                // Reference comparison skips notifications when the same model is set again.
                if (value == uploadedFileModel) return;

                uploadedFileModel = value;
                NotifyOfPropertyChange(() => UploadedFileModel);
            }
        }

        private string uploadedFileName;

        public string UploadedFileName
        {
            get { return uploadedFileName; }
            set
            {
                if (value == uploadedFileName) return;

                uploadedFileName = value;
                NotifyOfPropertyChange(() => UploadedFileName);
            }
        }

        private string parentFolderName;

        public string ParentFolderName
        {
            get { return parentFolderName; }
            set
            {
                if (value == parentFolderName) return;

                parentFolderName = value;
                NotifyOfPropertyChange(() => ParentFolderName);
            }
        }

        /// <summary>
        /// Caliburn.Micro uses this as the guard for the CreatePublicLink action; its value follows
        /// IsLinkable of the uploaded file, and nothing here notifies when it changes.
        /// </summary>
        public bool CanCreatePublicLink
        {
            get { return UploadedFileInfo.IsLinkable; }
        }

        public async void CreatePublicLink()
        {
            var fileInfo = UploadedFileModel.SelectedFileInfo;
            // With no selected file the method only logs and returns, and the window stays open.
            if (fileInfo == null)
            {
                Log.Error("Cannot create public link from uploaded file info because it is null.");
                return;
            }

            // The settings view model, the wrapper view model and the shared data come from the
            // IoC container; the shared data decides which dialog is shown.
            var vm = IoC.Get<PublicLinkSettingsViewModel>();
            var ws = IoC.Get<PublicShareSettingsWrapViewModel>();
            var sd = IoC.Get<SharedData>();

            vm.IsEditMode = false;
            vm.FileInfo = fileInfo;

            // Fixed 1020 by 550, non-resizable window for the Office webshares dialog.
            var settingsOfficeWebshares = WpfHelpers.GetDefaultWindowSettings(BrandingImages);
            settingsOfficeWebshares.MinWidth = 1020;
            settingsOfficeWebshares.MinHeight = 550;
            settingsOfficeWebshares.Width = 1020;
            settingsOfficeWebshares.Height = 550;
            settingsOfficeWebshares.ResizeMode = ResizeMode.NoResize;
            settingsOfficeWebshares.SizeToContent = SizeToContent.Manual;

            // Default settings made 100 units taller, minimum height included, for the wrapper
            // dialog; for example, a default height of 400 becomes 500.
            WindowsSettings settings = WpfHelpers.GetDefaultWindowSettings(BrandingImages);
            settings.Height = settings.Height + 100;
            settings.MinHeight = settings.MinHeight + 100;

            ws.DisplayName = fileInfo.Name;
            ws.FileInfo = fileInfo;

            vm.FileName = fileInfo.Name;

            // .Result blocks until the dialog task completes; vm is shown when IsOfficeWebshares
            // is true, and ws is shown otherwise, each with its own settings dictionary.
            var dialogResult = sd.IsOfficeWebshares ? WindowManager.ShowDialogAsync(vm, null, settingsOfficeWebshares.ToDictionary()).Result : WindowManager.ShowDialogAsync(ws, null, settings.ToDictionary()).Result;

            // A null or false result skips all link work and leaves the window open.
            if (dialogResult == true)
            {
                var client = new CalrofenClientApiService(LocalizedStrings, CancellationToken);
                // Errors are logged and turned into a message: the localized friendly text for a
                // ClientApiException, the raw message otherwise. The message is stored in
                // ErrorMessage and shown in a message box.
                client.OnError((message, ex) =>
                {
                    Log.Error(ex, "Failed to create public link.");

                    var clientApiException = ex as ClientApiException;
                    ErrorMessage = clientApiException != null ? clientApiException.GetUserFriendlyMessage(LocalizedStrings) : message;

                    MessageBox.Show(
                        LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Description_Format(ErrorMessage),
                        LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Title);
                });

                client.OnProgress(message => { ErrorMessage = message; });

                // Only the wrapper dialog path enables a link with the parameters collected by ws;
                // in webshares mode the existing links are only listed.
                if (!sd.IsOfficeWebshares)
                {
                    var parameters = ws.GetEnableLinkParameters();
                    await client.LinkEnableAsync(LocalizedStrings.PublicLinkSettingsView_LinkEnable_Progress, parameters,
                        publicLink =>
                        {
                            fileInfo.PublicLink = publicLink;
                            fileInfo.IsPublicLink = true;
                        });
                }

                // Refreshes the file's link state from the server: the first returned link becomes
                // PublicLink, and an empty list marks an existing local link as disabled.
                await client.LinkListAsync(LocalizedStrings.PublicLinkSettingsView_LinkEnable_Progress, fileInfo.FileId, publicLinks =>
                {
                    var publicLinkInfos = publicLinks.ToList();
                    if (publicLinkInfos.Count < 1)
                    {
                        if (fileInfo.PublicLink != null)
                        {
                            fileInfo.PublicLink.IsDisabled = true;
                        }

                        return;
                    }

                    var pli = publicLinkInfos[0];
                    fileInfo.PublicLink = pli;
                    fileInfo.IsPublicLink = true;
                });

                // Closes with true only for an enabled link. For example, an empty list with an
                // earlier local link disables that link, so the window closes with false.
                if (fileInfo.IsPublicLink && fileInfo.PublicLink != null && !fileInfo.PublicLink.IsDisabled)
                {
                    await TryCloseAsync(true);
                }
                else
                {
                    await TryCloseAsync(false);
                }
            }
        }

        /// <summary>
        /// Closes with true without creating or checking any link.
        /// </summary>
        public void AttachTeamLink()
        {
            TryCloseAsync(true);
        }

        public void CloseWindow()
        {
            // Cancels the shared token first, so requests made with it see the cancellation before
            // the window closes.
            CancellationToken.Cancel();
            TryCloseAsync(false);
        }

        /// <summary>
        /// Neither argument may be null, since Name is read from both; the uploaded file goes into
        /// UploadedFileModel, which must already be set.
        /// </summary>
        internal void InitializeModel(FileInfo parentFolderInfo, FileInfo uploadedFileInfo)
        {
            ParentFolderInfo = parentFolderInfo;
            UploadedFileModel.SelectedFileInfo = uploadedFileInfo;
            UploadedFileName = uploadedFileInfo.Name;
            ParentFolderName = parentFolderInfo.Name;
        }

        /// <summary>
        /// The title is set after base activation, on every activation.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            DisplayName = LocalizedStrings.BaseView_AttachLink_Title;
        }

        /// <summary>
        /// The title image comes from the branding images when the screen is first initialized.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            TitleImageName = BrandingImages.GetWindowTitleImage();
        }
    }
}
