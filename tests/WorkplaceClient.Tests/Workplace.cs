using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Calrofen.OutlookPlugin;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Integration;
using SystemInterface.Microsoft.Win32;
using SystemWrapper.Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // IoC and the registry are shared

namespace WorkplaceClient.Tests
{
    /// <summary>
    /// The stand-in Workplace server (mono WorkplaceServer.exe port) and the add-in's container, built with the
    /// registrations AppBootstrapper.Configure makes for the login, the caches and the configuration (the
    /// bootstrapper itself needs WPF), plus a sign-in with user name and password as the first login provider.
    /// </summary>
    public sealed class Workplace : IDisposable, IAutoLoginProvider
    {
        public static readonly SharedData Version = new SharedData { ClientApiClientType = "Outlook 16.0|Desktop|OutlookPlugin", ClientApiClientVersion = "1.0" };
        private readonly Process server;
        /// <summary>
        /// Set during field initialisation, so the port is known before the constructor starts the
        /// server on it.
        /// </summary>
        public readonly int Port = FreePort();
        public readonly IContainer Container;

        public Workplace()
        {
            server = Process.Start(new ProcessStartInfo("mono", $"WorkplaceServer.exe {Port}")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            // Blocks until the server's first line arrives, so the container is built only once it
            // listens. If the process exits first, the line is null and the assertion fails.
            Assert.Contains("listening", server.StandardOutput.ReadLine());
            var builder = new ContainerBuilder();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            builder.RegisterType<RegistryWrap>().As<IRegistry>();
            // Every type in that assembly, registered as all its interfaces, one instance each.
            // Later registrations of the same service take precedence.
            builder.RegisterAssemblyTypes(typeof(PelvaLining).Assembly).AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<LoginProviders>().AsSelf().SingleInstance();
            builder.RegisterInstance(Version).AsSelf().As<IPluginVersionInfo>();
            builder.RegisterType(Internal("DesktopAgentConfigurationIntegration")).AsSelf();
            builder.RegisterType<OutlookPluginConfiguration>().AsSelf();
            builder.RegisterType(Internal("DesktopAgentAutoLoginProvider")).AsSelf().As<IAutoLoginProvider>();
            builder.RegisterType<ProjectListCache>().AsSelf().As<IStartable>().SingleInstance();
            builder.RegisterType<UserInfoCache>().AsSelf().As<IStartable>().SingleInstance();
            builder.RegisterType<SupportInfoCache>().AsSelf().As<IStartable>().SingleInstance();
            builder.RegisterType<LocalizedStrings>().AsSelf().SingleInstance();
            // Registered last, so resolving a single IAutoLoginProvider yields this password
            // sign-in.
            builder.RegisterInstance(this).As<IAutoLoginProvider>();
            Container = builder.Build();
            // Lets Caliburn resolve through this container. The key is ignored.
            IoC.GetInstance = (type, key) => Container.Resolve(type);
        }

        /// <summary>
        /// These types are not public, so they are looked up by name. A wrong name gives null and
        /// the registration throws.
        /// </summary>
        public static Type Internal(string name) => typeof(LoginProviders).Assembly.GetType("Calrofen.OutlookPlugin.Integration." + name);

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped so the
            // server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public LocalizedStrings Strings => Container.Resolve<LocalizedStrings>();

        public CalrofenClientApi Api() => new CalrofenClientApi("127.0.0.1", Port) { Strings = Strings };

        /// <summary>Signs in with user name and password and keeps the session as the agent's login provider does.</summary>
        public async Task<ClientApiSessionInfo> SignInAsync(CalrofenClientApi api, string user, string password, string userId = null, string code = null)
        {
            var result = await api.UserLoginAsync(user, password, userId, null, code, Version, CancellationToken.None);
            // A failed login gives null rather than an exception.
            return !result.Result ? null : new ClientApiSessionInfo
            {
                ServerAddress = api.BaseUrl, UserId = result.UserId, UserName = user, SessionId = result.SessionId, PublicLinkViewUrl = result.PublicLinkViewUrl
            };
        }

        string IAutoLoginProvider.ProviderName => "password";
        int IAutoLoginProvider.ProviderOrder => 10;
        bool IAutoLoginProvider.CanLogout => true;
        bool IAutoLoginProvider.IsAgentInstalled => false;
        Task<ClientApiSessionInfo> IAutoLoginProvider.GetSessionInfoAsync(CancellationToken token) => SignInAsync(Api(), "anna@example.com", "anna-pass");
        Task<bool> IAutoLoginProvider.LogoutAsync() => Task.FromResult(true);
        Task<SupportInfo> IAutoLoginProvider.GetOutlookSupportInfoAsync(ClientApiSessionInfo session, CancellationToken token) => null;

        public void Dispose()
        {
            // Disposes the singletons before the server they talk to stops.
            Container.Dispose();
            server.StandardInput.Close();
            // Waits up to ten seconds for the server to exit and does not kill it afterwards.
            server.WaitForExit(10000);
            // The support info cache keeps the last known info in the plugin configuration.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obvenia\Outlook Plugin", false);
        }
    }
}
