/*
 * Maps an install type to the update host. Production installs use the branding's UpdateDomain as
 * is, and other installs get their install type as a prefix.
 */
using System;
using System.Linq;

using NLog;

using Calrofen.AutoUpdate;
using Calrofen.AutoUpdate.Branding;
using Calrofen.AutoUpdate.Configuration;

namespace Calrofen.AutoUpdate.UpdateHelper.Configuration
{
    public static class InstallTypeHelper
    {
        /// <summary>
        /// Null, empty and exactly 'live' count as production. The match is case-sensitive, so
        /// 'Live' is a non-production type.
        /// </summary>
        public static bool IsProductionInstallType(string installType)
        {
            return string.IsNullOrEmpty(installType) || installType == "live";
        }

        public static string ComputeDomain(this IBranding branding, IDesktopAgentInstallType configuration)
        {
            return ComputeDomain(branding, configuration.InstallType);
        }

        public static string ComputeDomain(this IBranding branding, string installType)
        {
            string domain = branding.UpdateDomain;
            if (!IsProductionInstallType(installType))
            {
                // Anything other than letters and digits throws, so 'qa1' gives 'qa1-' followed by
                // UpdateDomain, while 'qa-1' or 'qa.1' throws. char.IsLetterOrDigit also accepts
                // non-ASCII letters, which EscapeUriString then percent-encodes.
                if (!installType.All(char.IsLetterOrDigit))
                {
                    throw new InvalidOperationException("InstallType has invalid value. It must be an alphanumeric string.");
                }
                domain = Uri.EscapeUriString(installType) + "-" + branding.UpdateDomain;
            }
            return domain;
        }
    }
}
