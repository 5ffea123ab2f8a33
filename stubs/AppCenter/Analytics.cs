// Stand-in for the App Center SDK's Microsoft.AppCenter.Analytics.Analytics class: writes each
// tracked event with its properties to its log. It sends nothing anywhere.
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly Logger Log = LogManager.GetLogger("Analytics");

        public static void TrackEvent(string name, IDictionary<string, string> properties) =>
            Log.Info($"Event '{name}' tracked: " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")));
    }
}
