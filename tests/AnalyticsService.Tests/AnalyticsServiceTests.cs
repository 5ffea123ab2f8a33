using System;
using System.Linq;
using AgentAnalyticsServer;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.Win32;
using NLog;
using NLog.Targets;
using Obvenia.Workplace.AnalyticsService;
using Obvenia.Workplace.AnalyticsService.Branding;
using Obvenia.Workplace.AnalyticsService.Communication;
using Xunit;

namespace AnalyticsService.Tests
{
    /// <summary>Starts the service as Main does and calls it through a real channel on 127.0.0.1.</summary>
    public class AnalyticsServiceTests : IDisposable
    {
        private readonly AnalyticsWindowsService service = new AnalyticsWindowsService(new PelvaLining());
        private readonly Channel channel;
        private readonly AgentAnalyticsService.AgentAnalyticsServiceClient client;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts its own server here and
        /// Dispose stops it; SecondStartIsAlreadyConfigured relies on that fresh state.
        /// </summary>
        public AnalyticsServiceTests()
        {
            service.StartServer();
            channel = new Channel("127.0.0.1", service.Port, ChannelCredentials.Insecure);
            client = new AgentAnalyticsService.AgentAnalyticsServiceClient(channel);
        }

        public void Dispose()
        {
            channel.ShutdownAsync().Wait();
            service.StopServer();
        }

        [Fact]
        public void PortIsWrittenToAnalyticsKey()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(new PelvaLining().AnalyticsRegistryKeyName))
                Assert.Equal(service.Port, key.GetValue(AnalyticsWindowsService.PortValueName));
        }

        [Fact]
        public void SecondStartIsAlreadyConfigured()
        {
            // The second call sends a different secret, so its answer depends on the earlier Start
            // and not on the secret.
            Assert.False(client.Start(new StartRequest { AppSecret = "secret" }).PlatformAlreadyConfigured);
            Assert.True(client.Start(new StartRequest { AppSecret = "other" }).PlatformAlreadyConfigured);
        }

        [Fact]
        public void TrackEventHandsNameAndPropertiesToAppCenter()
        {
            var log = new MemoryTarget { Layout = "${message}" };
            // This replaces NLog's configuration for the whole process, so messages at Info and
            // above reach the memory target as plain text.
            NLog.Config.SimpleConfigurator.ConfigureForTargetLogging(log, LogLevel.Info);
            client.TrackEvent(new TrackEventRequest { EventName = "Shared", Properties = { ["files"] = "2" } });
            Assert.Contains("Event 'Shared' tracked: files=2", log.Logs);
        }

        [Fact]
        public void SetCountryCodeIsAnswered() =>
            Assert.IsType<Empty>(client.SetCountryCode(new SetCountryCodeRequest { CountryCode = "DE" }));

        [Fact]
        public void IsEnabledReportsSetEnabled()
        {
            client.SetEnabled(new SetEnabledRequest { Enabled = false });
            Assert.False(client.IsEnabled(new Empty()).Enabled);
            client.SetEnabled(new SetEnabledRequest { Enabled = true });
            Assert.True(client.IsEnabled(new Empty()).Enabled);
        }
    }
}
