/*
 * Tries each auto-login provider in ascending ProviderOrder until one returns a session. It then
 * remembers that provider and session and publishes UserLoggedInEvent on a background thread. A
 * provider that throws, is cancelled or times out is logged and skipped. A provider that returns
 * no session but reports an installed agent ends the search with false while still being recorded
 * as the current provider.
 */
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.Integration
{
    using Caliburn.Micro;
    using Calrofen.OutlookPlugin.Annotations;

    [UsedImplicitly]
    public class LoginProviders
    {
        private static readonly Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private readonly List<IAutoLoginProvider> providers;
        private readonly IEventAggregator events;

        private IAutoLoginProvider currentLoginProvider;
        private ClientApiSessionInfo cachedSessionInfo;

        public LoginProviders(IEnumerable<IAutoLoginProvider> providers, IEventAggregator events)
        {
            // OrderBy is stable, so providers with equal ProviderOrder keep their registration
            // order. For example, orders 2, 1, 2 run as the 1 first and then the two 2s in input
            // order.
            this.providers = providers.OrderBy(p => p.ProviderOrder).ToList();
            this.events = events;
        }

        public IAutoLoginProvider GetCurrentLoginProvider()
        {
            return currentLoginProvider;
        }


        public ClientApiSessionInfo GetCachedSessionInfo()
        {
            return cachedSessionInfo;
        }

        public bool InteractiveLogin()
        {
            return false;
        }

        public async Task<bool> AutoLoginAsync(IProgress<string> progress, CancellationToken token)
        {
            foreach (var loginProvider in providers)
            {
                ClientApiSessionInfo sessionInfo;
                try
                {
                    sessionInfo = await loginProvider.GetSessionInfoAsync(token).ConfigureAwait(false);
                }
                catch (TaskCanceledException ex)
                {
                    // A cancelled token means the caller cancelled; otherwise the cancellation
                    // came from elsewhere and is logged as a timeout. In both cases the loop moves
                    // on to the next provider, which receives the same token.
                    if (ex.CancellationToken.IsCancellationRequested)
                    {
                        Log.Info("Autologin using provider '{0}' was cancelled by user.", loginProvider);
                        continue;
                    }
                    Log.Error("Autologin using provider '{0}' timed out.", loginProvider);
                    continue;
                }
                catch (Exception e)
                {
                    Log.Error(e, "Failed autologin using provider '{0}'.", loginProvider.ProviderName);
                    continue;
                }

                if (sessionInfo != null)
                {
                    currentLoginProvider = loginProvider;
                    cachedSessionInfo = sessionInfo;

                    Log.Trace("Auto login successful using provider '{0}'. Session UserId={1}.", loginProvider.ProviderName, sessionInfo.UserId);
                    PublishUserLoggedInEvent(sessionInfo);
                    return true;
                }

                Log.Trace($"Login provider '{loginProvider.ProviderName}' returned null session info. Agent authorization key is present: {loginProvider.IsAgentInstalled}.");

                // With an agent installed, the search stops here and reports failure. Any session
                // cached by an earlier login stays untouched.
                if (loginProvider.IsAgentInstalled)
                {
                    currentLoginProvider = loginProvider;
                    return false;
                }
            }

            return false;
        }

        internal void ClearCachedSessionInfo()
        {
            currentLoginProvider = null;
            cachedSessionInfo = null;
        }

        private void PublishUserLoggedInEvent(ClientApiSessionInfo session)
        {
            // Without any subscriber, the event is dropped and only an error is logged.
            if (!events.HandlerExistsFor(typeof(UserLoggedInEvent)))
            {
                Log.Error("No handler for UserLoggedInEvent is registered. Application should handle UserLoggedInEvent to correctly initialize services when user logs in.");
                return;
            }

            // The returned task is not awaited, so AutoLoginAsync returns true before handlers
            // have run.
            events.PublishOnBackgroundThreadAsync(new UserLoggedInEvent { SessionInfo = session });
        }
    }
}
