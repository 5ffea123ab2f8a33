/*
 * Presents a browsable list of projects, folders and files from the Calrofen client API, with
 * breadcrumb navigation, a case-insensitive name filter and a cache of previously loaded folder
 * contents keyed by parent folder id. Navigation goes through RowDoubleClick, BreadCrumbItemClick,
 * RefreshProjects and OnViewLoaded. Each path either reuses cached children or fetches them, then
 * rebuilds FileList through AddChildren and restores a selection by file id. Changing the
 * selection loads the item's extended details in the background, switches the column headers
 * between project and file wording and publishes a selection event. Errors, progress and
 * authentication results are turned into LoginNotificationMessage events on the shared event
 * aggregator.
 */
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.Annotations;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// View model that owns the visible file list, the breadcrumb trail and the cancellation source
    /// shared by all client API calls it starts.
    /// </summary>
    public class FileListViewModel : BaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared cache of item lists keyed by parent folder id; project lists are stored under
        /// StaticNodeToken (0) or under the projects' own ParentFolderId.
        /// </summary>
        private readonly ProjectListCache cache;
        private readonly IEventAggregator events;

        /// <summary>
        /// Replaced together with CancellationToken in OnViewLoaded, so a window that is reopened
        /// after closing gets a source that has not been cancelled.
        /// </summary>
        private CalrofenClientApiService clientApi;
        /// <summary>
        /// Items shown in the grid; when ShowOnlyFolders is set, non-folders are moved into
        /// excludedFileList instead of being dropped.
        /// </summary>
        private IObservableCollection<FileListItemViewModel> fileList = new BindableCollection<FileListItemViewModel>();
        private IObservableCollection<FileListItemViewModel> excludedFileList = new BindableCollection<FileListItemViewModel>();
        private FileListItemViewModel selectedFileListItem;
        private bool showOnlyFolders;
        private string filterString = string.Empty;
        private string headerSizeColumn;
        private string headerDateColumn;
        private string headerChangedByColumn;
        private string headerNameColumn;
        /// <summary>
        /// True while the project header texts are applied, false while the file header texts are
        /// applied; LoadHeaderLocalization uses it to switch only when the level changes.
        /// </summary>
        private bool isProjectLocalizationLoaded;
        private IObservableCollection<FileListItemViewModel> breadCrumbList = new BindableCollection<FileListItemViewModel>();
        /// <summary>
        /// Re-entrancy guard for RowDoubleClick, so a second double click is ignored while the
        /// first one is still loading a folder.
        /// </summary>
        private bool isDoubleClickActionExecuted;
        private FileListItemViewModel selectedBreadCrumbItem;
        /// <summary>
        /// Subscribes to the aggregator at once, so Deactivate must run with close set to true to
        /// unsubscribe again.
        /// </summary>
        public FileListViewModel(IViewModelComposite composite, IEventAggregator eventAggregator, ProjectListCache cache) : base(composite)
        {
            this.events = eventAggregator;
            this.events.SubscribeOnPublishedThread(this);
            this.cache = cache;

            CancellationToken = new CancellationTokenSource();
            clientApi = new CalrofenClientApiService(LocalizedStrings, CancellationToken);

            // Sorting and grouping are attached to the default view of the collection instance
            // that exists now, so they stay in effect only while FileList keeps that instance.
            var collectionView = CollectionViewSource.GetDefaultView(FileList);
            // Sorting on IsNotFolder ascending puts folders (false) before files (true); name,
            // date and size only break ties within each group.
            collectionView.SortDescriptions.Add(new SortDescription("FileInfo.IsNotFolder", ListSortDirection.Ascending));
            collectionView.SortDescriptions.Add(new SortDescription("FileInfo.Name", ListSortDirection.Ascending));
            collectionView.SortDescriptions.Add(new SortDescription("FileInfo.ModificationDateTime", ListSortDirection.Ascending));
            collectionView.SortDescriptions.Add(new SortDescription("FileInfo.FileSize", ListSortDirection.Ascending));
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription("FileInfo.IsNotFolder"));
        }

        public bool IsLoadingIndicator { get; set; }

        /// <summary>
        /// Selecting an item starts loading its extended details without awaiting them, then
        /// updates the headers and publishes the selection; LoadFileInfoAsync catches its own
        /// exceptions.
        /// </summary>
        public FileListItemViewModel SelectedFileListItem
        {
            get => selectedFileListItem;
            set
            {
                // Reassigning the same item does nothing, so no detail load or selection event is
                // repeated.
                if (value == selectedFileListItem)
                    return;

                selectedFileListItem = value;
                // When the details arrive, LoadFileInfoAsync calls SelectedFileListItemChanged
                // again, so listeners can receive two selection events for one selection.
                LoadFileInfoAsync(selectedFileListItem);
                SelectedFileListItemChanged(selectedFileListItem);
                NotifyOfPropertyChange(() => SelectedFileListItem);
            }
        }

        public IObservableCollection<FileListItemViewModel> FileList
        {
            get => fileList;
            set
            {
                if (value == fileList)
                    return;
                fileList = value;
                NotifyOfPropertyChange(() => FileList);
            }
        }

        public IObservableCollection<FileListItemViewModel> ExcludedFileList
        {
            get => excludedFileList;
            set
            {
                if (value == excludedFileList)
                    return;
                excludedFileList = value;
                NotifyOfPropertyChange(() => ExcludedFileList);
            }
        }

        public bool IsUserAuthenticated { get; set; }

        /// <summary>
        /// Raises no change notification; it only decides how the next AddChildren call splits
        /// items between FileList and ExcludedFileList.
        /// </summary>
        public bool ShowOnlyFolders
        {
            get => showOnlyFolders;
            set => showOnlyFolders = value;
        }

        public string HeaderSizeColumn
        {
            get => headerSizeColumn;
            set
            {
                if (value == headerSizeColumn)
                    return;
                headerSizeColumn = value;
                NotifyOfPropertyChange(() => HeaderSizeColumn);
            }
        }

        public string HeaderDateColumn
        {
            get => headerDateColumn;
            set
            {
                if (value == headerDateColumn)
                    return;
                headerDateColumn = value;
                NotifyOfPropertyChange(() => HeaderDateColumn);
            }
        }

        public string HeaderChangedByColumn
        {
            get => headerChangedByColumn;
            set
            {
                if (value == headerChangedByColumn)
                    return;
                headerChangedByColumn = value;
                NotifyOfPropertyChange(() => HeaderChangedByColumn);
            }
        }

        public string HeaderNameColumn
        {
            get => headerNameColumn;
            set
            {
                if (value == headerNameColumn)
                    return;
                headerNameColumn = value;
                NotifyOfPropertyChange(() => HeaderNameColumn);
            }
        }

        /// <summary>
        /// Ordered from the root entry to the current folder, so the last entry is the folder whose
        /// contents are shown.
        /// </summary>
        public IObservableCollection<FileListItemViewModel> BreadCrumbList
        {
            get => breadCrumbList;
            set
            {
                if (value == breadCrumbList)
                    return;
                breadCrumbList = value;
                NotifyOfPropertyChange(() => BreadCrumbList);
            }
        }

        /// <summary>
        /// Read by OnViewLoaded to decide which folder to open; it is set back to null once used.
        /// </summary>
        public FileListItemViewModel SelectedBreadCrumbItem
        {
            get => selectedBreadCrumbItem;
            set
            {
                if (value == selectedBreadCrumbItem)
                    return;
                selectedBreadCrumbItem = value;
                NotifyOfPropertyChange(() => SelectedBreadCrumbItem);
            }
        }
        public string FilterString
        {
            get => filterString;
            set
            {
                if (value == filterString)
                    return;

                // After storing the text, the view is refreshed so the Filter predicate runs again
                // on every item; before SetCollectionViewFilter has run, the refresh only
                // re-sorts.
                filterString = value;

                (CollectionViewSource.GetDefaultView(FileList) as CollectionView)?.Refresh();

                NotifyOfPropertyChange(() => FilterString);
            }
        }
        /// <summary>
        /// Returns the same default view that the constructor configured and
        /// SetCollectionViewFilter filters, as long as FileList has not been replaced.
        /// </summary>
        public ICollectionView FileListCollectionView => CollectionViewSource.GetDefaultView(FileList);

        public string GetBreadCrumbSeparatorIcon => BrandingImages.GetBreadCrumbSeparatorIcon();

        public string GetClearButtonIcon => BrandingImages.GetClearButtonIcon();
        /// <summary>
        /// Null when the breadcrumb is empty, otherwise its last entry, which is the folder
        /// currently shown.
        /// </summary>
        public FileListItemViewModel ParentFolder => BreadCrumbList.Count > 0 ? BreadCrumbList.LastOrDefault() : null;

        internal CalrofenClientApiService ClientApi => clientApi;

        /// <summary>
        /// Shared by every client service this class creates; it is cancelled on close and replaced
        /// when the view loads again.
        /// </summary>
        internal CancellationTokenSource CancellationToken { get; private set; }

        internal ProjectListCache Cache => cache;

        /// <summary>
        /// Builds the synthetic root breadcrumb entry: a folder with no parent and a localized
        /// name; its FileId is left unset.
        /// </summary>
        public FileInfo BreadCrumbDefaultProjectFileInfo()
        {
            return new FileInfo
            {
                ParentFolderId = FileInfo.NoParentFolderIdValue,
                Name = LocalizedStrings.FileListView_BreadCrumb_DefaultProjectFolder_Content,
                IsFolder = true
            };
        }

        /// <summary>
        /// Async void handler bound to the view; exceptions from loading are caught inside
        /// LoadChildrenAsync, so they do not reach this method.
        /// </summary>
        public async void RowDoubleClick()
        {

            // Drops any double click that arrives while an earlier one is still awaiting
            // LoadChildrenAsync.
            if (isDoubleClickActionExecuted)
            {
                Log.Debug("Double Click interrupted. Double click have already been executed for previous item.");
                return;
            }

            // The finally block resets the flag on every exit, including the early return when
            // validation fails.
            isDoubleClickActionExecuted = true;
            try
            {
                var fileListItem = SelectedFileListItem;
                if (!IsRowDoubleClickValid(fileListItem))
                    return;
                // Loading comes first, then the filter is cleared, so the new contents are shown
                // unfiltered; the breadcrumb is extended afterwards even if the load failed and
                // logged an error.
                await LoadChildrenAsync(fileListItem);
                ClearFilter();
                LoadBreadCrumbItems(fileListItem);
            }
            finally
            {
                isDoubleClickActionExecuted = false;
            }

            
        }

        /// <summary>
        /// Accepts only a non-null, selected folder that is not already loading, and only when the
        /// list has at least one row.
        /// </summary>
        private bool IsRowDoubleClickValid(FileListItemViewModel fileListItem)
        {
            if (fileListItem?.FileInfo == null)
            {
                Log.Debug("Double Click interrupted. Current item is null or the FileInfo is null.");
                return false;
            }
            if (!fileListItem.FileInfo.IsFolder)
            {
                Log.Debug("Double Click interrupted. Current item is not folder.");
                return false;
            }
            if (fileListItem.IsLoadingItems)
            {
                Log.Debug("Double Click interrupted. Current item is already collecting items.");
                return false;
            }
            // When clicking on breadcrumbs items move up in the tree the RowDoubleClick is triggered.
            if (fileListItem != SelectedFileListItem)
            {
                Log.Debug("Double Click interrupted. Current item was not selected but double click was detected.");
                return false;
            }
            // An empty list means there is no row that could have been double-clicked.
            if (FileList.Count < 1)
            {
                Log.Debug("Double Click interrupted. FileList is empty.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the whole breadcrumb for a folder by walking up through cached parent entries.
        /// Example: for folder C inside B inside project A, the loop pushes C, B, then A; when it
        /// looks up A's parent id it finds project entries with no ParentFolder, so it stops. The
        /// result is [root, A, B, C].
        /// </summary>
        private void LoadBreadCrumbItems(FileListItemViewModel folderItem)
        {
            // add breadcrumb items in reverse order - using LIFO
            var breadCrumbItems = new Stack<FileListItemViewModel>();
            FileInfo currentFolder = folderItem.FileInfo;
            // Stops at a null parent, at a non-folder, or at the project-level id 0, so the root
            // entry is never pushed twice.
            while (currentFolder != null && currentFolder.IsFolder && currentFolder.FileId != StaticNodeToken)
            {
                // Any cached child of the parent id carries the parent's FileInfo as its
                // ParentFolder; a cache miss ends the walk, leaving a shorter trail.
                var parentFolderItem = Cache.Get(currentFolder.ParentFolderId)?.FirstOrDefault();
                breadCrumbItems.Push(new FileListItemViewModel(currentFolder, parentFolderItem?.ParentFolder));
                currentFolder = parentFolderItem?.ParentFolder;
            }
            // Clears the breadcrumb and adds the root entry, so the trail always begins at the
            // project list before the popped folders are appended.
            InitializeBreadCrumbDefaultItem();
            BreadCrumbList.AddRange(breadCrumbItems);
        }

        /// <summary>
        /// Ignores null, so clearing the selection neither changes the headers nor publishes an
        /// event.
        /// </summary>
        public void SelectedFileListItemChanged(FileListItemViewModel fileListItem)
        {
            if (fileListItem == null)
                return;
            LoadHeaderLocalization(fileListItem);
            SendFileListSelectionChangedNotification(fileListItem);
        }

        /// <summary>
        /// Navigates back to a breadcrumb folder: entries after it are cut, and its children come
        /// from the cache when possible or from the API otherwise.
        /// </summary>
        public async void BreadCrumbItemClick(FileListItemViewModel fileListItem)
        {
            if (fileListItem == null)
                return;
            RemoveRemainingItems(fileListItem);
            // LoadFromCache refuses ids of 0 or below, so clicking the root always loads the
            // project list again.
            if (!LoadFromCache(fileListItem))
                await LoadChildrenAsync(fileListItem);
            ClearFilter();
            // Cleared so a later OnViewLoaded does not reopen this breadcrumb folder.
            SelectedBreadCrumbItem = null;
        }

        /// <summary>
        /// Public action that the view can bind to by name, so it may have no visible callers.
        /// </summary>
        [UsedImplicitly]
        public async Task RefreshProjects()
        {
            try
            {
                Log.Debug("FileListViewModel - Calling ReloadProjects");
                await ReloadProjectAsync();
                ClearFilter();
            }
            catch (TaskCanceledException ex)
            {
                // A cancellation caused by closing the window is only traced; any other
                // cancellation is logged as an error. In both cases the method goes on to publish
                // a notification.
                if (CancellationToken.IsCancellationRequested)
                    Log.Trace("User cancelled execution.");
                else
                    Log.Error(ex, "Failed to reload project.");
            }
            catch (Exception exception)
            {
                // Any other failure shows an error box and closes the dialog with a false result,
                // then returns without publishing a notification.
                Log.Error(exception, "Failed to reload project.");
                MessageBox.Show(
                    LocalizedStrings.BaseView_Error_FailedToShowWindow_Description_Format(exception.Message),
                    LocalizedStrings.BaseView_AttachLink_Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                await TryCloseAsync(dialogResult: false);
                return;
            }
            // Publishes the current shared login state, or an empty notification when there is
            // none.
            PublishNotificationMessageEvent();
        }

        /// <summary>
        /// Selects the row with this id in the current list, or the first row when no row matches.
        /// </summary>
        public void SelectFileListItem(long fileId)
        {
            var selectedItem = FileList.FirstOrDefault(fi => fi.FileInfo.FileId == fileId);
            SelectFileListItem(selectedItem);
        }

        /// <summary>
        /// At the project level (an empty breadcrumb, or one ending at id 0) it merges the online
        /// project list; inside a folder it reloads that folder's children.
        /// </summary>
        public virtual async Task ReloadProjectAsync()
        {
            var selectedItem = SelectedFileListItem;
            var parentFolder = BreadCrumbList.LastOrDefault();
            if (parentFolder == null || parentFolder.FileInfo.FileId == StaticNodeToken)
            {
                Log.Debug("FileListViewModel - ReloadProjects - Calling UpdateProjectsAsync");
                await UpdateProjectsAsync();
                return;
            }

            // Set by the error callback; a ClientApiException with a code means the folder's
            // project could not be read, so the project list is rebuilt instead.
            string errorCode = null;
            var clientApi = new CalrofenClientApiService(LocalizedStrings, CancellationToken);
            // A separate client service is used so this callback can capture errorCode without
            // changing the callbacks on the shared clientApi.
            clientApi.OnError((message, ex) =>
            {
                var clientApiException = ex as ClientApiException;
                errorCode = clientApiException?.ErrorCode;
                PublishNotificationMessageEvent(ex);
            });
            clientApi.OnProgress(PublishNotificationMessageEvent);
            clientApi.OnAuthentication(isAuthenticated => { IsUserAuthenticated = isAuthenticated; });
            Log.Debug("FileListViewModel - ReloadProjects Calling LoadChildrenAsync");
            var files = await parentFolder.LoadChildrenAsync(clientApi);
            // Errors that are not ClientApiException leave errorCode null, so the folder is still
            // rebuilt from whatever LoadChildrenAsync returned.
            if (!string.IsNullOrWhiteSpace(errorCode))
            {
                // project is not available, we should refresh project list - cache issue
                await InitializeFileListData(null, null);
                return;
            }
            // AddChildren creates new item instances, so the earlier selection is restored by
            // FileId and not by reference.
            AddChildren(files, parentFolder.FileInfo);
            // Clearing the selection first makes the following selection of a non-null row count
            // as a change, so its details and the selection event are refreshed.
            SelectedFileListItem = null;
            SelectFileListItem(selectedItem);
        }

        public void ClearFilter()
        {
            FilterString = string.Empty;
        }

        /// <summary>
        /// Replaces the visible contents with view models built from API results and stores them in
        /// the cache under the parent folder id. Folders come first, each group sorted by name.
        /// </summary>
        internal void AddChildren(IEnumerable<FileInfo> files, FileInfo parentFolder)
        {
            // A null result leaves the current list and the cache untouched.
            if (files == null)
                return;
            var fileView = new List<FileListItemViewModel>();
            var cacheList = new List<FileListItemViewModel>();
            var excludedFileViewList = new List<FileListItemViewModel>();

            // With no parent (the project list), the key is taken from the first item's
            // ParentFolderId; if the list is also empty, the entry is stored under long.MinValue.
            var cacheId = long.MinValue;
            if (parentFolder != null)
                cacheId = parentFolder.FileId;

            FileList.Clear();
            ExcludedFileList.Clear();
            foreach (var fileInfo in files.OrderBy(fi => fi.IsFolder ? 0 : 1).ThenBy(fi => fi.Name))
            {
                if (cacheId == long.MinValue)
                    cacheId = fileInfo.ParentFolderId;

                // This instance goes to the cache and, for excluded files, to ExcludedFileList.
                var itemModel = new FileListItemViewModel(fileInfo, parentFolder);
                cacheList.Add(itemModel);

                if (ShowOnlyFolders && !fileInfo.IsFolder)
                    excludedFileViewList.Add(itemModel);
                else
                {
                    // Shown rows get their own instance, separate from the cached one, so state
                    // set on a shown row, such as RetrievedExtendedData, must be copied back to
                    // the cache by UpdateCachedItem.
                    itemModel = new FileListItemViewModel(fileInfo, parentFolder);
                    fileView.Add(itemModel);
                }
            }
            // The cache entry holds all items, including those excluded by ShowOnlyFolders.
            Cache.AddToCache(cacheId, cacheList);
            FileList.AddRange(fileView);
            ExcludedFileList.AddRange(excludedFileViewList);
        }

        /// <summary>
        /// Shows existing view models, such as cached items, without copying them, so the shown
        /// rows are the cached instances; files must not be null.
        /// </summary>
        internal void AddChildren(IEnumerable<FileListItemViewModel> files)
        {
            var fileView = new List<FileListItemViewModel>();
            var excludedFileViewList = new List<FileListItemViewModel>();

            FileList.Clear();
            ExcludedFileList.Clear();
            foreach (var file in files)
            {
                // Folder-only mode moves files to ExcludedFileList; folders and, in normal mode,
                // every item stay visible.
                if (ShowOnlyFolders && !file.FileInfo.IsFolder)
                    excludedFileViewList.Add(file);
                else
                    fileView.Add(file);
            }
            FileList.AddRange(fileView);
            ExcludedFileList.AddRange(excludedFileViewList);
        }

        /// <summary>
        /// Only a real close cancels work: the view model's own token, then the token of each row
        /// still loading children, then the event subscription.
        /// </summary>
        internal void Deactivate(bool close)
        {
            if (!close)
                return;
            if (CancellationToken != null && !CancellationToken.IsCancellationRequested)
                CancellationToken.Cancel();
            // Rows that are not loading are skipped, so tokens that are idle are left untouched.
            foreach (var fileListItem in FileList)
            {
                if(fileListItem.IsLoadingItems && !fileListItem.CancellationToken.IsCancellationRequested)
                    fileListItem.CancellationToken.Cancel();
            }
            events.Unsubscribe(this);
        }

        /// <summary>
        /// The base deactivation is awaited first; cleanup runs afterwards with the same close
        /// flag.
        /// </summary>
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            Deactivate(close);
        }
        /// <summary>
        /// Async void: runs each time the view is loaded and chooses which folder to open. By
        /// default it opens the project level (0). A previous selection opens that item's parent
        /// folder, and a pending breadcrumb folder opens that folder instead.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            try
            {
                isDoubleClickActionExecuted = false;
                // A fresh source is required because Deactivate cancels the previous one on close,
                // and a cancelled token would stop every new request.
                CancellationToken = new CancellationTokenSource();
                clientApi = new CalrofenClientApiService(LocalizedStrings, CancellationToken);

                LoadLocalizedStringsForProjects();
                InitializeBreadCrumbDefaultItem();

                // Id 0 stands for the project level, used when nothing was selected before.
                long activeFolderParentId = StaticNodeToken;

                /* Note - Select Item on initial open */
                var selectedFileItem = SelectedFileListItem;
                if (selectedFileItem != null)
                    activeFolderParentId = selectedFileItem.FileInfo.ParentFolderId;

                /* Note -  Load folder and Select Item after selecting path from breadcrumb navigation */
                var selectedBreadCrumbItem = SelectedBreadCrumbItem;
                if (selectedBreadCrumbItem != null)
                {
                    // A pending breadcrumb folder takes priority over the previous selection's
                    // parent, and its trail is rebuilt from the cache.
                    activeFolderParentId = selectedBreadCrumbItem.FileInfo.FileId;
                    LoadBreadCrumbItems(selectedBreadCrumbItem);
                    SelectedBreadCrumbItem = null;
                }

                /* Note - If no previously retrieved items are found - null is returned  */
                var files = LoadCachedChildren(activeFolderParentId);

                // A cache miss returns null, which makes InitializeFileListData fetch the project
                // list from the API.
                await InitializeFileListData(files, selectedFileItem);
                // The filter predicate is attached only after the first data load, so FilterString
                // has no visible effect before that point.
                SetCollectionViewFilter();
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation after a close returns quietly; any other cancellation is reported
                // like a failure.
                if (CancellationToken.IsCancellationRequested)
                {
                    Log.Trace("User cancelled execution.");
                    return;
                }
                Log.Error(ex, $"Failed to initialize window {GetType().Name}.");
                PublishNotificationMessageEvent(ex);
            }
            catch (ClientApiException ex)
            {
                // A ClientApiException at this stage is logged as an authentication failure and
                // passed to the notification handler.
                Log.Error(ex, "Unable to authenticate user.");
                PublishNotificationMessageEvent(ex);
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Failed to initialize window {GetType().Name}.");
                PublishNotificationMessageEvent(ex);
            }
        }

        /// <summary>
        /// With cached items it shows them and restores the selection. Otherwise it loads the
        /// project list, resets the breadcrumb to the root, and asks the dialog to close when the
        /// API reported the user as not authenticated.
        /// </summary>
        private async Task InitializeFileListData(IEnumerable<FileListItemViewModel> files, FileListItemViewModel selectedItem)
        {
            if (files != null)
            {
                AddChildren(files);
                SelectFileListItem(selectedItem);
            }
            else
            {
                await InitializeProjectListAsync();
                InitializeBreadCrumbDefaultItem();
                if (!IsUserAuthenticated)
                {
                    Log.Info("User is not authenticated. Closing dialog.");
                    PublishNotificationMessageEvent(true);
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring match on the name; an empty FilterString matches every named
        /// item, and items without a name are always hidden.
        /// </summary>
        private bool Filter(object obj)
        {
            // Verify object is not null and contain filtering property
            var fileItem = obj as FileListItemViewModel;
            return fileItem?.FileInfo?.Name != null && fileItem.FileInfo.Name.ToLower().Contains(FilterString.ToLower());
        }

        private void SetCollectionViewFilter()
        {
            var view = CollectionViewSource.GetDefaultView(FileList);
            view.Filter = Filter;
        }

        /// <summary>
        /// Publishes the selected FileInfo, or null when the selection was cleared; the event is
        /// dropped, with an error logged, when nobody handles it.
        /// </summary>
        private void SendFileListSelectionChangedNotification(FileListItemViewModel fileListItem)
        {
            if (events == null || !events.HandlerExistsFor(typeof(FileListSelectionChangedEvent)))
            {
                Log.Error("No handler for FileListSelectionChangedEvent is subscribed.");
                return;
            }
            // Not awaited; the aggregator posts it to the UI thread.
            events.PublishOnUIThreadAsync(new FileListSelectionChangedEvent(fileListItem?.FileInfo));
        }

        /// <summary>
        /// Used as the progress callback: it wraps the text in a notification that never closes the
        /// dialog.
        /// </summary>
        private void PublishNotificationMessageEvent(string messageText)
        {
            var notification = new LoginNotificationMessage
            {
                CloseDialog = false,
                Message = messageText
            };
            PublishNotificationMessageEvent(notification);
        }

        /// <summary>
        /// Builds a notification from the shared login state. A valid login message supplies text
        /// and Url; an error message overrides both, removing the Url and adding the error code.
        /// The interactive-login flag is always copied when shared state exists.
        /// </summary>
        private void PublishNotificationMessageEvent(bool close = false)
        {
            var notification = new LoginNotificationMessage
            {
                CloseDialog = close
            };

            var loginMessage = IoC.Get<SharedData>()?.LoginNotificationMessage;
            if (loginMessage != null)
            {
                if (loginMessage.IsValidNotification())
                {
                    notification.Message = loginMessage.Message;
                    notification.Url = loginMessage.Url;
                }

                if (loginMessage.IsErrorNotification())
                {
                    notification.Url = null;
                    notification.Message = loginMessage.Message;
                    notification.ErrorCode = loginMessage.ErrorCode;
                }

                notification.IsInteractiveLogin = loginMessage.IsInteractiveLogin;
            }

            PublishNotificationMessageEvent(notification);
        }

        /// <summary>
        /// Converts an exception into a notification. Client API errors carry their code and a
        /// localized message; other exceptions use HResult as the code and their raw message. A
        /// null exception yields a notification with only the close and interactive-login flags.
        /// </summary>
        private void PublishNotificationMessageEvent(Exception exception, bool close = false)
        {
            var notification = new LoginNotificationMessage
            {
                CloseDialog = close
            };

            if (exception != null)
            {
                if (exception is ClientApiException ex)
                {
                    Log.Trace(exception, "ClientApi exception is being published.");
                    notification.ErrorCode = ex.ErrorCode;
                    notification.Message = ex.GetUserFriendlyMessage(LocalizedStrings);
                }
                else
                {
                    // Example: an exception with HResult -2146233088 yields the error code
                    // "-2146233088".
                    notification.ErrorCode = exception.HResult.ToString();
                    notification.Message = exception.Message;
                    Log.Trace(exception, "Base exception is being published and there is no support for localizations.");
                }
            }

            var loginMessage = IoC.Get<SharedData>()?.LoginNotificationMessage;
            if (loginMessage != null)
            {
                notification.IsInteractiveLogin = loginMessage.IsInteractiveLogin;
            }
            PublishNotificationMessageEvent(notification);
        }

        /// <summary>
        /// Every notification overload ends here; without a subscribed handler the message is
        /// logged as an error and dropped.
        /// </summary>
        private void PublishNotificationMessageEvent(LoginNotificationMessage message)
        {
            if (events.HandlerExistsFor(typeof(LoginNotificationMessage)))
            {
                Log.Debug($"Publishing login notification message ({message.ErrorCode}): {message.Message}");
                events.PublishOnUIThreadAsync(message);
            }
            else
            {
                Log.Error("No handler for LoginNotificationMessage is subscribed. Application should handle " +
                          "LoginNotificationMessage to correctly notify about an error.");
            }
        }

        /// <summary>
        /// Clears the trail and leaves only the root entry, which callers then extend or leave as
        /// it is.
        /// </summary>
        private void InitializeBreadCrumbDefaultItem()
        {
            var defaultProjectFileInfo = BreadCrumbDefaultProjectFileInfo();
            var defaultProjectListFileListItem = new FileListItemViewModel(defaultProjectFileInfo, null);
            BreadCrumbList.Clear();
            BreadCrumbList.Add(defaultProjectListFileListItem);
        }

        /// <summary>
        /// FileId and parent id that mark the project level; project lists are cached under this
        /// key.
        /// </summary>
        private const int StaticNodeToken = 0;

        /// <summary>
        /// Project wording for the name and owner columns; the date and size headers are the same
        /// in both header sets.
        /// </summary>
        private void LoadLocalizedStringsForProjects()
        {
            HeaderNameColumn = LocalizedStrings.FileListView_Header_ProjectNameColumn_Content;
            HeaderChangedByColumn = LocalizedStrings.FileListView_Header_ProjectOwnerColumn_Content;
            HeaderDateColumn = LocalizedStrings.FileListView_Header_DateColumn_Content;
            HeaderSizeColumn = LocalizedStrings.FileListView_Header_SizeColumn_Content;
        }

        private void LoadLocalizedStringsForFiles()
        {
            HeaderNameColumn = LocalizedStrings.FileListView_Header_FileNameColumn_Content;
            HeaderChangedByColumn = LocalizedStrings.FileListView_Header_FileChangedByColumn_Content;
            HeaderDateColumn = LocalizedStrings.FileListView_Header_DateColumn_Content;
            HeaderSizeColumn = LocalizedStrings.FileListView_Header_SizeColumn_Content;
        }

        /// <summary>
        /// Switches headers only when the level changes. Example: selecting a project (ParentFolder
        /// null) applies project headers and sets the flag; selecting a file whose parent has id 5
        /// then applies file headers and clears the flag.
        /// </summary>
        private void LoadHeaderLocalization(FileListItemViewModel selectedFileListItem)
        {
            if (!isProjectLocalizationLoaded)
            {
                if (selectedFileListItem.ParentFolder == null || selectedFileListItem.ParentFolder.FileId == StaticNodeToken)
                {
                    LoadLocalizedStringsForProjects();
                    isProjectLocalizationLoaded = true;
                }
            }

            if (isProjectLocalizationLoaded)
            {
                if (selectedFileListItem.ParentFolder != null && selectedFileListItem.ParentFolder.FileId != StaticNodeToken)
                {
                    LoadLocalizedStringsForFiles();
                    isProjectLocalizationLoaded = false;
                }
            }
        }
        /// <summary>
        /// Returns null when nothing is cached for that parent id.
        /// </summary>
        private IEnumerable<FileListItemViewModel> LoadCachedChildren(long parentFolderId)
        {
            return Cache.Get(parentFolderId);
        }

        /// <summary>
        /// Uses the shared clientApi. Projects arrive through a callback, archived ones are removed
        /// and the rest sorted by name, then shown with no parent folder, so they are cached under
        /// their own ParentFolderId.
        /// </summary>
        private async Task InitializeProjectListAsync()
        {
            clientApi.OnError((message, ex) => PublishNotificationMessageEvent(ex));
            clientApi.OnProgress(PublishNotificationMessageEvent);
            clientApi.OnAuthentication(isAuthenticated => { IsUserAuthenticated = isAuthenticated; });
            await clientApi.ProjectListAsync(LocalizedStrings.BaseView_LoadingProjects_Content, projects =>
            {
                var excludedArchived = projects.Where(project => !project.IsArchived).OrderBy(project => project.Name);
                AddChildren(excludedArchived, null);
                // A successful load clears any earlier error text shown by the base view model.
                ErrorMessage = string.Empty;
            });
            // Selects the first project, or publishes a null selection when the list is empty.
            SelectFileListItem();
        }

        /// <summary>
        /// Shows cached children of a folder and selects the first row. It returns false for ids of
        /// 0 or below (unless includeProjects is set) and for a missing or empty cache entry, so
        /// that callers fetch from the API.
        /// </summary>
        private bool LoadFromCache(FileListItemViewModel fileListItem, bool includeProjects = false)
        {
            // don't load folders outside of projects
            if (!includeProjects && fileListItem.FileInfo.FileId <= 0)
                return false;

            var breadcrumbChildren = LoadCachedChildren(fileListItem.FileInfo.FileId);
            if (breadcrumbChildren != null && breadcrumbChildren.Any())
            {
                AddChildren(breadcrumbChildren);
                SelectFileListItem();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ids of 0 or below load the project list. Any other folder is fetched with its own client
        /// service, shown and cached, and the previous selection is restored by id, falling back to
        /// the first row.
        /// </summary>
        private async Task LoadChildrenAsync(FileListItemViewModel fileListItem)
        {
            try
            {
                // initial load or refresh
                if (fileListItem.FileInfo.FileId <= 0)
                {
                    await InitializeProjectListAsync();
                    SelectFileListItem();
                    return;
                }

                // check selected item
                var selectedItem = SelectedFileListItem;
                var clientApi = new CalrofenClientApiService(LocalizedStrings, CancellationToken);
                clientApi.OnError((message, ex) => PublishNotificationMessageEvent(ex));
                clientApi.OnProgress(PublishNotificationMessageEvent);
                clientApi.OnAuthentication(isAuthenticated =>
                {
                    IsUserAuthenticated = isAuthenticated;
                });
                Log.Debug("FileListViewModel - calling LoadChildrenAsync");
                var files = await fileListItem.LoadChildrenAsync(clientApi);
                AddChildren(files, fileListItem.FileInfo);
                SelectFileListItem(selectedItem);
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation is only traced and other failures are published and logged; callers
                // therefore continue after a failed load.
                Log.Trace(ex, "Load file list content on background was cancelled.");
            }
            catch (Exception ex)
            {
                PublishNotificationMessageEvent(ex);
                Log.Error(ex, "Failed to load file list on background.");
            }
        }

        /// <summary>
        /// Loads an item's extended details once; items already flagged RetrievedExtendedData are
        /// skipped.
        /// </summary>
        private async Task LoadFileInfoAsync(FileListItemViewModel fileListItem)
        {
            if (fileListItem == null)
                return;
            if (fileListItem.RetrievedExtendedData)
            {
                Log.Debug("No need to load fileInfo data again.");
                return;
            }

            try
            {
                var clientApi = new CalrofenClientApiService(LocalizedStrings, CancellationToken);
                clientApi.OnError((message, ex) => PublishNotificationMessageEvent(ex));
                clientApi.OnProgress(PublishNotificationMessageEvent);
                clientApi.OnAuthentication(isAuthenticated =>
                {
                    IsUserAuthenticated = isAuthenticated;
                });
                Log.Debug("FileListViewModel - calling LoadFileInfoAsync");
                await fileListItem.LoadFileInfoAsync(clientApi);
                // The shown row and its cached copy can be different instances, so the flag is
                // copied into the cache to avoid loading again after navigating back.
                UpdateCachedItem(fileListItem);
                // Runs the selection logic again so listeners receive the FileInfo with its newly
                // loaded details.
                SelectedFileListItemChanged(fileListItem);
            }
            catch (TaskCanceledException ex)
            {
                Log.Trace(ex, "Load file list content on background was cancelled.");
            }
            catch (Exception ex)
            {
                PublishNotificationMessageEvent(ex);
                Log.Error(ex, "Failed to load file list on background.");
            }
        }

        private void UpdateCachedItem(FileListItemViewModel fileListItem)
        {
            // Finds the cached entry with the same FileId among the entries stored under the
            // item's parent folder id.
            var fileListItemCache = Cache.Get(fileListItem.FileInfo.ParentFolderId).FirstOrDefault(item => item.FileInfo.FileId == fileListItem.FileInfo.FileId);
            if (fileListItemCache != null)
            {
                fileListItemCache.RetrievedExtendedData = fileListItem.RetrievedExtendedData;
            }
        }

        /// <summary>
        /// Matches by FileId against the current rows; a null argument or no match selects the
        /// first row instead.
        /// </summary>
        private void SelectFileListItem(FileListItemViewModel fileListItem)
        {
            var selectedItem = FileList.FirstOrDefault(fi => fi.FileInfo.FileId == fileListItem?.FileInfo.FileId);
            if (selectedItem == null)
            {
                SelectFileListItem();
                return;
            }
            SelectedFileListItem = selectedItem;
        }

        /// <summary>
        /// When the list is empty the setter may not fire because the selection is already null, so
        /// an empty selection is published explicitly.
        /// </summary>
        private void SelectFileListItem()
        {
            var selectedItem = FileList.FirstOrDefault();
            SelectedFileListItem = selectedItem;
            if (selectedItem == null)
                SendFileListSelectionChangedNotification(null);
        }

        /// <summary>
        /// Cuts the breadcrumb after the clicked folder. Example: [root, A, B, C] with A clicked
        /// removes B and C; an id not in the trail removes nothing.
        /// </summary>
        private void RemoveRemainingItems(FileListItemViewModel fileListItem)
        {
            var fileListItemToRemove = new List<FileListItemViewModel>();
            var hasMetItem = false;
            foreach (var breadCrumbItem in BreadCrumbList)
            {
                if (breadCrumbItem.FileInfo.FileId == fileListItem.FileInfo.FileId)
                {
                    hasMetItem = true;
                }
                else if (hasMetItem)
                {
                    fileListItemToRemove.Add(breadCrumbItem);
                }
            }
            BreadCrumbList.RemoveRange(fileListItemToRemove);
            fileListItemToRemove.Clear();
        }

        /// <summary>
        /// Returns true when an online project list was merged into FileList; a null or empty
        /// result clears the list and returns false.
        /// </summary>
        private async Task<bool> UpdateProjectsAsync()
        {
            Log.Debug("FileListViewModel - UpdateProjects - calling GetOnlineProjectsAsync");
            var onlineProjects = (await GetOnlineProjectsAsync())?.ToList();
            if (onlineProjects == null || !onlineProjects.Any())
            {
                FileList.Clear();
                return false;
            }
            if (FileList != null)
            {
                UpdateProjects(onlineProjects);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty list when the project callback never runs; when the API reports the
        /// user as not authenticated, a close request is published as well.
        /// </summary>
        private async Task<IEnumerable<FileInfo>> GetOnlineProjectsAsync()
        {
            var projectList = new List<FileInfo>();
            var clientApi = new CalrofenClientApiService(LocalizedStrings, CancellationToken);
            clientApi.OnError((message, ex) => PublishNotificationMessageEvent(ex));
            clientApi.OnProgress(PublishNotificationMessageEvent);
            clientApi.OnAuthentication(isAuthenticated => { IsUserAuthenticated = isAuthenticated; });
            await clientApi.ProjectListAsync(LocalizedStrings.BaseView_LoadingProjects_Content, projects =>
            {
                var excludedArchived = projects.Where(project => !project.IsArchived).OrderBy(project => project.Name);
                projectList = excludedArchived.ToList();
            });
            if (!IsUserAuthenticated)
            {
                Log.Info("User is not authenticated. Closing dialog.");
                PublishNotificationMessageEvent(true);
            }
            return projectList;
        }

        /// <summary>
        /// Builds the new project list only from the online projects, so projects no longer online
        /// disappear. A project already shown is rebuilt from the online data and keeps its
        /// ParentFolder; a new one gets a null parent.
        /// </summary>
        private void UpdateProjects(IEnumerable<FileInfo> onlineProjects)
        {
            Log.Debug("FileListViewModel - UpdateProjects - processing returned online projects");
            var resultProjectList = new List<FileListItemViewModel>();
            foreach (var onlineProject in onlineProjects)
            {
                // not currently in saved list - add project
                var project = FileList.FirstOrDefault(p => p.FileInfo.FileId == onlineProject.FileId);
                if (project == null)
                {
                    var newProject = new FileListItemViewModel(onlineProject, null);
                    resultProjectList.Add(newProject);
                }
                // check if we need to update project with same id
                else if (project.FileInfo != null && project.FileInfo.FileId == onlineProject.FileId)
                {
                    var newProject = new FileListItemViewModel(onlineProject, project.ParentFolder);
                    resultProjectList.Add(newProject);
                }
                else
                {
                    // add project from current projects list
                    resultProjectList.Add(project);
                }
            }

            // Ordinal, case-insensitive sort by name, for example "alpha" before "Beta".
            resultProjectList.Sort((a, b) => string.Compare(a.FileInfo.Name, b.FileInfo.Name, StringComparison.OrdinalIgnoreCase));
            // Stored under id 0, the key that OnViewLoaded looks up when nothing was selected
            // before.
            Cache.AddToCache(StaticNodeToken, resultProjectList);
            // The new project items are shown as they are, then the first one is selected.
            AddChildren(resultProjectList);
            SelectFileListItem();
        }
    }
}
