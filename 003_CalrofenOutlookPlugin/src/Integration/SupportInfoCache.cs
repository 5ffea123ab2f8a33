/*
 * Keeps the support contact details for the logged-in user. It refreshes them from the server when
 * a session exists and falls back to the copy saved in the plugin configuration otherwise. A login
 * event stores the session and triggers a refresh; a logout event drops the session and saves the
 * current details. Each refresh writes fetched details to the registry only when they differ from
 * the stored copy. If the fetch gives nothing, it reloads the stored copy, so GetSupportInfoAsync
 * still returns the last known values without a session.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Caches support information obtained from server.
    /// </summary>
    public class SupportInfoCache : CacheServiceBase, IHandle<UserLoggedInEvent>, IHandle<UserLoggedOutEvent>
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private SupportInfo supportInfo;
        /// <summary>
        /// Set by the login event and cleared at logout. While it is null, every refresh skips the
        /// server and reads the registry.
        /// </summary>
        private ClientApiSessionInfo session;

        public SupportInfoCache(IEventAggregator events) : base(events)
        {
        }

        /// <summary>
        /// True for null, or when all six fields are null, empty or whitespace; a single non-blank
        /// field makes the info worth keeping.
        /// </summary>
        public static bool IsEmpty(SupportInfo info)
        {
            if (info == null)
                return true;
            return string.IsNullOrWhiteSpace(info.SupportPartnerEmail) &&
                   string.IsNullOrWhiteSpace(info.SupportOwnerWebsite) &&
                   string.IsNullOrWhiteSpace(info.SupportPartnerName) &&
                   string.IsNullOrWhiteSpace(info.SupportPartnerPhone) &&
                   string.IsNullOrWhiteSpace(info.SupportPartnerWebsite) &&
                   string.IsNullOrWhiteSpace(info.UserId);
        }

        public async Task<SupportInfo> GetSupportInfoAsync()
        {
            // Refreshes on every call, so each call costs a server round trip whenever a session
            // exists.
            await SetLastKnownSupportInfoAsync().ConfigureAwait(false);
            return supportInfo;
        }

        public async Task HandleAsync(UserLoggedInEvent message, System.Threading.CancellationToken cancellationToken)
        {
            session = message.SessionInfo;
            await SetLastKnownSupportInfoAsync().ConfigureAwait(false);
        }

        public Task HandleAsync(UserLoggedOutEvent message, System.Threading.CancellationToken cancellationToken)
        {
            session = null;
            var config = IoC.Get<OutlookPluginConfiguration>();
            // A logout with nothing cached leaves the stored values as they are.
            if (!IsEmpty(supportInfo))
            {
                SaveSettings(config, supportInfo);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes each field as its own value, and SaveConfigurationData stores a blank field as an
        /// empty string. UserId is stored under the name UserName, matching LoadSettings.
        /// </summary>
        private static void SaveSettings(OutlookPluginConfiguration config, SupportInfo info)
        {
            config.SaveConfigurationData("SupportOwnerWebsite", info.SupportOwnerWebsite);
            config.SaveConfigurationData("SupportPartnerEmail", info.SupportPartnerEmail);
            config.SaveConfigurationData("SupportPartnerPhone", info.SupportPartnerPhone);
            config.SaveConfigurationData("SupportPartnerName", info.SupportPartnerName);
            config.SaveConfigurationData("SupportPartnerWebsite", info.SupportPartnerWebsite);
            config.SaveConfigurationData("UserName", info.UserId);
        }

        private static SupportInfo LoadSettings(OutlookPluginConfiguration config)
        {
            if (config == null)
                return null;
            return new SupportInfo()
            {
                SupportOwnerWebsite = config.GetConfigurationValue("SupportOwnerWebsite"),
                SupportPartnerEmail = config.GetConfigurationValue("SupportPartnerEmail"),
                SupportPartnerPhone = config.GetConfigurationValue("SupportPartnerPhone"),
                SupportPartnerName = config.GetConfigurationValue("SupportPartnerName"),
                SupportPartnerWebsite = config.GetConfigurationValue("SupportPartnerWebsite"),
                UserId = config.GetConfigurationValue("UserName")
            };
        }

        private async Task<SupportInfo> GetOnlineSupportInfoAsync(ClientApiSessionInfo session)
        {
            if (session == null)
            {
                return null;
            }

            Log.Trace("Caching outlook support info properties.");
            // CancellationToken.None means this class never cancels the request itself.
            return await CreateClientApi(session).GetOutlookSupportInfoAsync(session.UserId.ToString(), System.Threading.CancellationToken.None).ConfigureAwait(false);
        }

        private Task SetLastKnownSupportInfoAsync()
        {
            return SetLastKnownSupportInfoAsync(session);
        }

        private async Task SetLastKnownSupportInfoAsync(ClientApiSessionInfo session)
        {
            var config = IoC.Get<OutlookPluginConfiguration>();

            SupportInfo info = null;
            try
            {
                info = await GetOnlineSupportInfoAsync(session).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                Log.Trace("Caching support information in background was cancelled.");
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to cache support information in background.");
            }

            if (info != null && !IsEmpty(info))
            {
                var cache = LoadSettings(config);
                // Writes only when SupportInfo.Equals reports that the fetched info differs from
                // the stored copy.
                if (!info.Equals(cache))
                {
                    SaveSettings(config, info);
                }
                supportInfo = info;
            }
            else
            {
                // Used without a session, on an error or on an empty answer. Fetched details are
                // saved whenever they differ, so this copy matches the last successful fetch
                // unless that save failed.
                supportInfo = LoadSettings(config);
            }
        }
    }
}
