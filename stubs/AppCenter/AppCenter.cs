// Stand-in for the App Center SDK's Microsoft.AppCenter.AppCenter class: keeps the SDK state
// (started, enabled) in memory and writes each setting to its log. It sends nothing anywhere.
using System;
using System.Linq;
using System.Threading.Tasks;
using NLog;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly Logger Log = LogManager.GetLogger("AppCenter");
        private static bool enabled = true;

        /// <summary>Gets whether Start has been called.</summary>
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            Log.Info("App Center started with " + string.Join(", ", services.Select(s => s.Name)));
        }

        public static void SetCountryCode(string countryCode) => Log.Info($"Country code set to '{countryCode}'");

        public static Task SetEnabledAsync(bool enabled)
        {
            AppCenter.enabled = enabled;
            Log.Info($"App Center enabled: {enabled}");
            return Task.FromResult(0);
        }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(enabled);
    }
}
