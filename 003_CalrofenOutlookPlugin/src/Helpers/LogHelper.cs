using NLog;

namespace Calrofen.OutlookPlugin.Helpers
{
    public static class LogHelper
    {
        /// <summary>
        /// The folder the plugin logs into: the NLog variable logDirectoryVar of the loaded
        /// configuration; null without it.
        /// </summary>
        public static string ComputeCurrentLogFolder()
        {
            var configuration = NLog.LogManager.Configuration;
            if (configuration == null)
            {
                return null;
            }

            return configuration.Variables.TryGetValue(Constants.NLogVariableLogDirectoryVar, out var logDirectory)
                ? logDirectory.Render(LogEventInfo.CreateNullEvent())
                : null;
        }
    }
}
