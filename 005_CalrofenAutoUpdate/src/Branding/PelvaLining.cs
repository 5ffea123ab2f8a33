/*
 * Supplies one fixed set of branding values through IBranding, plus extra members that only the
 * concrete type exposes, such as the auto-update service name and an upgrade code. Every getter
 * returns a literal except two: AutoUpdateServiceName, which is composed from other properties,
 * and AgentUpgradeCode, which returns a cached Guid.
 */
using System;

namespace Calrofen.AutoUpdate.Branding
{
    public class PelvaLining : IBranding
    {
        /// <summary>
        /// Service name derives from these, giving "Obvenia_VA_AutoUpdate".
        /// </summary>
        public string CompanyShortName { get { return "Obvenia"; } }

        public string CompanyName { get { return "Obvenia, Inc."; } }

        public string ProductType { get { return "VA"; } }

        public string ProductName { get { return "Obvenia Workplace CloudConnect"; } }

        public string AutoUpdateProductName { get { return "Obvenia Auto Update"; } }

        public string UpdateScheduledTaskFolderName { get { return "Obvenia Workplace CloudConnect"; } }

        /// <summary>
        /// Rebuilt on each read as short name, '_', product type and '_AutoUpdate', so renaming
        /// either source property renames the service.
        /// </summary>
        public string AutoUpdateServiceName { get { return CompanyShortName + "_" + ProductType + "_AutoUpdate"; } }

        /// <summary>
        /// This is the only virtual member, so a subclass can point the reader at another registry
        /// key. DesktopAgentConfigurationReader prefixes it with 'Software\' and opens it under
        /// HKEY_CURRENT_USER.
        /// </summary>
        public virtual string DesktopAgentPublicConfigurationPath
        {
            get { return @"Obvenia\Common\Workplace\ShellConfig\CC"; }
        }
        /// <summary>
        /// ComputeDomain uses this as the whole host for live installs, and as the suffix after
        /// '&lt;installType&gt;-' for other installs.
        /// </summary>
        public string UpdateDomain
        {
            get { return "update.vendor.example"; }
        }
        public string AutoUpdateEnvironmentVariablename
        {
            get { return "OBVENIA_AUTO_UPDATE"; }
        }

        public string VersionInfoFilename
        {
            get { return "ver-43-cc.txt"; }
        }
        /// <summary>
        /// Parsed once when the type initializes, so AgentUpgradeCode hands back the same value on
        /// every call.
        /// </summary>
        private static readonly Guid VfsAgentUpgradeCode = new Guid("B284915A-A4ED-456C-8E60-E5210B9E19A3");

        public Guid AgentUpgradeCode
        {
            get { return VfsAgentUpgradeCode; }
        }
    }
}
