/*
 * Reads the desktop agent's login credentials and settings from the current user's registry, with
 * some values falling back to the local machine hive. GetAuthorizationToken first resolves
 * registry paths for the install type. It then follows one of two layouts, chosen by whether the
 * branding's agent path contains a fixed marker. One is a shell-config key that points at a config
 * key and a product key; the other is the branding's agent key with a per-host, per-login subkey.
 * Both decrypt the stored authorization bytes with DPAPI for the current user and return null at
 * the first missing key or value.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using SystemInterface.Microsoft.Win32;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// The registry-only constructor leaves branding and agentConfigurationKeyName unset. The
    /// members that read the agent key or the branding rely on the two-argument constructor.
    /// </summary>
    internal class DesktopAgentConfigurationIntegration
    {
        // The value name under which the authorization token is stored in the registry
        private const string AuthorizationValueName = "~Authorization";
        
        // The value name under which the agent installer type is stored in the registry
        private const string InstallTypeValueName = "InstallType";
        
        /// <summary>
        /// Its ASCII bytes are the DPAPI entropy in DecryptAuthorizationToken; data protected with
        /// any other entropy cannot be unprotected here.
        /// </summary>
        private const string DesktopAgentSharedSecretKey = "<desktop-agent-shared-secret>";

        /// <summary>
        /// Install type returned by GetInstallType when no registry location supplies one.
        /// </summary>
        private const string AgentVipServerInstallTypeValue = "live";

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IBranding branding;
        private readonly IRegistry registry;
        /// <summary>
        /// Relative path opened under either HKCU or HKLM, built as Software\ followed by the
        /// branding's agent path.
        /// </summary>
        private readonly string agentConfigurationKeyName;

        public DesktopAgentConfigurationIntegration(IRegistry registry)
        {
            this.registry = registry;
        }

        public DesktopAgentConfigurationIntegration(IBranding branding, IRegistry registry)
        {
            this.branding = branding;
            this.registry = registry;
            agentConfigurationKeyName = @"Software\" + this.branding.DesktopAgentRegistryConfigurationPath;
        }

        /// <summary>
        /// The function tries to read data from the agent registry path.
        /// </summary>
        /// <returns>Returns the ClientId and AuthorizationKey including both as SecureString on success otherwise null</returns>
        public ClientApiCredentials GetAuthorizationToken()
        {
            // Also logs the install type. Only the second layout below reads the returned paths.
            var configInfo = ResolveConfigurationByInstallType();

            // The marker in the branding's agent path selects the shell-config layout. Any other
            // branding falls through to the layout under agentConfigurationKeyName.
            if (branding.DesktopAgentRegistryConfigurationPath.Contains("CloudConnect"))
            {
                string configRootPath = @"Software\Obvenia\Common\Workplace\ShellConfig\CC";
                Log.Trace("Identified VFS Agent, looking for ShellConfig location under: HKCU\\{0}", configRootPath);
                using (IRegistryKey shellConfigKey = registry.CurrentUser.OpenSubKey(configRootPath))
                {
                    if (shellConfigKey == null)
                    {
                        Log.Trace(@"ShellConfig path for Desktop Agent not found: HKCU\{0}", configRootPath);
                        return null;
                    }

                    // The shell-config key names two other HKCU paths: RegPath for the key that
                    // holds Client Id and the encrypted key, and RegConfig for the key that holds
                    // the username.
                    string productRegPath = (string)shellConfigKey.GetValue("RegPath");
                    string configKeyPath = (string)shellConfigKey.GetValue("RegConfig");
                    string serverAddress = this.branding.ServerAddress;

                    string login;
                    // A missing RegConfig value gives a null key and the same null return as a
                    // missing subkey, without passing null to OpenSubKey.
                    using (IRegistryKey key = configKeyPath == null ? null : registry.CurrentUser.OpenSubKey(configKeyPath))
                    {
                        if (key == null)
                        {
                            Log.Trace(@"Desktop Agent registry key not found: HKCU\{0}", configKeyPath);
                            return null;
                        }

                        login = (string)key.GetValue("username");
                        if (login == null)
                        {
                            Log.Trace(@"Desktop Agent registry value not found: HKCU\{0}\[{1}]", configKeyPath, "username");
                            return null;
                        }
                    }

                    using (IRegistryKey key = productRegPath == null ? null : registry.CurrentUser.OpenSubKey(productRegPath))
                    {
                        if (key == null)
                        {
                            Log.Trace(@"Desktop Agent session related registry key not found: HKCU\{0}", productRegPath);
                            return null;
                        }

                        var clientId = (string)key.GetValue("Client Id");
                        // The value must be binary. A value of another registry type makes this
                        // cast throw instead of returning null.
                        var authorizationKeyBytes = (byte[])key.GetValue(AuthorizationValueName);

                        if (clientId == null || authorizationKeyBytes == null)
                        {
                            Log.Trace(@"Desktop Agent registry values 'Client Id' or '{1}' not found: HKCU\{0}", productRegPath, AuthorizationValueName);
                            return null;
                        }
                        // ProtectedData.Unprotect throws when the bytes were protected for another
                        // user or with other entropy. That exception is not caught here and
                        // reaches the caller.
                        SecureString authorizationKey = DecryptAuthorizationToken(authorizationKeyBytes);
                        

                        // The agent's Client Id becomes UserName and the login name becomes
                        // UserId; the login code passes them on under those names.
                        var result = new ClientApiCredentials
                        {
                            UserName = clientId,
                            AuthorizationKey = authorizationKey,
                            ServerName = serverAddress,
                            UserId = login
                        };

                        Log.Trace("Desktop Agent authentication credentials successfully read for Client Id={0}", clientId);
                        return result;
                    }
                }
            }

            Log.Trace("Identified DWP Agent, looking under: HKCU\\{0}", agentConfigurationKeyName);
            using (IRegistryKey configurationRegistryKey = registry.CurrentUser.OpenSubKey(agentConfigurationKeyName))
            {
                if (configurationRegistryKey == null)
                {
                    Log.Info(@"Desktop Agent registry key not found: HKCU\" + agentConfigurationKeyName);
                    return null;
                }

                // When present, Current Host replaces the host part of the paths resolved for the
                // install type. Without it, the branding's paths are used unchanged.
                var currentHost = (string)configurationRegistryKey.GetValue("Current Host");
                if (currentHost != null)
                {
                    Log.Trace("Loading authorization key in Desktop Agent v5 mode.");
                    configInfo.ClientHostNameKeyPath = currentHost;
                }
                else
                {
                    Log.Trace(@"Loading authorization key in legacy mode. Desktop Agent registry value 'Current Host' not found: HKCU\{0}\{1}", agentConfigurationKeyName, configInfo.ConfigurationKeyPath);
                }

                Log.Trace("Desktop Agent configuration Key Path: {0}", configInfo.ConfigurationKeyPath);

                // The username comes from ConfigurationKeyPath under the agent key, not from the
                // host key opened below.
                using (IRegistryKey registryKey = configurationRegistryKey.OpenSubKey(configInfo.ConfigurationKeyPath))
                {
                    if (registryKey == null)
                    {
                        Log.Trace(@"Desktop Agent registry key not found: HKCU\{0}\{1}", agentConfigurationKeyName, configInfo.ConfigurationKeyPath);
                        return null;
                    }

                    var login = (string)registryKey.GetValue("username");
                    if (login == null)
                    {
                        Log.Trace(@"Desktop Agent registry value not found: HKCU\{0}\{1}\[{2}]", agentConfigurationKeyName, configInfo.ConfigurationKeyPath, "username");
                        return null;
                    }

                    var serverAddress = branding.ServerAddress;
                    var clientHostKeyName = configInfo.ClientHostNameKeyPath + "\\" + login;

                    using (IRegistryKey vipKey = configurationRegistryKey.OpenSubKey(clientHostKeyName))
                    {
                        if (vipKey == null)
                        {
                            Log.Trace(@"Desktop Agent registry key not found: HKCU\{0}\{1}\{2}", agentConfigurationKeyName, configInfo.ConfigurationKeyPath, clientHostKeyName);
                            return null;
                        }

                        var clientId = (string)vipKey.GetValue("Client Id");
                        var authorizationKeyBytes = (byte[])vipKey.GetValue(AuthorizationValueName);

                        if (clientId == null || authorizationKeyBytes == null)
                        {
                            Log.Trace(@"Desktop Agent registry values 'Client Id' or '{3}' not found: HKCU\{0}\{1}\{2}", agentConfigurationKeyName, configInfo.ConfigurationKeyPath, clientHostKeyName, AuthorizationValueName);
                            return null;
                        }
                        SecureString authorizationKey = DecryptAuthorizationToken(authorizationKeyBytes);

                        var result = new ClientApiCredentials
                        {
                            UserName = clientId,
                            AuthorizationKey = authorizationKey,
                            ServerName = serverAddress,
                            UserId = login
                        };

                        Log.Trace("Desktop Agent authentication credentials successfully read for Client Id={0}", clientId);
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the Debug setting as an invariant-culture integer and returns 0 when it is
        /// missing in both hives or is not a number. For example, " 3" gives 3 because
        /// NumberStyles.Integer allows surrounding whitespace, while "3.0" gives 0. A DWORD value
        /// also gives 0, since only string values are read.
        /// </summary>
        public int GetAgentDebugLevel()
        {
            int debugLevel;
            if (int.TryParse(ResolveAgentSettingsKey("Debug"), NumberStyles.Integer, CultureInfo.InvariantCulture, out debugLevel))
            {
                return debugLevel;
            }
            return 0;
        }

        /// <summary>
        /// Uses CurrentUser scope, so only data protected by the same Windows user can be opened.
        /// The plain bytes are read as UTF-8 and wrapped in a SecureString.
        /// </summary>
        internal static SecureString DecryptAuthorizationToken(byte[] protectedData)
        {
            var entropy = Encoding.ASCII.GetBytes(DesktopAgentSharedSecretKey);
            byte[] data = ProtectedData.Unprotect(protectedData, entropy, DataProtectionScope.CurrentUser);
            return SecureStringHelpers.ToSecureString(Encoding.UTF8.GetString(data));
        }

        /// <summary>
        /// The branding maps the install type to registry paths. GetAuthorizationToken may
        /// overwrite ClientHostNameKeyPath on the returned object.
        /// </summary>
        internal DesktopAgentConfigurationRegistryPaths ResolveConfigurationByInstallType()
        {
            var installType = GetInstallType();

            Log.Trace("Identified InstallType: [{0}]", installType);
            
            return branding.ResolveDesktopAgentRegistryConfigurationPaths(installType);
        }

        /// <summary>
        /// Looks first at the agent key under HKCU, and under HKLM when that value is null or
        /// whitespace. It then tries the shell-config key chosen by the same branding marker, and
        /// finally the default live value. Example: HKCU holds only spaces and HKLM has no key, so
        /// the shell-config value decides; if that is absent too, the result is live.
        /// </summary>
        internal string GetInstallType()
        {
            string installType = GetInstallType(registry.CurrentUser);
            if (string.IsNullOrWhiteSpace(installType))
            {
                installType = GetInstallType(registry.LocalMachine);
            }

            // This is an IsNullOrEmpty check, unlike the whitespace checks around it. A
            // whitespace-only value from HKLM therefore skips the shell-config lookup and is
            // replaced by the default at the end.
            if (string.IsNullOrEmpty(installType))
            {
                // The same marker as in GetAuthorizationToken picks between the two shell-config
                // keys, which differ only in their last segment.
                if (branding.DesktopAgentRegistryConfigurationPath.Contains("CloudConnect"))
                {
                    string configRootPath = @"Software\Obvenia\Common\Workplace\ShellConfig\CC";
                    Log.Trace("Identified VFS Agent, looking for ShellConfig location under: HKCU\\{0}", configRootPath);
                    using (IRegistryKey shellConfigKey = registry.CurrentUser.OpenSubKey(configRootPath))
                    {
                        if (shellConfigKey == null)
                        {
                            Log.Trace(@"ShellConfig path for Desktop Agent not found: HKCU\{0}", configRootPath);
                        }
                        else
                        {
                            installType = (string)shellConfigKey.GetValue(InstallTypeValueName);
                        }
                    }
                }
                else
                {
                    string configRootPath = @"Software\Obvenia\Common\Workplace\ShellConfig\DA";
                    Log.Trace("Identified DWP Agent, looking for ShellConfig location under: HKCU\\{0}", configRootPath);
                    using (IRegistryKey shellConfigKey = registry.CurrentUser.OpenSubKey(configRootPath))
                    {
                        if (shellConfigKey == null)
                        {
                            Log.Trace(@"ShellConfig path for Desktop Agent not found: HKCU\{0}", configRootPath);
                        }
                        else
                        {
                            installType = (string)shellConfigKey.GetValue(InstallTypeValueName);
                        }
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(installType))
            {
                installType = AgentVipServerInstallTypeValue;
            }

            return installType;
        }

        /// <summary>
        /// Reads InstallType from the agent key in the given hive. A missing key is logged and
        /// gives null; a non-string value makes the cast throw.
        /// </summary>
        private string GetInstallType(IRegistryKey registryKey)
        {
            using (IRegistryKey desktopAgentConfigurationKey = registryKey.OpenSubKey(agentConfigurationKeyName))
            {
                if (desktopAgentConfigurationKey == null)
                {
                    Log.Info(@"Desktop Agent registry key not found: " + agentConfigurationKeyName);
                    return null;
                }

                return (string)desktopAgentConfigurationKey.GetValue(InstallTypeValueName);
            }
        }

        /// <summary>
        /// HKCU wins unless its value is missing or whitespace. In that case the HKLM result is
        /// returned, even if it is empty too.
        /// </summary>
        private string ResolveAgentSettingsKey(string keyName)
        {
            string settingsKeyValue = GetAgentSettingsKey(registry.CurrentUser, keyName);
            if (string.IsNullOrWhiteSpace(settingsKeyValue))
            {
                settingsKeyValue = GetAgentSettingsKey(registry.LocalMachine, keyName);
            }
            return settingsKeyValue;
        }

        private string GetAgentSettingsKey(IRegistryKey hive, string name)
        {
            using (IRegistryKey agentKey = hive.OpenSubKey(agentConfigurationKeyName))
            {
                // The as cast turns a missing key, a missing value or a non-string value into
                // null.
                return agentKey?.GetValue(name) as string;
            }
        }

    }
}
