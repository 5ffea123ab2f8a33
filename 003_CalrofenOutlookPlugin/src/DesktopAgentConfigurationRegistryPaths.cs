namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// A type that holds registry paths that the plugin will check to see if Calrofen Desktop Agent
    /// is installed so it could get configuration from a registry key, and to get the client host name.
    /// </summary>
    public class DesktopAgentConfigurationRegistryPaths
    {
        /// <summary>
        /// Gets or sets the registry key where the configuration json string is stored.
        /// </summary>
        public string ConfigurationKeyPath { get; set; }

        /// <summary>
        /// Gets or sets the registry key where the client host name (the name of the PC) is stored.
        /// </summary>
        public string ClientHostNameKeyPath { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesktopAgentConfigurationRegistryPaths"/> class.
        /// </summary>
        public DesktopAgentConfigurationRegistryPaths()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesktopAgentConfigurationRegistryPaths"/> class.
        /// </summary>
        /// <param name="configurationKeyPath">Registry key path where the configuration json string is stored.</param>
        /// <param name="clientHostNameKeyPath">Registry key path where the client host name (the name of the PC) is stored.</param>
        public DesktopAgentConfigurationRegistryPaths(string configurationKeyPath, string clientHostNameKeyPath)
        {
            // Either path may be null here; the constructor does no checking.
            ConfigurationKeyPath = configurationKeyPath;
            ClientHostNameKeyPath = clientHostNameKeyPath;
        }
    }
}
