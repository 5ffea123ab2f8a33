/*
 * Builds the agent's settings from the current user's registry. LoadConfiguration first calls
 * GetAgentConfigurationPath to find the key under HKEY_CURRENT_USER\Software and its install type.
 * It then reopens that key to read the private folder, port and remote client ID. A missing key or
 * a failed lookup yields null, while missing values inside the key fall back to defaults and only
 * log warnings. IsDebugEnabled is never set, so it stays false.
 */
using System;
using Microsoft.Win32;

using Calrofen.AutoUpdate.Branding;
using Calrofen.AutoUpdate.Configuration;

using NLog;

namespace Calrofen.AutoUpdate.UpdateHelper.Configuration
{
    public class DesktopAgentConfigurationReader
    {
        private static readonly Logger Log = LogManager.GetLogger("DesktopAgentConfiguration");

        private const string REG_VALUE_GRPC_SERVER_PORT = "office_plugin_grpc_port";

        /// <summary>
        /// Supplies the relative key path; the reader adds the 'Software\' prefix itself.
        /// </summary>
        private readonly IBranding branding;

        public DesktopAgentConfigurationReader(IBranding branding)
        {
            this.branding = branding;
        }

        /// <summary>
        /// Returns null when the key cannot be found; otherwise it returns an object, possibly with
        /// a null RemoteClientId or InstallType. There is no try block here, so a registry error
        /// propagates to the caller. So does a non-string PrivateFolder or rcid value, which makes
        /// the (string) casts throw InvalidCastException.
        /// </summary>
        public IDesktopAgentConfiguration LoadConfiguration()
        {
            var registryPaths = GetAgentConfigurationPath(branding);
            if (registryPaths == null)
            {
                Log.Error("Failed to determine configuration registry key for Agent.");
                return null;
            }
            Log.Info("Agent configuration registry key is '" + registryPaths.PublicConfigurationPath + "'");
            // The key is opened a second time because GetAgentConfigurationPath disposes its
            // handle. If the key disappears in between, this branch returns null.
            using (var publicConfigKey = Registry.CurrentUser.OpenSubKey(registryPaths.PublicConfigurationPath))
            {
                if (publicConfigKey == null)
                {
                    Log.Error("Agent registry key not found: HKCU\\" + registryPaths.PublicConfigurationPath);
                    return null;
                }

                string privateFolder = (string)publicConfigKey.GetValue("PrivateFolder");
                if (privateFolder == null)
                {
                    Log.Warn("Agent configuration value 'PrivateFolder' does not exists. Registry key: HKCU\\" + registryPaths.PublicConfigurationPath + "\\[PrivateFolder]");
                    Log.Warn("Agent private folder in AppData cannot be determined.");
                    // Falls back to the temp directory, so AgentAppDataFolder is never null from
                    // here on.
                    privateFolder = System.IO.Path.GetTempPath();
                }
                // The port is stored in the value named 'AutoUpdate'. An absent value, non-numeric
                // text or any kind other than DWORD or string gives 0, and only a warning is
                // logged.
                int agentGrpcPort = RegistryHelpers.GetValueAsInt32(publicConfigKey, "AutoUpdate", defaultValue: 0);
                if (agentGrpcPort == 0)
                {
                    Log.Warn("Agent configuration value 'AutoUpdate' does not exists. UpdateHelper application will not notify Agent about update progress.");
                }

                Log.Trace("Agent private AppData folder path is '" + privateFolder + "'");
                string rcid = (string)publicConfigKey.GetValue("rcid");
                // An absent or empty rcid only logs a warning; the object is still returned with
                // that value.
                if (string.IsNullOrEmpty(rcid))
                {
                    Log.Warn("Agent remote client ID not found in registry. Missing registry value 'rcid': HKCU\\" + registryPaths.PublicConfigurationPath + "\\rcid]");
                }
                Log.Info("Agent configuration successfully read for RemoteClientId={0}", rcid);
                return new DesktopAgentConfiguration
                {
                    RemoteClientId = rcid,
                    InstallType = registryPaths.InstallType,
                    RegistryPath = registryPaths.PublicConfigurationPath,
                    AgentAppDataFolder = privateFolder,
                    AgentGrpcPort = agentGrpcPort
                };
            }
        }

        /// <summary>
        /// Reads DebugInstallType first and falls back to InstallType only when it is missing or
        /// empty, so DebugInstallType 'qa1' with InstallType 'live' gives 'qa1'. Returns null both
        /// when the key is absent and when reading throws. Only the exception is logged here; the
        /// absent key is logged by LoadConfiguration.
        /// </summary>
        private AgentConfigurationRegistryPaths GetAgentConfigurationPath(IBranding branding)
        {
            string configurationKeyPath = @"Software\" + branding.DesktopAgentPublicConfigurationPath;
            try
            {
                using (var configKey = Registry.CurrentUser.OpenSubKey(configurationKeyPath))
                {
                    if (configKey == null)
                    {
                        return null;
                    }
                    string installType = (string)configKey.GetValue("DebugInstallType");
                    if (string.IsNullOrEmpty(installType))
                    {
                        installType = (string)configKey.GetValue("InstallType");
                    }

                    return new AgentConfigurationRegistryPaths
                    {
                        InstallType = installType,
                        PublicConfigurationPath = configurationKeyPath
                    };
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Failed to read Agent configuration registry at path '" + configurationKeyPath + "'.");
            }
            return null;
        }

        /// <summary>
        /// Carries the two lookup results: the effective install type and the full key path
        /// relative to HKEY_CURRENT_USER.
        /// </summary>
        public class AgentConfigurationRegistryPaths
        {
            public string InstallType { get; set; }
            public string PublicConfigurationPath { get; set; }
        }
    }
}
