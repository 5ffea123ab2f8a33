/*
 * Logs the plugin into the server with credentials that the desktop agent stored in the registry,
 * as an IAutoLoginProvider with order 20. GetSessionInfoAsync reads the credentials through
 * DesktopAgentConfigurationIntegration and hands them to GetDeviceLoginResultAsync. That method
 * fetches a login token, hashes the authorization key against it and logs in, moving the client's
 * BaseUrl each time the server answers with a redirect. After the loop it writes the result's
 * capabilities and notice into the SharedData instance taken from IoC. GetOutlookSupportInfoAsync
 * does not log in again: it reuses the server address and session id of an existing session.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// This class tries to provide login helper for other components via credentials obtained from desktop agent.
    /// </summary>
    internal class DesktopAgentAutoLoginProvider : IAutoLoginProvider
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Source of credentials, read afresh on every login and support-info call rather than kept
        /// in this class.
        /// </summary>
        private readonly DesktopAgentConfigurationIntegration agentIntegration;
        private readonly IPluginVersionInfo versionInfo;

        /// <summary>
        /// Set by each GetSessionInfoAsync call: false when no credentials could be read, true
        /// otherwise, even if the login itself then fails. It stays false until the first call.
        /// </summary>
        private bool isAgentInstalled;

        public DesktopAgentAutoLoginProvider(DesktopAgentConfigurationIntegration agentIntegration, IPluginVersionInfo versionInfo)
        {
            this.agentIntegration = agentIntegration;
            this.versionInfo = versionInfo;
        }

        public IPluginVersionInfo PluginVersionInfo => versionInfo;

        public string ProviderName => "DesktopAgentAutoLoginProvider";

        public int ProviderOrder => 20;

        public bool CanLogout => false; // unable to logout user from VIP server

        public bool IsAgentInstalled => isAgentInstalled;

        /// <summary>
        /// This will attempt to login to server and return session info
        /// </summary>
        /// <returns>Returns session token if login was successful. Otherwise NULL</returns>
        public async Task<ClientApiSessionInfo> GetSessionInfoAsync(CancellationToken token)
        {
            // Reading on every call means a change the agent makes in the registry is seen at the
            // next login attempt.
            ClientApiCredentials credentials = agentIntegration.GetAuthorizationToken();
            if (credentials == null)
            {
                isAgentInstalled = false;
                return null;
            }
            isAgentInstalled = true;

            Log.Info("Logging into server '{0}' using Desktop Agent credentials.", credentials.ServerName);
            // The client starts at the credentials' server name. Redirects may move its BaseUrl,
            // and the session records the final address.
            var client = new CalrofenClientApi(credentials.ServerName);

            LoginResult result = await GetDeviceLoginResultAsync(client, credentials, token).ConfigureAwait(false);

            // A failed login returns null, the same as missing credentials. Its notice and
            // capabilities have already been stored by GetDeviceLoginResultAsync.
            if (result.Result)
            {
                var session = new ClientApiSessionInfo()
                {
                    ServerAddress = client.BaseUrl,
                    UserId = result.UserId,
                    UserName = credentials.UserName,
                    SessionId = result.SessionId,
                    PublicLinkViewUrl = result.PublicLinkViewUrl
                };
                Log.Info("Successfuly logged in using Desktop Agent credentials. UserId={0}", session.UserId);
                return session;
            }
            return null;
        }

        public Task<bool> LogoutAsync()
        {
            // No server call is made; the result is always false, in line with CanLogout.
            return Task.FromResult(false);
        }

        public async Task<SupportInfo> GetOutlookSupportInfoAsync(ClientApiSessionInfo session,
            CancellationToken cancellationToken)
        {
            // The support request is authenticated with the session id and sent to the session's
            // server address, so it cannot run without a session.
            if (session == null)
            {
                Log.Error("Can't load support info because session is null");
                return null;
            }
            // The credentials are needed here only for the server name given to the client.
            // BaseUrl is then replaced by session.ServerAddress on the next line.
            ClientApiCredentials credentials = agentIntegration.GetAuthorizationToken();
            if (credentials == null)
            {
                Log.Error("Can't load support info when no autorization token is provided.");
                return null;
            }

            Log.Info("Loading support info from server '{0}' using Desktop Agent credentials.",
                credentials.ServerName);
            var client = new CalrofenClientApi(credentials.ServerName) {BaseUrl = session.ServerAddress, SessionId = session.SessionId};
            
            return await client.GetOutlookSupportInfoAsync(session.UserId.ToString(), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Repeats the token-then-login exchange until the result code is no longer the redirect
        /// code. A new login token is fetched on each pass because the key hash is computed from
        /// it. Example: a single redirect gives two token requests and two login requests, and the
        /// trace reports RedirectsCount=1.
        /// </summary>
        private async Task<LoginResult> GetDeviceLoginResultAsync(CalrofenClientApi clientApi, ClientApiCredentials credentials, CancellationToken token)
        {
            int redirectCount = 0;
            LoginResult loginResult;
            do
            {
                var loginToken = await clientApi.DeviceGetLoginTokenAsync(token).ConfigureAwait(false);
                var userName = credentials.UserName;
                var userId = credentials.UserId;
                var keyHash = credentials.ComputeAuthorizationKeyHash(loginToken);

                loginResult = await clientApi.DeviceLoginAsync(userName, userId, keyHash, PluginVersionInfo, token).ConfigureAwait(false);
                // A redirect changes only BaseUrl; the same credentials and cancellation token are
                // used on the next pass.
                if (loginResult.ResultCode == CalrofenClientApi.LoginRedirectErrorCode)
                {
                    redirectCount++;
                    Uri redirectedUri = clientApi.NormalizeRedirectUri(loginResult.RedirectUrl);
                    clientApi.BaseUrl = redirectedUri;
                    Log.Debug("Login address set to '{0}' based on server redirect value '{1}'.", clientApi.BaseUrl, loginResult.RedirectUrl);
                }

            } while (loginResult.ResultCode == CalrofenClientApi.LoginRedirectErrorCode);

            // Runs for success and failure alike, so the capability flag and the notice reflect
            // every login that got an answer from the server.
            ApplyCapabilities(loginResult);
            // The server's notice, or the failure code, of this login for the dialogs that need a session.
            IoC.Get<SharedData>().LoginNotificationMessage = new LoginNotificationMessage
                { Url = loginResult.Url, Message = loginResult.NotificationMessage, ErrorCode = loginResult.ResultCode };

            Log.Trace("Device login done. ResultCode={0}, RedirectsCount={1}", loginResult.ResultCode, redirectCount);
            return loginResult;
        }

        /// <summary>
        /// A null result leaves the flag unchanged. Before Windows 10 version 1803 (build 17134)
        /// the flag is forced off whatever the server says. Otherwise it is on only when the
        /// capability is exactly "y".
        /// </summary>
        private void ApplyCapabilities(LoginResult result)
        {
            var data = IoC.Get<SharedData>();
            if (result != null)
            {
                // Starts as an empty string, so a missing capability map or a missing key leaves
                // the flag false. Only the exact string "y" turns it on.
                var webShares = string.Empty;
                if (result.Capabilities != null && result.Capabilities.ContainsKey("outlook_webshares"))
                {
                    // ContainsKey was checked first, so TryGetValue always finds the key here.
                    result.Capabilities.TryGetValue("outlook_webshares", out webShares);
                }
                var osVersion = Environment.OSVersion.Version;
                // Example: version 10.0.17763 passes this check and the server's value decides,
                // while 10.0.16299 forces the flag off.
                if (osVersion.Major < 10 || (osVersion.Major == 10 && osVersion.Build < 17134))
                {
                    data.IsOfficeWebshares = false;
                    return;
                }
                data.IsOfficeWebshares = webShares == "y";
            }
        }
    }
}
