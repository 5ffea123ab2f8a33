using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.Annotations;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Dialog for choosing a folder and uploading a file into it. It closes with true once the file
    /// is uploaded and the user chose its link; UploadedFileInfo then holds the file and the link to
    /// insert.
    /// </summary>
    public class UploadFileDestinationViewModel : ProjectsViewModel, IHandle<FileListSelectionChangedEvent>, IHandle<LoginNotificationMessage>
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IEventAggregator events;

        private string titleText;

        public UploadFileDestinationViewModel(IViewModelComposite composite, FileListViewModel fileListModel, IEventAggregator eventAggregator) : base(composite)
        {
            events = eventAggregator;
            // Unsubscribed in OnDeactivateAsync when the dialog closes.
            events.SubscribeOnPublishedThread(this);

            // Files cannot be a destination, so the list shows folders only.
            ShowOnlyFoldersInTreeView = true;
            FileListModel = fileListModel;
            FileListModel.ShowOnlyFolders = true;
        }

        public FileInfo UploadedFileInfo { get; private set; }

        public string TitleText
        {
            get => titleText;
            set
            {
                if (value == titleText)
                {
                    return;
                }

                titleText = value;
                NotifyOfPropertyChange(() => TitleText);
            }
        }

        public Task HandleAsync(FileListSelectionChangedEvent message, CancellationToken cancellationToken)
        {
            SelectedFileInfo = message.FileInfo;
            return Task.CompletedTask;
        }

        public Task HandleAsync(LoginNotificationMessage message, CancellationToken cancellationToken)
        {
            ShowNotificationMessage(message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates a folder in the folder being shown, or in the selected project at project level,
        /// and selects it.
        /// </summary>
        [UsedImplicitly]
        public async Task AddNewFolder()
        {
            ErrorMessage = null;
            FileInfo parent = ParentFolder != null && ParentFolder.FileId > 0 ? ParentFolder : SelectedFileInfo;
            if (!IsFolder(parent))
            {
                ErrorMessage = LocalizedStrings.UploadFileDestinationView_Error_NoFileSelected;
                return;
            }

            var addFolderViewModel = IoC.Get<AddFolderViewModel>();
            addFolderViewModel.InitializeModel(parent);
            if (await WindowManager.ShowDialogAsync(addFolderViewModel, null, GetSmallDialogSettings()) == true)
            {
                await ShowNewFolder(addFolderViewModel.AddedFolderInfo);
            }
        }

        /// <summary>
        /// Lets the user pick a file, uploads it to the selected folder (or to the folder being
        /// shown when it has no subfolders), then asks which link to attach.
        /// </summary>
        [UsedImplicitly]
        public async Task UploadAndAttachLink()
        {
            ErrorMessage = null;
            FileInfo folder = SelectedFileInfo ?? ParentFolder;
            if (!IsFolder(folder))
            {
                ErrorMessage = LocalizedStrings.UploadFileDestinationView_Error_NoFileSelected;
                return;
            }

            if (!folder.CanUpload)
            {
                ErrorMessage = LocalizedStrings.UploadFileDestinationView_Error_Permissions_Format(folder.Name);
                return;
            }

            var fileDialog = new Microsoft.Win32.OpenFileDialog { Title = LocalizedStrings.UploadFileDestinationView_Title };
            if (fileDialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                FileInfo uploadedFile = await UploadFileAsync(fileDialog.FileName, folder);
                if (uploadedFile == null)
                {
                    return;
                }

                var uploadFileDoneViewModel = IoC.Get<UploadFileDoneViewModel>();
                uploadFileDoneViewModel.InitializeModel(folder, uploadedFile);
                if (await WindowManager.ShowDialogAsync(uploadFileDoneViewModel, null, GetSmallDialogSettings()) != true)
                {
                    return;
                }

                // A public link made in the done dialog is the link to attach instead of the team link.
                if (uploadedFile.IsPublicLink && uploadedFile.PublicLink != null && !uploadedFile.PublicLink.IsDisabled)
                {
                    uploadedFile.FileLink = uploadedFile.PublicLink.FileLink;
                }

                UploadedFileInfo = uploadedFile;
                await TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to upload file to folder (Id={0}).", folder.FileId);
                ErrorMessage = LocalizedStrings.UploadFileDestinationView_Error_Unknown_Format(ex.Message);
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            DisplayName = LocalizedStrings.UploadFileDestinationView_Title;
            TitleText = LocalizedStrings.UploadFileDestinationView_Description_Part1 + " " + LocalizedStrings.UploadFileDestinationView_Description_Part2;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            if (close)
            {
                CancellationToken.Cancel();
                events.Unsubscribe(this);
            }
        }

        private static bool IsFolder(FileInfo fileInfo)
        {
            // The project-list crumb and loading placeholders are not real folders.
            return fileInfo != null && fileInfo.IsFolder && !fileInfo.IsDummyFileInfo();
        }

        /// <summary>
        /// Runs the upload in the progress dialog. A name conflict asks whether to keep both files or
        /// overwrite, and uploads again with that choice. Null when the upload failed or was cancelled.
        /// </summary>
        private async Task<FileInfo> UploadFileAsync(string filePath, FileInfo folder)
        {
            WindowsSettings progressSettings = WpfHelpers.GetDefaultWindowSettings(BrandingImages);
            progressSettings.Width = 590;
            progressSettings.Height = 210;
            progressSettings.MinWidth = 590;
            progressSettings.MinHeight = 210;
            progressSettings.ResizeMode = ResizeMode.NoResize;
            progressSettings.SizeToContent = SizeToContent.Manual;

            UploadConflictOption uploadConflict = UploadConflictOption.None;
            while (true)
            {
                var uploadProgressViewModel = IoC.Get<UploadFileProgressViewModel>();
                uploadProgressViewModel.InitializeModel(filePath, folder, uploadConflict);
                Log.Info("Uploading file to folder (Id={0}) with conflict option {1}.", folder.FileId, uploadConflict);
                if (await WindowManager.ShowDialogAsync(uploadProgressViewModel, null, progressSettings.ToDictionary()) == true)
                {
                    return uploadProgressViewModel.UploadedFileInfo;
                }

                // Only a name conflict leaves the progress dialog with Ask; other failures were shown there.
                if (uploadProgressViewModel.UploadConflict != UploadConflictOption.Ask)
                {
                    return null;
                }

                var uploadConflictViewModel = IoC.Get<UploadConflictViewModel>();
                uploadConflictViewModel.Initialize(new ExtendedDialogOptions
                {
                    MainDescription = LocalizedStrings.UploadConflictView_MainDescription_Content_Format(folder.Name)
                });
                uploadConflictViewModel.DescriptionText = Path.GetFileName(filePath);
                await WindowManager.ShowDialogAsync(uploadConflictViewModel, null, GetSmallDialogSettings());

                uploadConflict = uploadConflictViewModel.UploadConflict;
                if (uploadConflict == UploadConflictOption.Ask)
                {
                    Log.Trace("User cancelled the upload of a conflicting file.");
                    return null;
                }
            }
        }

        private System.Collections.Generic.IDictionary<string, object> GetSmallDialogSettings()
        {
            WindowsSettings settings = WpfHelpers.GetDefaultWindowSettings(BrandingImages);
            settings.MinHeight = 170;
            settings.MinWidth = 510;
            settings.Height = null;
            settings.Width = null;
            settings.ResizeMode = ResizeMode.NoResize;
            settings.SizeToContent = SizeToContent.WidthAndHeight;
            return settings.ToDictionary();
        }
    }
}
