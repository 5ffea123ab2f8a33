/*
 * Runs the dialog that creates a folder under a chosen parent folder. InitializeModel must set the
 * parent before CreateNewFolder runs, because CreateNewFolder reads ParentFolderInfo.FileId. The
 * typed name drives change notifications for the CreateNewFolder guard and is checked against the
 * characters that Path reports as invalid in file names. On success the created folder is stored
 * in AddedFolderInfo and the dialog closes with true. On failure ErrorMessage is set and the
 * dialog stays open. CloseWindow and the request share one token source, so closing the dialog
 * ends a pending request as a user cancel.
 */
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class AddFolderViewModel : BaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private string newFolderName;

        public AddFolderViewModel(IViewModelComposite composite) : base(composite)
        {
            // Created once per view model and never replaced, so after CloseWindow cancels it, any
            // later request made with it starts already cancelled.
            CancellationToken = new CancellationTokenSource();
        }

        public string ParentFolderName { get; private set; }
        public CancellationTokenSource CancellationToken { get; set; }
        public FileInfo ParentFolderInfo { get; set; }
        public FileInfo AddedFolderInfo { get; set; }

        public string NewFolderName
        {
            get => newFolderName;
            set
            {
                if (value == newFolderName)
                {
                    return;
                }

                newFolderName = value;
                NotifyOfPropertyChange("NewFolderName");
                // CanCreateNewFolder is computed from the name, so its change is raised here too.
                // By Caliburn.Micro convention it guards the CreateNewFolder action.
                NotifyOfPropertyChange("CanCreateNewFolder");
            }
        }

        public bool CanCreateNewFolder => IsNewFolderNameValid();

        public override string ValidateProperty(string name)
        {
            var errorMessage = string.Empty;

            // Null or empty names are skipped, so a fresh dialog shows no error before the user
            // types. Only a name made of whitespace, such as "  ", gets the empty-field message.
            if (name == nameof(NewFolderName) && !string.IsNullOrEmpty(NewFolderName))
            {
                if (string.IsNullOrWhiteSpace(NewFolderName))
                {
                    errorMessage = LocalizedStrings.AddFolderView_NewFolderName_Validation_EmptyField;
                }
                else if (!IsNewFolderNameValid())
                {
                    // For example, "a/b" reaches this branch, because '/' is one of
                    // Path.GetInvalidFileNameChars.
                    errorMessage = LocalizedStrings.AddFolderView_NewFolderName_Validation_InvalidCharacters;
                }
            }

            // Also runs for every other property name and then sets an empty string, so validating
            // any field clears an earlier error text.
            ErrorMessage = errorMessage;
            return errorMessage;
        }

        public bool IsNewFolderNameValid()
        {
            // Fails on null or whitespace-only names, or when any character is in the platform's
            // invalid file-name set.
            return !string.IsNullOrWhiteSpace(NewFolderName) && NewFolderName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public void CloseWindow()
        {
            // Cancels before closing, so a pending AddNewFolderAsync ends in the
            // TaskCanceledException handler below and is only traced, not shown.
            CancellationToken.Cancel();
            TryCloseAsync(false);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. Every exception is handled inside and
        /// turned into ErrorMessage.
        /// </summary>
        public async void CreateNewFolder()
        {
            Log.Trace("Create new Folder");
            try
            {
                // Clears the previous error before each attempt, so a retry does not keep showing
                // a stale message.
                ErrorMessage = "";

                if (!IsNewFolderNameValid())
                {
                    // An invalid name is only logged here. The request is still sent, and the
                    // server's reply decides the outcome.
                    Log.Debug("New folder name contains unsupported characters (Name={0}). We will try to create the folder.", NewFolderName);
                }

                AddedFolderInfo = await CreateClientApiClient().AddNewFolderAsync(NewFolderName, ParentFolderInfo.FileId, CancellationToken.Token);
            }
            catch (TaskCanceledException ex)
            {
                // A TaskCanceledException without a requested cancel did not come from this
                // dialog, such as a timeout, so it is logged as an error and shown.
                if (CancellationToken.IsCancellationRequested)
                {
                    Log.Trace("User cancelled execution.");
                }
                else
                {
                    Log.Error(ex, $"Failed to initialize window ({nameof(AddFolderViewModel)}).");
                    ErrorMessage = ex.Message;
                }
                return;
            }
            catch (ClientApiException clientApiEx)
            {
                // The "operationFailed" code is shown as the folder-exists message and is not
                // logged.
                if (clientApiEx.ErrorCode == "operationFailed")
                {
                    ErrorMessage = LocalizedStrings.UploadFileDestinationView_Error_FolderNameExists;
                    return;
                }
                ErrorMessage = clientApiEx.GetUserFriendlyMessage(LocalizedStrings);
                Log.Debug(clientApiEx, "Failed to add new folder to the FileInfo parent (Id={0}).", ParentFolderInfo.FileId);
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to add new folder to the FileInfo parent (Id={0}).", ParentFolderInfo.FileId);
                ErrorMessage = ex.Message;
                return;
            }
            // Reached after success. The handlers return first and leave the dialog open with
            // ErrorMessage set, or closed by the user's cancel.
            await TryCloseAsync(true);
        }

        internal void InitializeModel(FileInfo parentFolderInfo)
        {
            // Must run before CreateNewFolder, which reads FileId from this value.
            ParentFolderInfo = parentFolderInfo;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            Log.Trace("-- AddFolderViewModel.OnActivate() --");
            DisplayName = LocalizedStrings.AddFolderView_Title;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            Log.Trace("-- AddFolderViewModel.OnInitialize() --");
            // The base class has already set the same image. The setter skips equal values, so
            // this raises no second notification.
            TitleImageName = BrandingImages.GetWindowTitleImage();
        }
    }
}
