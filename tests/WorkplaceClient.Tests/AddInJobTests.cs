using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Integration;
using Microsoft.Win32;
using Xunit;

namespace WorkplaceClient.Tests
{
    /// <summary>
    /// The add-in's login from the desktop agent's registry configuration, its caches and its plugin configuration,
    /// through the add-in's container against the stand-in server; registry keys are laid in Mono's HKCU and removed.
    /// </summary>
    public sealed class AddInJobTests : IClassFixture<Workplace>, IDisposable
    {
        private const string Agent = @"Software\Obvenia\Workplace";
        private readonly Workplace workplace;

        public AddInJobTests(Workplace workplace) => this.workplace = workplace;

        /// <summary>
        /// The integration type is internal, so it is resolved by name from the add-in's container.
        /// </summary>
        private object AgentConfiguration => workplace.Container.Resolve(Workplace.Internal("DesktopAgentConfigurationIntegration"));

        /// <summary>
        /// This reaches non-public instance methods by name, so a rename shows up only as a null
        /// method at run time.
        /// </summary>
        private static object Call(object target, string method, params object[] arguments) =>
            target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);

        private static void LayAgentDevice(string login, string clientId, string key)
        {
            using (var agent = Registry.CurrentUser.CreateSubKey(Agent))
            using (var configuration = agent.CreateSubKey("configuration"))
            using (var host = agent.CreateSubKey(@"client.workplace.obvenia.com\" + login))
            {
                configuration.SetValue("username", login);
                host.SetValue("Client Id", clientId);
                var entropy = Encoding.ASCII.GetBytes("<desktop-agent-shared-secret>");
                // The reader has to use the same entropy and CurrentUser scope, or Unprotect fails
                // and the login has no key.
                host.SetValue("~Authorization", ProtectedData.Protect(Encoding.UTF8.GetBytes(key), entropy, DataProtectionScope.CurrentUser));
            }
        }

        public void Dispose()
        {
            // This removes every key the tests may create, including the old-vendor key used for
            // migration; false ignores keys that are absent.
            foreach (var key in new[] { Agent, @"Software\Obvenia\Outlook Plugin", @"Software\Norroro Corporation" })
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        /// <summary>The agent provider's own login steps (token, key hash, device:login, redirects) on the stand-in.</summary>
        private Task<LoginResult> DeviceLoginAsync(CalrofenClientApi api, ClientApiCredentials credentials)
        {
            // Single throws if the agent provider is not registered, or is registered twice.
            var provider = workplace.Container.Resolve<IEnumerable<IAutoLoginProvider>>().Single(p => p.ProviderName == "DesktopAgentAutoLoginProvider");
            return (Task<LoginResult>)Call(provider, "GetDeviceLoginResultAsync", api, credentials, CancellationToken.None);
        }

        private ClientApiCredentials Credentials() => (ClientApiCredentials)Call(AgentConfiguration, "GetAuthorizationToken");

        [Fact]
        public async Task DeviceLoginWithTheAgentsRegistryCredentialsFollowsRedirectAndLeavesTheLoginNotice()
        {
            LayAgentDevice("eve@example.com", "rc-200", "agent-key-2");
            var credentials = Credentials();
            // UserName carries the client id, and UserId carries the login.
            Assert.Equal(("rc-200", "eve@example.com", "api.workplace.example"), (credentials.UserName, credentials.UserId, credentials.ServerName));
            var api = workplace.Api();
            var login = await DeviceLoginAsync(api, credentials);
            Assert.Equal((true, 5), (login.Result, login.UserId));
            // The redirect is followed by rewriting the api's BaseUrl.
            Assert.EndsWith("/eu/clientapi", api.BaseUrl.ToString());
            // The notice lives on Workplace.Version and is shared, so its state carries over
            // between logins.
            Assert.False(Workplace.Version.LoginNotificationMessage.IsErrorNotification());

            // Laying the device again overwrites the key, so this login uses the wrong one.
            LayAgentDevice("eve@example.com", "rc-200", "stolen-key");
            await DeviceLoginAsync(workplace.Api(), Credentials());
            Assert.True(Workplace.Version.LoginNotificationMessage.IsErrorNotification());
            Assert.Equal("incorrectCredentials", Workplace.Version.LoginNotificationMessage.ErrorCode);
        }

        [Fact]
        public async Task CachesFillOnUserLoggedInAndEmptyOnUserLoggedOut()
        {
            var users = workplace.Container.Resolve<UserInfoCache>();
            var support = workplace.Container.Resolve<SupportInfoCache>();
            var projects = workplace.Container.Resolve<ProjectListCache>();
            Assert.True(await workplace.Container.Resolve<LoginProviders>().AutoLoginAsync(new Progress<string>(), CancellationToken.None));
            // The caches fill in the background after the login event; this polls for up to 100 ×
            // 50 ms = 5 s.
            for (var i = 0; i < 100 && users.GetUsers() == null; i++) await Task.Delay(50);
            Assert.Equal("Anna Berg", users.GetUserInfo(1).FullName);
            Assert.True(projects.ProjectsCacheLoaded);
            Assert.Equal(("Calrofen Demo Support", "1"), ((await support.GetSupportInfoAsync()).SupportPartnerName, (await support.GetSupportInfoAsync()).UserId));
            // This adds an entry so the logout check below has something to clear.
            projects.AddToCache(1, Enumerable.Empty<Calrofen.OutlookPlugin.ViewModels.FileListItemViewModel>());

            // The logout event empties both caches.
            await workplace.Container.Resolve<IEventAggregator>().PublishOnUIThreadAsync(new UserLoggedOutEvent());
            Assert.Null(users.GetUsers());
            Assert.Null(projects.Get(1));
            // Signed out, the support info is the last known one kept in the plugin configuration.
            Assert.Equal("Calrofen Demo Support", workplace.Container.Resolve<OutlookPluginConfiguration>().GetConfigurationValue("SupportPartnerName"));
        }

        [Fact]
        public void PluginConfigurationIsSavedReadAndMigratedAndTheAgentDebugLevelRead()
        {
            using (var old = Registry.CurrentUser.CreateSubKey(@"Software\Norroro Corporation\Outlook Plugin\OutlookPluginConfiguration"))
            {
                old.SetValue("IsAutoUploadEnabled", "1");
                // The DWORD kind survives migration, as shown by the int 3 read back below.
                old.SetValue("Count", 3, RegistryValueKind.DWord);
            }

            var configuration = workplace.Container.Resolve<OutlookPluginConfiguration>();
            Assert.True(configuration.MigratePreviousConfiguration());
            // Migration runs only once; the second call reports that there was nothing to do.
            Assert.False(configuration.MigratePreviousConfiguration());
            Assert.Equal("1", configuration.GetConfigurationValue("IsAutoUploadEnabled"));
            Assert.Equal(3, Registry.GetValue(@"HKEY_CURRENT_USER\Software\Obvenia\Outlook Plugin\configuration", "Count", null));
            configuration.SaveConfigurationData("IsAutoUploadEnabled", null);
            // Saving null stores an empty string.
            Assert.Equal("", configuration.GetConfigurationValue("IsAutoUploadEnabled"));

            // A missing Debug value reads as 0, and the string "12300" is parsed as a number.
            Assert.Equal(0, Call(AgentConfiguration, "GetAgentDebugLevel"));
            using (var agent = Registry.CurrentUser.CreateSubKey(Agent)) agent.SetValue("Debug", "12300");
            Assert.Equal(12300, Call(AgentConfiguration, "GetAgentDebugLevel"));
        }
    }
}
