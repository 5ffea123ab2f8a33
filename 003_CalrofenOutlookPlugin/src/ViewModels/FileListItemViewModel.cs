/*
 * View model for one entry in a file list. It wraps a FileInfo and an optional parent folder,
 * tracks UI selection and loading flags with change notifications, and loads data through
 * CalrofenClientApiService. LoadChildrenAsync fetches the children of a folder, or of the root (id
 * 0) when no FileInfo is wrapped, and hands them back to the caller without storing them.
 * LoadFileInfoAsync fetches fuller details for the wrapped entry, copies them onto that same
 * FileInfo instance, then sets RetrievedExtendedData. Both methods log and swallow cancellation,
 * but log and rethrow client API and other errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Derives from Caliburn.Micro's PropertyChangedBase so bound views refresh through
    /// NotifyOfPropertyChange.
    /// </summary>
    public class FileListItemViewModel : PropertyChangedBase
    {
        #region fields ------------------------------------------------------------------------------------

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly FileInfo fileInfo;
        private readonly FileInfo parentFolder;
        private bool isSelected;
        private bool isLoadingItems;
        private bool retrievedExtendedData;
        /// <summary>
        /// Stays null until Strings is first read, then holds the instance resolved from the IoC
        /// container.
        /// </summary>
        private LocalizedStrings strings;

        #endregion

        #region constructors ------------------------------------------------------------------------------

        public FileListItemViewModel(FileInfo fileInfo)
            : this(fileInfo, null)
        {
        }

        /// <summary>
        /// parentFolder may be null, which is what the single-argument constructor passes, and each
        /// item gets its own CancellationTokenSource.
        /// </summary>
        public FileListItemViewModel(FileInfo fileInfo, FileInfo parentFolder)
        {
            this.fileInfo = fileInfo;
            this.parentFolder = parentFolder;
            CancellationToken = new CancellationTokenSource();
        }

        /// <summary>
        /// Used just for preview in Visual Studio.
        /// </summary>
        private FileListItemViewModel()
        {
        }

        #endregion

        #region properties --------------------------------------------------------------------------------

        #region public properties ---

        /// <summary>
        /// Gets or sets whether current item is selected in user interface.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // PropertyChanged is raised only on an actual change, so assigning the current
                // value is silent.
                if (value != isSelected)
                {
                    isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// Indicates if items are being loaded for current model.
        /// </summary>
        public bool IsLoadingItems
        {
            get => isLoadingItems;
            set
            {
                if (value == isLoadingItems)
                {
                    return;
                }

                isLoadingItems = value;
                NotifyOfPropertyChange(() => IsLoadingItems);
                // The hook runs after the notification, so an override already sees the new value.
                OnIsLoadingItemsChanged();
            }
        }

        /// <summary>
        /// True if extended file information was retrieved.
        /// </summary>
        public bool RetrievedExtendedData
        {
            get => retrievedExtendedData;
            set
            {
                if (value == retrievedExtendedData)
                {
                    return;
                }

                retrievedExtendedData = value;
                NotifyOfPropertyChange(() => RetrievedExtendedData);
                // This also fires the loading hook, so one override reacts to changes of both
                // IsLoadingItems and RetrievedExtendedData.
                OnIsLoadingItemsChanged();
            }
        }

        /// <summary>
        /// Gets file info for file list item.
        /// </summary>
        public FileInfo FileInfo => fileInfo;

        /// <summary>
        /// Gets localized string resources.
        /// </summary>
        public LocalizedStrings Strings
        {
            // Resolved lazily from Caliburn's IoC container and cached in the field for later
            // reads.
            get => strings ?? (strings = IoC.Get<LocalizedStrings>());
            private set => strings = value;
        }

        #endregion

        #region internal properties ---

        internal FileInfo ParentFolder => parentFolder;

        /// <summary>
        /// Gets a token that controls cancellation of the background loading operation.
        /// </summary>
        internal CancellationTokenSource CancellationToken { get; }

        #endregion

        #endregion

        public async Task<IEnumerable<FileInfo>> LoadChildrenAsync(CalrofenClientApiService clientApi)
        {
            // A null fileInfo is not treated as a file, so it falls through to the root load
            // below.
            if (fileInfo != null && !fileInfo.IsFolder)
            {
                // There is no child items (sub-projects or sub-folders) to load if current item is just a file.
                return null;
            }

            // An item without file info is the root entry, whose id is 0.
            var fileInfoId = FileInfo?.FileId ?? 0;
            var filesCount = 0;
            IEnumerable<FileInfo> files = null;

            try
            {
                IsLoadingItems = true;

                // Results come back through the callback; if it never runs, files stays null, the
                // log shows a count of 0 and null is returned.
                await clientApi.FileListAsync(
                    Strings.BaseView_LoadingProjects_Content,
                    fileInfoId,
                    fileItems => { files = fileItems; });

                if (files != null)
                {
                    // Count() enumerates the sequence once, only to report the number in the trace
                    // log.
                    filesCount = files.Count();
                }
            }
            catch (TaskCanceledException e)
            {
                // Cancellation is swallowed, so the method still returns whatever the callback had
                // set, possibly null.
                Log.Trace(e, "Load file list content on background was cancelled.");
            }
            catch (ClientApiException e)
            {
                Log.Error($"Failed to load content of FileInfo (Id={fileInfoId}). ClientApi error: {e.Message}.");
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, $"Failed to load content of FileInfo (Id={fileInfoId}).");
                throw;
            }
            finally
            {
                // Runs on success, cancellation and rethrown errors alike, so the loading flag is
                // always cleared.
                IsLoadingItems = false;
            }

            Log.Trace($"Updating FileListViewModel with new items: FileInfo.Id={fileInfoId}, Items Count={filesCount}");

            return files;
        }

        public async Task LoadFileInfoAsync(CalrofenClientApiService clientApi)
        {
            if (FileInfo == null)
            {
                return;
            }

            // Updates are applied in place on the wrapped FileInfo rather than replacing it, so
            // code holding this instance sees the new values.
            var fi = FileInfo;

            FileInfo newFileInfoData = null;

            try
            {
                fi.IsLoadingState = true;

                // With ConfigureAwait(false), the property copies and the finally block below may
                // run off the UI thread.
                await clientApi
                    .FileInfoAsync(
                        Strings.BaseView_LoadingProjects_Content,
                        fi.FileId,
                        selectedFile => { newFileInfoData = selectedFile; })
                    .ConfigureAwait(false);

                if (newFileInfoData == null)
                {
                    // A null result leaves the item unchanged and RetrievedExtendedData false,
                    // while the finally still clears IsLoadingState.
                    return;
                }

                fi.Name = newFileInfoData.Name;
                fi.CanUpload = newFileInfoData.CanUpload;
                fi.ChangedByUserId = newFileInfoData.ChangedByUserId;
                fi.ChangedByUserName = newFileInfoData.ChangedByUserName;
                fi.DownloadableAsPdf = newFileInfoData.DownloadableAsPdf;
                fi.FileCount = newFileInfoData.FileCount;
                fi.FileLink = newFileInfoData.FileLink;
                fi.FileSize = newFileInfoData.FileSize;
                fi.IsArchived = newFileInfoData.IsArchived;
                // Refreshing IsFolder changes whether a later LoadChildrenAsync treats this item
                // as a folder or returns null.
                fi.IsFolder = newFileInfoData.IsFolder;
                fi.IsLinkable = newFileInfoData.IsLinkable;
                fi.IsOnline = newFileInfoData.IsOnline;
                fi.IsPublicLink = newFileInfoData.IsPublicLink;
                fi.IsShareable = newFileInfoData.IsShareable;
                fi.ModificationDateTime = newFileInfoData.ModificationDateTime;
                fi.Permissions = newFileInfoData.Permissions;
                fi.PublicLink = newFileInfoData.PublicLink;
                fi.ThumbnailUrl = newFileInfoData.ThumbnailUrl;
                // Set only after every field has been copied, so a true value means the wrapped
                // FileInfo is fully updated.
                RetrievedExtendedData = true;
            }
            catch (TaskCanceledException e)
            {
                Log.Trace(e, "Load file info content on background was cancelled.");
            }
            catch (ClientApiException e)
            {
                Log.Error($"Failed to load content of FileInfo (Id={fi?.FileId}). ClientApi error: {e.Message}.");
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, $"Failed to load file info data for SelectedFileInfo (Id={fi?.FileId})");
                throw;
            }
            finally
            {
                // Reads the property again instead of fi; both refer to the same readonly field,
                // which is non-null past the guard.
                FileInfo.IsLoadingState = false;
            }
        }

        /// <summary>
        /// Empty by default; subclasses override it to react to loading-state changes.
        /// </summary>
        protected virtual void OnIsLoadingItemsChanged()
        {
        }
    }
}
