/*
 * Mutable holder that DesktopAgentConfigurationReader fills from the registry and hands out
 * through the read-only IDesktopAgentConfiguration view.
 */
using Calrofen.AutoUpdate.Configuration;

namespace Calrofen.AutoUpdate.Configuration
{
    public class DesktopAgentConfiguration : IDesktopAgentConfiguration
    {
        public string InstallType { get; set; }
        public string RegistryPath { get; set; }
        public string RemoteClientId { get; set; }
        public bool IsDebugEnabled { get; set; }
        public string AgentAppDataFolder { get; internal set; }
        public int AgentGrpcPort { get; set; }
    }
}
