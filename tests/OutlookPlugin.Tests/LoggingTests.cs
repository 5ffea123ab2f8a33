using System;
using System.IO;
using System.Runtime.CompilerServices;
using Calrofen.OutlookPlugin;
using Calrofen.OutlookPlugin.Helpers;
using Xunit;

namespace OutlookPlugin.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void AddInLogsIntoTheFolderThatCopyLogsTakes()
        {
            // The add-in configures NLog from the NLog.config beside OutlookPlugin.dll when its class is first used.
            RuntimeHelpers.RunClassConstructor(typeof(ShareAddIn).TypeHandle);
            // The expected folder is the one CopyLogs collects from, so a change on either side
            // has to move both.
            var folder = LogHelper.ComputeCurrentLogFolder();
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obvenia", "Outlook Plugin", "Logs"), Path.GetFullPath(folder));

            // A fresh GUID makes sure the match comes from this run and not from an older log
            // line.
            var marker = Guid.NewGuid().ToString();
            NLog.LogManager.GetLogger("LoggingTests").Info(marker);
            // Flush first, so that buffered or async targets have written the line before the file
            // is read.
            NLog.LogManager.Flush();
            Assert.Contains(marker, File.ReadAllText(Path.Combine(folder, "OutlookPlugin.log")));
        }
    }
}
