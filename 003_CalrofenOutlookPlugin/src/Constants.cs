namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// Values read by the plugin's logging setup, ribbon handling and add-in registration code.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The name of the NLog configuration file.
        /// </summary>
        public const string NLogConfigFilename = "NLog.config";

        /// <summary>
        /// The name of the NLog variable that would contain the log directory.
        /// </summary>
        public const string NLogVariableLogDirectoryVar = "logDirectoryVar";

        /// <summary>
        /// The name of the NLog variable that would contain the log file name.
        /// </summary>
        public const string NLogVariableLogFileNameVar = "logFileNameVar";

        /// <summary>
        /// The name of the directory, that will reside next to the Config folder, under ProgramData, that
        /// the plugin will use to create a logger that will log its activity into a file that is located there.
        /// </summary>
        public const string OutlookPluginLogsDirectory = "Logs";

        /// <summary>
        /// Plugin's name.
        /// </summary>
        public const string OutlookPluginTraceCategoryName = "Outlook Plugin";

        /// <summary>
        /// Ribbon ID Outlook passes when requesting the ribbon for a mail compose window.
        /// </summary>
        public static readonly string OutlookMailComposeRibbonId = "Microsoft.Outlook.Mail.Compose";

        /// <summary>
        /// Ribbon ID for the main Outlook explorer window.
        /// </summary>
        public static readonly string OutlookExplorerRibbonId = "Microsoft.Outlook.Explorer";

        /// <summary>
        /// Relative path with no hive, so the code that opens it decides between current user and
        /// local machine.
        /// </summary>
        public static readonly string BaseOfficeRegistryKey = @"Software\Microsoft\Office";

        public static readonly string OutlookAddInsRegistrySubKey = @"Outlook\Addins";

        /// <summary>
        /// Combines the two above into Software\Microsoft\Office\Outlook\Addins; it is static
        /// readonly rather than const, so it is built when the class initializes, and the fields it
        /// uses are declared earlier so they are already set.
        /// </summary>
        public static readonly string OutlookAddInsRegistryKey = $@"{BaseOfficeRegistryKey}\{OutlookAddInsRegistrySubKey}";

        /// <summary>
        /// The first version of the plugin to include the loading condition, and therefore could also be
        /// disabled completely when a new version is installed.
        /// </summary>
        public const int FirstVersionOfPluginWithLoadingCondition = 140131;
    }
}
