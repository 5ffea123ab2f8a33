namespace Calrofen.AutoUpdate.Branding
{
    /// <summary>
    /// Only members listed here are reachable through IBranding; the extra PelvaLining members
    /// need the concrete type.
    /// </summary>
    public interface IBranding
    {
        string CompanyName { get; }
        string CompanyShortName { get; }
        string ProductName { get; }
        string UpdateScheduledTaskFolderName { get; }
        string DesktopAgentPublicConfigurationPath { get; }
        string UpdateDomain { get; }
        string AutoUpdateEnvironmentVariablename { get; }
        string VersionInfoFilename { get; }
    }
}
