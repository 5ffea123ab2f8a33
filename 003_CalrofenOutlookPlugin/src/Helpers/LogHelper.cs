using System.IO;
using System.Linq;
using NLog;
using NLog.Targets;

namespace Calrofen.OutlookPlugin.Helpers
{
    public static class LogHelper
    {
        /// <summary>
        /// The folder the plugin logs into: the NLog variable logDirectoryVar of the loaded
        /// configuration, else the folder of its first file target; null without either.
        /// </summary>
        public static string ComputeCurrentLogFolder()
        {
            var configuration = NLog.LogManager.Configuration;
            if (configuration == null)
            {
                return null;
            }

            var logEvent = LogEventInfo.CreateNullEvent();
            if (configuration.Variables.TryGetValue(Constants.NLogVariableLogDirectoryVar, out var logDirectory))
            {
                return logDirectory.Render(logEvent);
            }

            var fileTarget = configuration.AllTargets.OfType<FileTarget>().FirstOrDefault();
            return fileTarget == null ? null : Path.GetDirectoryName(fileTarget.FileName.Render(logEvent));
        }
    }
}
