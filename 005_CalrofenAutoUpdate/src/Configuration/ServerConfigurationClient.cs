/*
 * Fetches the trusted-certificates text over HTTPS from the update host chosen by install type,
 * using an HttpClient that the caller supplies and this class never disposes. Every failure is
 * logged and turned into a null result, whether it is an invalid install type or a network or HTTP
 * error, so callers must check for null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using NLog;

using Calrofen.AutoUpdate.Branding;
using Calrofen.AutoUpdate.UpdateHelper.Configuration;

namespace Calrofen.AutoUpdate.Configuration
{
    public class ServerConfigurationClient
    {
        private static readonly Logger Log = LogManager.GetLogger("ServerConfigurationClient");
        public ServerConfigurationClient(HttpClient client)
        {
            Client = client;
        }

        public HttpClient Client { get; }

        public async Task<string> DownloadTrustedCertificates(IBranding branding, IDesktopAgentInstallType configuration)
        {
            try
            {
                string domain = branding.ComputeDomain(configuration);
                string url = "https://" + domain + "/update/certificates.txt";
                Log.Info("Downloading trusted certificates information from '" + url + "'");
                // GetStringAsync throws on a non-success status code, so an error response also
                // ends in the catch instead of returning its body.
                var data = await Client.GetStringAsync(url);
                Log.Trace("Trusted certificates config:\n\n" + data);
                return data;
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Failed to download certificates information.");
                return null;
            }
        }
    }
}
