/*
 * The install type has its own interface, so ComputeDomain and the certificate download accept any
 * object carrying just that value. The wider interface adds the registry-derived agent settings.
 */
namespace Calrofen.AutoUpdate.Configuration
{
    public interface IDesktopAgentInstallType
    {
        string InstallType { get; }
    }

    public interface IDesktopAgentConfiguration : IDesktopAgentInstallType
    {
        string RegistryPath { get; }
        string RemoteClientId { get; }
        bool IsDebugEnabled { get; }
        string AgentAppDataFolder { get; }
        int AgentGrpcPort { get; }
    }
}
