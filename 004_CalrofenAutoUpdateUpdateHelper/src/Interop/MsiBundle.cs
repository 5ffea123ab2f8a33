using System;
using System.Linq;
using Microsoft.Win32;
using NLog;

namespace Calrofen.AutoUpdate.UpdateHelper.Interop
{
    /// <summary>
    /// Reads installed bundles from the registry's Uninstall keys, where a bundle is registered with its
    /// upgrade code (BundleUpgradeCode) and its version (BundleVersion).
    /// </summary>
    public static class MsiBundle
    {
        private static readonly Logger Log = LogManager.GetLogger(nameof(MsiBundle));

        /// <summary>
        /// Both the native and the WOW6432Node view are read, so 32- and 64-bit registrations are
        /// found.
        /// </summary>
        private static readonly string[] UninstallKeyPaths =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        /// <summary>
        /// Returns the highest installed version of the bundle with this upgrade code, or null when none is
        /// installed.
        /// </summary>
        public static Version GetBundleVersion(Guid upgradeCode)
        {
            Version found = null;
            // Machine-wide and per-user installs are both searched, and the highest version across
            // all of them wins.
            foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (var path in UninstallKeyPaths)
                {
                    using (var uninstallKey = root.OpenSubKey(path))
                    {
                        // A missing key, such as WOW6432Node on a 32-bit system, is skipped.
                        if (uninstallKey == null) continue;
                        foreach (var name in uninstallKey.GetSubKeyNames())
                        {
                            // OpenSubKey gives null for a subkey that is gone; ReadVersion treats
                            // null as no match.
                            using (var bundleKey = uninstallKey.OpenSubKey(name))
                            {
                                var version = ReadVersion(bundleKey, upgradeCode);
                                // Of equal versions the first found is kept.
                                if (version != null && (found == null || version > found))
                                {
                                    found = version;
                                }
                            }
                        }
                    }
                }
            }
            Log.Trace($"Installed bundle version for upgrade code {upgradeCode:B} is {found?.ToString() ?? "(none)"}");
            return found;
        }

        private static Version ReadVersion(RegistryKey bundleKey, Guid upgradeCode)
        {
            var codes = bundleKey?.GetValue("BundleUpgradeCode");
            // The value may be a multi-string (string[]) or a single string. Any other type gives
            // an empty list and no match.
            var codeList = codes as string[] ?? (codes is string code ? new[] { code } : new string[0]);
            // Guid.TryParse accepts both braced and plain forms, and Guid equality ignores letter
            // case.
            if (!codeList.Any(c => Guid.TryParse(c, out var guid) && guid == upgradeCode))
            {
                return null;
            }
            // A missing or unparsable version gives null, so that bundle is skipped even though
            // its code matches.
            Version.TryParse(bundleKey.GetValue("BundleVersion") as string, out var version);
            return version;
        }
    }
}
