/*
 * Keeps plugin settings as registry values under HKCU, in a product key built from the branding's
 * company and product short names. Named settings go in a configuration subkey; the hardware id
 * sits directly on the product key. Each method opens the product key, creating it when writing,
 * does one read, write or delete, and closes it in a finally block. Errors inside those try blocks
 * are logged and swallowed, so callers see null, false or nothing instead of an exception.
 * MigratePreviousConfiguration copies values from an older product path into the configuration
 * subkey, then deletes that older tree.
 */
using System;
using Microsoft.Win32;
using NLog;
using SystemInterface.Microsoft.Win32;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Stores the plugin configuration and hardware identifier in the user registry.
    /// </summary>
    public class OutlookPluginConfiguration
    {
        /// <summary>
        /// Stored on the product key itself, not under the configuration subkey.
        /// </summary>
        private const string HardwareIdValueName = "hwid";

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Registry path of the product key.
        /// </summary>
        public string ProductRegistryPath { get; }

        /// <summary>
        /// Name of the registry sub-key where the application configuration is stored.
        /// </summary>
        private const string ConfigurationKeyName = "configuration";

        /// <summary>
        /// Path in the registry from which previous configuration is migrated
        /// </summary>
        private const string OutlookPlugin_Norroro_RegistryPath = @"Software\Norroro Corporation\Outlook Plugin";

        /// <summary>
        /// Path in the registry where previous configuration of plugin resides
        /// </summary>
        private const string OutlookPlugin_Norroro_ConfigurationRegistryPath = @"Software\Norroro Corporation\Outlook Plugin\OutlookPluginConfiguration";

        private readonly IBranding branding;
        private readonly IRegistry registry;

        public OutlookPluginConfiguration(IBranding branding, IRegistry registry)
        {
            this.branding = branding;
            this.registry = registry;
            // Example: short names A and B give Software\A\B.
            ProductRegistryPath = @"Software\" + this.branding.CompanyShortName + @"\" + this.branding.ProductShortName;
        }

        /// <summary>
        /// Returns the stored hardware id, or null if none is stored.
        /// </summary>
        public string TryGetHardwareId()
        {
            string userRegistryKeyPath = ProductRegistryPath;
            // Opened read-only. A missing product key means no id is stored, and a value of
            // another type also yields null through the as cast.
            using (IRegistryKey registryKey = registry.CurrentUser.OpenSubKey(userRegistryKeyPath))
            {
                if (registryKey == null)
                    return null;

                return registryKey.GetValue(HardwareIdValueName, null) as string;
            }
        }

        /// <summary>
        /// Returns the new id even when storing it failed. The caller gets an id for this run, but
        /// a later TryGetHardwareId may still return null.
        /// </summary>
        public string GenerateAndStoreHardwareId()
        {
            // The default Guid format has hyphens and no braces, so Trim removes nothing here.
            // Removing the hyphens leaves 32 hex digits.
            var hardwareId = Guid.NewGuid().ToString();
            // Remove '{' and '}' from the string
            hardwareId = hardwareId.Trim(new char[] { '{', '}' }).Replace("-", String.Empty);

            string userRegistryKeyPath = ProductRegistryPath;
            IRegistryKey productRegistryKey = null;
            try
            {
                // Opened writable because SetValue needs write access; CreateSubKey covers the
                // case where the key does not exist yet.
                productRegistryKey = registry.CurrentUser.OpenSubKey(userRegistryKeyPath, true);
                if (productRegistryKey == null)
                {
                    Log.Info("Creating missing registry key with Outlook Plugin configuration. Key: '" + userRegistryKeyPath + "'");
                    productRegistryKey = registry.CurrentUser.CreateSubKey(userRegistryKeyPath);
                }
                productRegistryKey.SetValue(HardwareIdValueName, hardwareId);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to store hardware identifier in registry.");
            }
            finally
            {
                if (productRegistryKey != null)
                {
                    // The key is released whether the try block finished or threw.
                    productRegistryKey.Close();
                    productRegistryKey.Dispose();
                }
            }

            return hardwareId;
        }

        /// <summary>
        /// The keyName check and the length check run before the try, so both throw to the caller;
        /// later failures are only logged. A blank value is stored as an empty string, not removed.
        /// </summary>
        public void SaveConfigurationData(string keyName, string keyValue)
        {
            ValidateRegistryKeyName(keyName);
            if (String.IsNullOrWhiteSpace(keyValue))
            {
                keyValue = String.Empty;
            }

            // 0x3fff is 16383 characters; anything longer throws ArgumentOutOfRangeException.
            if (keyValue.Length > 0x3fff) // max length of registry value
            {
                throw new ArgumentOutOfRangeException("keyValue", keyValue, "Invalid length of registry key value.");
            }

            IRegistryKey productRegistryKey = null;
            try
            {
                productRegistryKey = GetProductRegistryKey(ProductRegistryPath);

                using (IRegistryKey registryKey = productRegistryKey.CreateSubKey(ConfigurationKeyName))
                {
                    // registryKey.Name includes the hive name. The 255-character limit therefore
                    // covers the hive, the product path, the configuration subkey and the value
                    // name together.
                    string userRegistryKeyPath = registryKey.Name + "\\" + keyName;
                    ValidateRegistryKeyName(userRegistryKeyPath);

                    // Always written as a string value, so GetConfigurationValue's cast succeeds
                    // for anything written here.
                    registryKey.SetValue(keyName, keyValue, RegistryValueKind.String);
                }
            }
            catch (Exception exception)
            {
                Log.Error($"Outlook Plugin registry key creation has failed. Key: '{ProductRegistryPath}' Exception: {exception} ");
            }
            finally
            {
                if (productRegistryKey != null)
                {
                    productRegistryKey.Close();
                    productRegistryKey.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates the product key and the configuration subkey when they are absent, so even a
        /// read can leave empty keys behind. Returns null when the value is missing or any registry
        /// step throws. A non-string value stored by other means makes the final cast throw outside
        /// the try.
        /// </summary>
        public string GetConfigurationValue(string configurationName)
        {
            IRegistryKey productRegistryKey = null;
            object result = null;
            try
            {
                productRegistryKey = GetProductRegistryKey(ProductRegistryPath);

                using (IRegistryKey registryKey = productRegistryKey.CreateSubKey(ConfigurationKeyName))
                {
                    string userRegistryKeyPath = registryKey.Name + "\\" + configurationName;
                    ValidateRegistryKeyName(userRegistryKeyPath);

                    result = registryKey.GetValue(configurationName);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Outlook Plugin registry key creation has failed. Key: '" + ProductRegistryPath + "'");
            }
            finally
            {
                if (productRegistryKey != null)
                {
                    productRegistryKey.Close();
                    productRegistryKey.Dispose();
                }
            }

            return (string) result;
        }

        /// <summary>
        /// Removes the named value from the configuration subkey. Returns true also when the value
        /// did not exist, and false only when the name check or a registry call throws.
        /// </summary>
        public bool DeleteConfigurationKey(string configurationName)
        {
            IRegistryKey productRegistryKey = null;
            try
            {
                productRegistryKey = GetProductRegistryKey(ProductRegistryPath);

                using (IRegistryKey registryKey = productRegistryKey.CreateSubKey(ConfigurationKeyName))
                {
                    string userRegistryKeyPath = registryKey.Name + "\\" + configurationName;
                    ValidateRegistryKeyName(userRegistryKeyPath);

                    // Checking first means a missing value is never passed to DeleteValue.
                    if (registryKey.GetValue(configurationName) != null)
                    {
                        registryKey.DeleteValue(configurationName);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Unable to delete Outlook Plugin registry key. Key: '" + configurationName + "'");
                return false;
            }
            finally
            {
                if (productRegistryKey != null)
                {
                    productRegistryKey.Close();
                    productRegistryKey.Dispose();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the older configuration key existed and the new key could be
        /// opened. Copies of individual values and the final deletion may fail and are only logged,
        /// so true does not guarantee that every value arrived. Returns false when there is nothing
        /// to migrate, which includes every call after a successful migration.
        /// </summary>
        public bool MigratePreviousConfiguration()
        {
            try
            {
                var currentUser = registry.CurrentUser;
                // Opened writable. The whole older product key, which contains this one, is
                // deleted further down.
                using (var previousConfigurationKey = currentUser.OpenSubKey(OutlookPlugin_Norroro_ConfigurationRegistryPath, true))
                {
                    if (previousConfigurationKey != null)
                    {
                        Log.Info($"Migrating Norroro Outlook Plugin configuration from registry path '{previousConfigurationKey.Name}'.");
                        var newConfigurationPath = $"{ProductRegistryPath}\\{ConfigurationKeyName}";
                        using (var newConfigurationKey = currentUser.CreateSubKey(newConfigurationPath))
                        {
                            if (newConfigurationKey == null)
                            {
                                Log.Error($"Failed to open configuration registry path '{newConfigurationPath}' for writing. Migration cannot run.");
                                return false;
                            }

                            foreach (var name in previousConfigurationKey.GetValueNames())
                            {
                                try
                                {
                                    object value = previousConfigurationKey.GetValue(name);
                                    // The kind is copied with the value, so binary and DWORD
                                    // values keep their type in the new key.
                                    RegistryValueKind kind = previousConfigurationKey.GetValueKind(name);
                                    newConfigurationKey.SetValue(name, value, kind);
                                }
                                catch (Exception e)
                                {
                                    Log.Error(e, $"Failed to copy configuration value '{name}'.");
                                }
                            }
                        }

                        try
                        {
                            // Removes the entire older product tree, including any keys besides
                            // its configuration subkey.
                            currentUser.DeleteSubKeyTree(OutlookPlugin_Norroro_RegistryPath);
                        }
                        catch (Exception e)
                        {
                            Log.Error(e, "Failed to delete old configuration registry path 'Software\\Norroro Corporation\\Outlook Plugin'.");
                        }
                        Log.Info("Configuration was migrated to current brand.");
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to migrate configuration registry keys.");
            }
            return false;
        }

        public void ValidateRegistryKeyName(string key)
        {
            // Only the length is checked: the key must be non-blank and at most 255 characters.
            // Other characters are not inspected.
            if (String.IsNullOrWhiteSpace(key) || key.Length > 255)
            {
                throw new ArgumentOutOfRangeException("key", key, "Invalid length of registry key.");
            }
        }

        /// <summary>
        /// Returns a writable product key, creating it when missing; the caller must close it.
        /// </summary>
        private IRegistryKey GetProductRegistryKey(string productRegistryPath)
        {
            IRegistryKey productRegistryKey = registry.CurrentUser.OpenSubKey(productRegistryPath, true);
            if (productRegistryKey == null)
            {
                Log.Info("Creating missing registry key with Outlook Plugin configuration. Key: '" + productRegistryPath +
                         "'");
                ValidateRegistryKeyName(registry.CurrentUser + productRegistryPath);
                productRegistryKey = registry.CurrentUser.CreateSubKey(productRegistryPath);
            }
            return productRegistryKey;
        }
    }
}
