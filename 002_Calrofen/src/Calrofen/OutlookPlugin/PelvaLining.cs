using System;
using System.Globalization;
using System.IO;

using SystemInterface.IO;
using SystemInterface.Microsoft.Win32;

namespace Calrofen.OutlookPlugin
{
    public class PelvaLining : IBranding
    {
        public PelvaLining() : this(new SystemWrapper.Microsoft.Win32.RegistryWrap())
        {
        }

        private const string AgentConfigurationKeyPath = @"configuration";
        private const string AgentHostNameFormat = "{0}.workplace.obvenia.com";

        private const string DefaultServerAddress = "workplace.example";
        private const string DefaultProductName = "Obvenia Workplace Outlook Plugin";

        private const string WORKPLACE_VFS_REGISTRY_PATH = @"Obvenia\Workplace CloudConnect";
        private const string WORKPLACE_DESKTOP_REGISTRY_PATH = @"Obvenia\Workplace";
	    private const string WORKPLACE_VFS_SHELL_PATH = @"SOFTWARE\Obvenia\Common\Workplace\ShellConfig\CC";

        public string ServerAddress
        {
            get; private set;
        } = "api.workplace.example";

        public string ProductName
        {
            get; private set;
        } = DefaultProductName;

        /// <summary>
        /// Chooses the desktop agent registry path: desktop by default, and the VFS path only when
        /// the current-user key exists and the machine key or shell folder check points to VFS.
        /// </summary>
        public PelvaLining(IRegistry registry)
        {
            string configurationRegPath = WORKPLACE_DESKTOP_REGISTRY_PATH;

            try
            {
                const string WorkplaceRegistryPath = @"Software\Obvenia\Workplace CloudConnect";
                using (IRegistryKey key = registry.CurrentUser.OpenSubKey(WorkplaceRegistryPath))
                {
                    if (key != null)
                    {
                        using IRegistryKey wplMachineKey = registry.LocalMachine.OpenSubKey(WorkplaceRegistryPath);

                        //System seems to always have 2 entries... 1 from upgrade, 1 for prod reference
                        if (wplMachineKey != null && wplMachineKey.ValueCount > 2)
                        {
                            configurationRegPath = WORKPLACE_VFS_REGISTRY_PATH;
                        }
                        
                        // Verify VFS shell is configured for Outlook folder
                        using IRegistryKey shellFolders = registry.CurrentUser.OpenSubKey(WORKPLACE_VFS_SHELL_PATH);
                        // When the shell key or its Folders value is missing, the choice from the
                        // machine-key count stands.
                        if (shellFolders != null)
                        {
                            object foldersValue = shellFolders.GetValue("Folders");

                            if (foldersValue != null)
                            {
                                // Folders is expected as a multi-string value; any other type
                                // throws here and the catch keeps the desktop path.
                                var folders = (string[])foldersValue;

                                // Only the first folder is checked; an empty array or a missing
                                // directory selects the desktop path, overriding the machine-key
                                // result.
                                if (folders != null && folders.Length > 0
                                    && Directory.Exists(folders[0]))
                                {
                                    configurationRegPath = WORKPLACE_VFS_REGISTRY_PATH;
                                }
                                else
                                {
                                    configurationRegPath = WORKPLACE_DESKTOP_REGISTRY_PATH;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing, use fallback
            }

            // Any exception above leaves the desktop path, since configurationRegPath is only
            // changed after each check succeeds.
            DesktopAgentRegistryConfigurationPath = configurationRegPath;
        }

        public string CompanyShortName
        {
            get { return "Obvenia"; }
        }

        public string CompanyName
        {
            get { return "Obvenia, Inc."; }
        }

        public string ServiceProductName
        {
            get { return "Obvenia Workplace"; }
        }

        public string ProductShortName
        {
            get { return "Outlook Plugin"; }
        }

        public string DesktopAgentRegistryConfigurationPath
        {
            get; private set;
        }

        public string CopyrightText
        {
            get { return "Copyright © 2005-2021 Obvenia, Inc."; }
        }

        /// <summary>
        /// For "live" the paths are "configuration" and "client.workplace.obvenia.com"; for "qa"
        /// they are "configuration\qa" and "qa.workplace.obvenia.com". The comparison is
        /// case-sensitive.
        /// </summary>
        public DesktopAgentConfigurationRegistryPaths ResolveDesktopAgentRegistryConfigurationPaths(string installType)
        {
            string configurationKeyPath = AgentConfigurationKeyPath;
            string agentHostName = "client";
            if (installType != "live")
            {
                configurationKeyPath = configurationKeyPath + @"\" + installType;

                agentHostName = installType;

                // Side effect: a non-live install type also changes ServerAddress and ProductName
                // on this instance, and a later "live" call does not reset them.
                ServerAddress = $"{installType}.{DefaultServerAddress}";
                ProductName = $"{DefaultProductName} {installType}";
            }

            string clientHostNameKeyPath = string.Format(CultureInfo.InvariantCulture, AgentHostNameFormat, agentHostName);

            return new DesktopAgentConfigurationRegistryPaths {ConfigurationKeyPath = configurationKeyPath, ClientHostNameKeyPath = clientHostNameKeyPath};
        }
    }
}
