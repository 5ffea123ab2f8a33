/*
 * Base class for windows that browse project files: it keeps the selected FileInfo, fetches that
 * file's thumbnail, and derives the public-link button texts and tooltips from the selection's
 * link state. Assigning SelectedFileInfo clears ErrorMessage, starts LoadThumbnailAsync and runs
 * SelectedFileInfoPropertyChanged, which subclasses extend. When a thumbnail load ends, the class
 * calls back through OnIsLoadingThumbnailChanged. On close, the list's breadcrumb and selected
 * item are cached under keys built from the concrete type name, and OnViewLoaded restores them
 * from the same keys. Each instance creates one CancellationTokenSource in its constructor, passes
 * it to the API service calls, and CloseWindow cancels it.
 */
using NLog;
using Calrofen.OutlookPlugin.Annotations;
using Calrofen.OutlookPlugin.ClientApi;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public abstract class ProjectsViewModel : BaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private bool enablePublicLink;

        private FileListViewModel fileListModel;

        private FileInfo selectedFileInfo;

        private bool isLoadingThumbnail;

        protected ProjectsViewModel()
        {
            // Created once per instance and never replaced; once cancelled, it stays cancelled for
            // the rest of the instance's life.
            CancellationToken = new CancellationTokenSource();
        }

        protected ProjectsViewModel(IViewModelComposite composite) : base(composite)
        {
            CancellationToken = new CancellationTokenSource();
        }

        public bool EnablePublicLink
        {
            get { return enablePublicLink; }
            set
            {
                if (value == enablePublicLink)
                {
                    return;
                }

                enablePublicLink = value;
                NotifyOfPropertyChange(() => EnablePublicLink);
            }
        }

        public FileListViewModel FileListModel
        {
            get { return fileListModel; }
            set
            {
                if (value == fileListModel)
                {
                    return;
                }

                fileListModel = value;
                NotifyOfPropertyChange(() => FileListModel);
            }
        }

        public FileInfo SelectedFileInfo
        {
            get { return selectedFileInfo; }
            set
            {
                // Reference comparison; reselecting the same instance neither clears ErrorMessage
                // nor reloads the thumbnail.
                if (value == selectedFileInfo)
                {
                    return;
                }

                ErrorMessage = null;
                selectedFileInfo = value;
                // Not awaited. The method runs synchronously up to its first await, so
                // IsLoadingThumbnail is already true when the notifications below go out, and it
                // catches its own errors.
                LoadThumbnailAsync();
                SelectedFileInfoPropertyChanged();
            }
        }

        public bool ShowOnlyFoldersInTreeView { get; set; }

        /// <summary>
        /// Edit texts are shown when IsValidPublicLink is true and create texts otherwise; a
        /// disabled link counts as no link.
        /// </summary>
        public string CreatePublicLinkButtonText
        {
            get
            {
                if (IsValidPublicLink())
                {
                    return LocalizedStrings.BaseView_Button_EditPublicLink_Content;
                }

                return LocalizedStrings.BaseView_Button_CreatePublicLink_Content;
            }
        }

        public string CreatePublicLinkButtonTooltip
        {
            get
            {
                if (IsValidPublicLink())
                {
                    return LocalizedStrings.BaseView_Button_EditPublicLink_Tooltip;
                }

                return LocalizedStrings.BaseView_Button_CreatePublicLink_Tooltip;
            }
        }

        public string AttachTeamLinkButtonText
        {
            get
            {
                // The test is reversed here: the public-link texts appear only for a valid link,
                // and the team-link texts in every other case.
                if (!IsValidPublicLink())
                {
                    return LocalizedStrings.BaseView_Button_AttachTeamLink_Content;
                }

                return LocalizedStrings.BaseView_Button_AttachPublicLink_Content;
            }
        }

        public string AttachTeamLinkButtonTooltip
        {
            get
            {
                if (!IsValidPublicLink())
                {
                    return LocalizedStrings.BaseView_Button_AttachTeamLink_Tooltip;
                }

                return LocalizedStrings.BaseView_Button_AttachPublicLink_Tooltip;
            }
        }

        public bool IsLoadingThumbnail
        {
            get { return isLoadingThumbnail; }
            set
            {
                if (value == isLoadingThumbnail)
                {
                    return;
                }

                // Only the true-to-false transition calls the hook, and it runs before the field
                // is updated, so an override that reads IsLoadingThumbnail still sees true.
                if (isLoadingThumbnail && !(value))
                {
                    OnIsLoadingThumbnailChanged();
                }

                isLoadingThumbnail = value;
                NotifyOfPropertyChange(() => IsLoadingThumbnail);
            }
        }

        public bool IsUserAuthenticated { get; set; }

        /// <summary>
        /// Null when there is no list model or no parent folder.
        /// </summary>
        internal FileInfo ParentFolder => FileListModel?.ParentFolder?.FileInfo;

        /// <summary>
        /// Occurs when closing window. It means a user canceling the progress for Tasks.
        /// </summary>
        protected CancellationTokenSource CancellationToken { get; private set; }

        /// <summary>
        /// Occurs when a user closes the window.
        /// </summary>
        [UsedImplicitly]
        public void CloseWindow()
        {
            // Cancels the shared source before closing with a false result, so catch blocks that
            // check IsCancellationRequested log a user cancel rather than an error.
            CancellationToken.Cancel();
            TryCloseAsync(false);
        }

        /// <summary>
        /// Occurs when a user refreshes a project.
        /// </summary>
        [UsedImplicitly]
        public async Task RefreshProjects()
        {
            Log.Debug("Refresh Projects action BEGIN");

            try
            {
                await FileListModel.RefreshProjects();
            }
            catch (TaskCanceledException ex)
            {
                // A cancellation counts as an error only when this window did not request it;
                // either way the method goes on to clear the notification.
                if (CancellationToken.IsCancellationRequested)
                {
                    Log.Trace("User cancelled execution.");
                }
                else
                {
                    Log.Error(ex, "Failed to reload project.");
                }
            }
            catch (Exception ex)
            {
                // Any other failure is shown to the user and closes the window, skipping the
                // notification reset below.
                Log.Error(ex, "Failed to reload project.");
                MessageBox.Show(LocalizedStrings.BaseView_Error_FailedToShowWindow_Description_Format(ex.Message), LocalizedStrings.BaseView_AttachLink_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                await TryCloseAsync(false);
                return;
            }
            ShowNotificationMessage(null);
        }

        /// <summary>
        /// Occurs when a user needs to load thumbnail when switching between projects and files list.
        /// </summary>
        public async Task LoadThumbnailAsync()
        {
            // Folders and files without a thumbnail URL get no load, and IsLoadingThumbnail is
            // left unchanged.
            if (SelectedFileInfo == null || SelectedFileInfo.IsFolder)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedFileInfo.ThumbnailUrl))
            {
                return;
            }

            // Captured so the image goes onto, and the log names, the file that was selected when
            // the download started, even if the selection changes before it completes.
            FileInfo fi = SelectedFileInfo;
            try
            {
                IsLoadingThumbnail = true;

                CalrofenClientApiService service = new CalrofenClientApiService(LocalizedStrings, CancellationToken);
                using (Stream stream = await service.DownloadUriContentAsync(fi.ThumbnailUrl))
                {
                    BitmapImage src = new BitmapImage();

                    src.BeginInit();
                    // OnLoad makes EndInit read the whole stream into the bitmap, so disposing the
                    // stream at the end of the using block leaves the image usable.
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.StreamSource = stream;
                    src.EndInit();

                    fi.Thumbnail = src;
                }
            }
            catch (TaskCanceledException ex)
            {
                if (CancellationToken.IsCancellationRequested)
                {
                    Log.Trace(string.Format("User cancelled execution to load thumbnail message of SelectedFileInfo (Id={0}).", fi.FileId));
                }
                else
                {
                    Log.Error(ex, string.Format("Canceled to load thumbnail message of SelectedFileInfo (Id={0}).", fi.FileId));
                }
            }
            catch (ClientApiException ex)
            {
                // API errors are only logged with their ErrorCode; a missing thumbnail does not
                // affect the selection.
                Log.Error(string.Format("Failed to load thumbnail message of SelectedFileInfo (Id={0}). Reason: {1} ErroCode: {2}", fi.FileId, ex.Message, ex.ErrorCode));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to load thumbnail of SelectedFileInfo (Id={0})", fi.FileId);
            }
            finally
            {
                // Resetting to false triggers OnIsLoadingThumbnailChanged, so the view rebinds to
                // the new thumbnail even after a failure. When an earlier download already reset
                // it, the change is announced here.
                if (!IsLoadingThumbnail)
                {
                    OnIsLoadingThumbnailChanged();
                }
                // Example: selecting A sets the flag to true, and selecting B before A ends leaves
                // it true. A's finally sees true and resets it, which fires the hook. B's finally
                // then finds it false, calls the hook itself, and the reset is a no-op.
                IsLoadingThumbnail = false;
            }
        }

        public virtual void OnIsLoadingThumbnailChanged()
        {
            // The notification uses the property path SelectedFileInfo.Thumbnail; overrides add
            // further refreshes.
            NotifyOfPropertyChange(() => SelectedFileInfo.Thumbnail);
        }

        /// <summary>
        /// Occurs when a new folder is created. It displays a file list section of newly created folder.
        /// </summary>
        internal async Task ShowNewFolder(FileInfo newFolder)
        {
            // The list is reloaded before the item is selected by id; with a null folder, only the
            // refresh happens.
            await RefreshProjects();

            if (newFolder != null)
            {
                SelectFileListItem(newFolder.FileId);
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Deactivating without closing leaves the list position uncached and the list active.
            if (!close)
            {
                return;
            }

            // Save the parent folder or the folder selected when we go back and forth between a specific window (ex. AttachFileView or ProjectManagerView).
            FileListModel.Cache.AddToCache(GetType().Name + "_BreadCrumbLastItem", FileListModel.BreadCrumbList.LastOrDefault());
            // GetType().Name is the concrete subclass, so each window type keeps its own entries;
            // OnViewLoaded reads these same keys back.
            FileListModel.Cache.AddToCache(GetType().Name + "_SelectedItem", FileListModel.SelectedFileListItem);

            FileListModel.Deactivate(close);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            try
            {
                // The breadcrumb is restored before the selected item, in the same order in which
                // they were saved.
                FileListModel.SelectedBreadCrumbItem = FileListModel.Cache.GetSelectedItem(GetType().Name + "_BreadCrumbLastItem");
                FileListModel.SelectedFileListItem = FileListModel.Cache.GetSelectedItem(GetType().Name + "_SelectedItem");
            }
            catch (TaskCanceledException ex)
            {
                if (CancellationToken.IsCancellationRequested)
                {
                    Log.Trace("User cancelled execution.");
                }
                else
                {
                    Log.Error(ex, "Failed to initialize window " + GetType().Name + ".");
                }
            }
            catch (ClientApiException ex)
            {
                // A ClientApiException shows its own message and closes the window without
                // resetting the notification.
                Log.Error(ex, "Unable to authenticate user.");
                MessageBox.Show(ex.Message, LocalizedStrings.BaseView_AttachLink_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                TryCloseAsync(false);
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to initialize window " + GetType().Name + ".");
                MessageBox.Show(LocalizedStrings.BaseView_Error_FailedToShowWindow_Description_Format(ex.Message), LocalizedStrings.BaseView_AttachLink_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                TryCloseAsync(false);
                return;
            }
            // Reached after a successful or cancelled restore, and clears any notification.
            ShowNotificationMessage(null);
        }

        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            return base.OnActivateAsync(cancellationToken);
        }

        protected virtual void SelectedFileInfoPropertyChanged()
        {
            NotifyOfPropertyChange(() => SelectedFileInfo);
            NotifyOfPropertyChange(() => CreatePublicLinkButtonText);
            NotifyOfPropertyChange(() => AttachTeamLinkButtonText);
            NotifyOfPropertyChange(() => CreatePublicLinkButtonTooltip);
            NotifyOfPropertyChange(() => AttachTeamLinkButtonTooltip);
        }

        /// <summary>
        /// A link counts only when it is flagged, present and not disabled; AttachFileViewModel
        /// uses the same test to choose edit mode.
        /// </summary>
        private bool IsValidPublicLink()
        {
            return SelectedFileInfo != null &&
                   SelectedFileInfo.IsPublicLink &&
                   SelectedFileInfo.PublicLink != null &&
                   !SelectedFileInfo.PublicLink.IsDisabled;
        }

        private void SelectFileListItem(long fileId)
        {
            FileListModel.SelectFileListItem(fileId);
        }
    }
}
