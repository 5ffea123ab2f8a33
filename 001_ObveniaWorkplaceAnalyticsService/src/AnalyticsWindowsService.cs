using System.Linq;
using System.ServiceProcess;
using Grpc.Core;
using Microsoft.Win32;
using NLog;
using Obvenia.Workplace.AnalyticsService.Branding;
using Obvenia.Workplace.AnalyticsService.Communication;

namespace Obvenia.Workplace.AnalyticsService
{
    /// <summary>
    /// Windows service that serves the analytics gRPC service on 127.0.0.1 and writes the port it
    /// listens on to the branding's analytics registry key.
    /// </summary>
    public class AnalyticsWindowsService : ServiceBase
    {
        /// <summary>Registry value under the analytics key that holds the port.</summary>
        public const string PortValueName = "Port";

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IBranding branding;
        private Server server;

        public AnalyticsWindowsService(IBranding branding)
        {
            this.branding = branding;
            ServiceName = branding.ProductName;
        }

        /// <summary>Gets the port the server listens on.</summary>
        public int Port { get; private set; }

        /// <summary>
        /// Starts the server on a port the system picks and writes that port to
        /// HKCU\{AnalyticsRegistryKeyName}\Port.
        /// </summary>
        public void StartServer()
        {
            server = new Server
            {
                Services = { AgentAnalyticsService.BindService(new AgentAnalyticsServiceImpl()) },
                Ports = { new ServerPort("127.0.0.1", 0, ServerCredentials.Insecure) }
            };
            server.Start();
            Port = server.Ports.First().BoundPort;

            using (var key = Registry.CurrentUser.CreateSubKey(branding.AnalyticsRegistryKeyName))
            {
                key.SetValue(PortValueName, Port, RegistryValueKind.DWord);
            }
            Log.Info($"{ServiceName} listening on 127.0.0.1:{Port} (HKCU\\{branding.AnalyticsRegistryKeyName}\\{PortValueName}).");
        }

        /// <summary>Stops the server.</summary>
        public void StopServer()
        {
            server.ShutdownAsync().Wait();
            Log.Info($"{ServiceName} stopped.");
        }

        protected override void OnStart(string[] args) => StartServer();

        protected override void OnStop() => StopServer();
    }
}
