/*
 * Keeps an in-memory list of users for lookup by id. On UserLoggedInEvent it fetches the list
 * through a client API created for that session, stores it, and publishes the cache itself as a
 * message on the UI thread. On UserLoggedOutEvent it drops the list, and lookups return null until
 * a new list is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;


namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Caches information about users.
    /// 
    /// Caching of user information is performed in background when user is logged in.
    /// </summary>
    public class UserInfoCache :
        CacheServiceBase,
        IHandle<UserLoggedInEvent>,
        IHandle<UserLoggedOutEvent>
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until the first list is stored, and null again after Clear.
        /// </summary>
        IEnumerable<UserInfo> users;

        /// <summary>
        /// Without an aggregator argument, the cache gets its own new EventAggregator, so its
        /// change messages reach only subscribers of that instance.
        /// </summary>
        public UserInfoCache()
            : base(new EventAggregator())
        {
        }

        public UserInfoCache(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
        }

        /// <summary>
        /// Explicitly sets the list of <see cref="UserInfo"/> to be cached.
        /// </summary>
        public void SetCache(IEnumerable<UserInfo> usersToCache)
        {
            users = usersToCache;
            // Publishing is not awaited; it tells subscribers to UserInfoCache that the list
            // changed.
            EventAggregator.PublishOnUIThreadAsync(this);
        }

        public IEnumerable<UserInfo> GetUsers()
        {
            return users;
        }

        public UserInfo GetUserInfo(int userId)
        {
            // Linear search that returns the first user with that id, or null when none matches or
            // no list is cached.
            return users?.FirstOrDefault(user => user.UserId == userId);
        }

        public async Task HandleAsync(UserLoggedInEvent message, CancellationToken cancellationToken)
        {
            var session = message.SessionInfo;

            try
            {
                // Errors are logged and swallowed, so a failed fetch leaves the cache as it was.
                await CacheUsersList(session);
            }
            catch (TaskCanceledException e)
            {
                Log.Trace(e, "Caching user information in background was cancelled.");
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to cache user information in background.");
            }
        }

        public Task HandleAsync(UserLoggedOutEvent message, CancellationToken cancellationToken)
        {
            Clear();
            return Task.CompletedTask;
        }

        internal void Clear()
        {
            users = null;
        }

        async Task CacheUsersList(ClientApiSessionInfo session)
        {
            Log.Trace("Caching list of users.");

            var usersToCache = await CreateClientApi(session).UserListAsync();

            Log.Trace("Retrieved list of users to cache. Users count: {0}", usersToCache.Count());

            SetCache(usersToCache);

            Log.Trace("Cached list of users.");
        }
    }
}
