/*
 * Forces TLS 1.2 for the whole process when the OS version is 6.1, the Windows 7 release, and
 * leaves other versions alone. The parameterless overload passes the running OS version; the other
 * accepts any Version, so new Version(6, 1, 7601) triggers the change while 10.0 does not.
 */
using System;
using System.Net;

using NLog;
using Trace = System.Diagnostics.Trace;

namespace Calrofen.AutoUpdate.Configuration
{
    public static class Platform
    {
        private static readonly Logger Log = LogManager.GetLogger("Platform");
        public static void ConfigureWindows7Compatibility()
        {
            ConfigureWindows7Compatibility(Environment.OSVersion.Version);
        }

        public static void ConfigureWindows7Compatibility(Version windowsVersion)
        {
            Log.Trace($"Operating System version: {windowsVersion}");
            if (windowsVersion.Major == 6 && windowsVersion.Minor == 1)
            {
                Log.Info("Configuring application to use TLSv1.2 as we are running on Windows 7 system");
                // The assignment replaces the whole protocol set rather than adding to it, so only
                // TLS 1.2 is offered afterwards, for connections made after this call.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                Log.Info("Application will use TLSv1.2 protocol for web service communication");
            }
        }
    }
}
