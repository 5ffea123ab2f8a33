namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// Brand texts and the desktop agent registry layout, served by the brand library. The
    /// properties are also the named values that branded localization texts fill in.
    /// </summary>
    public interface IBranding
    {
        string ServerAddress { get; }

        string ProductName { get; }

        string CompanyShortName { get; }

        string CompanyName { get; }

        string ServiceProductName { get; }

        string ProductShortName { get; }

        /// <summary>
        /// Registry path below HKCU\Software of the desktop agent whose configuration is read.
        /// </summary>
        string DesktopAgentRegistryConfigurationPath { get; }

        string CopyrightText { get; }

        /// <summary>
        /// Registry sub paths of the agent configuration and of the client host for an install type
        /// such as "live".
        /// </summary>
        DesktopAgentConfigurationRegistryPaths ResolveDesktopAgentRegistryConfigurationPaths(string installType);
    }
}
