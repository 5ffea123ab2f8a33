/*
 * Keeps two in-memory caches and reacts to login and logout events delivered through the event
 * aggregator. One cache holds file-list view models keyed by parent folder id, and the other holds
 * a selected item keyed by view model name. On logout both caches are cleared. On login the
 * handler changes only the loaded and initialized flags, and only when the file cache holds no
 * non-null entry; it fetches nothing. Clearing a single folder stores null rather than removing
 * the key, and IsEmptyFileCache counts that as empty.
 */
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.ViewModels;
using Caliburn.Micro;
using Autofac;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.Integration
{
    public class ProjectListCache : CacheServiceBase, IHandle<UserLoggedInEvent>, IHandle<UserLoggedOutEvent>
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IDictionary<long, IEnumerable<FileListItemViewModel>> fileCache;
        private readonly IDictionary<string, object> settingCache;

        /// <summary>
        /// Chains with a null aggregator; the body then replaces the dictionaries and the token
        /// source that the chained constructor already created.
        /// </summary>
        public ProjectListCache() : this(null)
        {
            CancellationToken = new CancellationTokenSource();
            fileCache = new Dictionary<long, IEnumerable<FileListItemViewModel>>();
            settingCache = new Dictionary<string, object>();
        }

        public ProjectListCache(IEventAggregator events) : base(events)
        {
            fileCache = new Dictionary<long, IEnumerable<FileListItemViewModel>>();
            CancellationToken = new CancellationTokenSource();
            ProjectsCacheLoaded = false;
            ProjectsCacheInitialized = true;
            settingCache = new Dictionary<string, object>();
        }

        public bool ProjectsCacheLoaded { get; set; }

        protected bool ProjectsCacheInitialized { get; set; }
        public CancellationTokenSource CancellationToken { get; set; }

        /// <summary>
        /// Overwrites any existing entry for the folder; null content marks the folder as empty for
        /// IsEmptyFileCache.
        /// </summary>
        public void AddToCache(long parentFolderId, IEnumerable<FileListItemViewModel> content)
        {
            fileCache[parentFolderId] = content;
        }

        /// <summary>
        /// Stored as object under the view model name; GetSelectedItem casts it back.
        /// </summary>
        public void AddToCache(string viewModelName, FileListItemViewModel currentlySelected)
        {
            settingCache[viewModelName] = currentlySelected;
        }

        public Task HandleAsync(UserLoggedInEvent message, CancellationToken cancellationToken)
        {
            var sessionInfo = message.SessionInfo;

            // Returns early when any folder has cached content, so a repeated login leaves
            // existing data and flags untouched.
            if (!IsEmptyFileCache())
            {
                return Task.CompletedTask;
            }

            try
            {
                // Both flags are reset before loaded is set; the finally block sets initialized
                // back to true whether or not an exception occurs.
                ProjectsCacheInitialized = false;
                ProjectsCacheLoaded = false;

                ProjectsCacheLoaded = true;
                Log.Trace("All projects loaded on background with all files.");
            }
            catch (TaskCanceledException)
            {
                Log.Trace("Caching projects in background was cancelled.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to cache projects in background.");
            }
            finally
            {
                ProjectsCacheInitialized = true;
            }
            return Task.CompletedTask;
        }

        public Task HandleAsync(UserLoggedOutEvent message, CancellationToken cancellationToken)
        {
            Clear();
            return Task.CompletedTask;
        }


        /// <summary>
        /// Returns null when the folder was never cached or was cleared with Clear(long).
        /// </summary>
        public IEnumerable<FileListItemViewModel> Get(long parentFileId)
        {
            IEnumerable<FileListItemViewModel> content;
            fileCache.TryGetValue(parentFileId, out content);

            return content;
        }

        public FileListItemViewModel GetSelectedItem(string viewModelName)
        {
            object selectedItem;
            settingCache.TryGetValue(viewModelName, out selectedItem);

            // The as cast yields null for a missing key or for a value of another type.
            return selectedItem as FileListItemViewModel;
        }

        /// <summary>
        /// True when there are no entries or every value is null. For example, keys 5 and 7 both
        /// mapped to null give true, and adding key 9 with a list gives false.
        /// </summary>
        internal bool IsEmptyFileCache()
        {
            var empty = true;
            foreach (var entry in fileCache)
            {
                IEnumerable<FileListItemViewModel> content = null;
                fileCache.TryGetValue(entry.Key, out content);

                // The repeated lookup returns the same value as entry.Value; the and-assignment
                // turns false at the first non-null content and stays false.
                empty &= content == null;
            }

            return empty;
        }

        /// <summary>
        /// Called on logout; empties both caches, selected items included.
        /// </summary>
        internal void Clear()
        {
            fileCache.Clear();
            settingCache.Clear();
        }

        /// <summary>
        /// Keeps the key with a null value, so Get returns null and IsEmptyFileCache treats the
        /// folder as empty.
        /// </summary>
        internal void Clear(long parentFolderId)
        {
            fileCache[parentFolderId] = null;
        }
    }
}
