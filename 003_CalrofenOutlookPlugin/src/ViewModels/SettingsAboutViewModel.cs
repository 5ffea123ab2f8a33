using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class SettingsAboutViewModel : SettingsBaseViewModel, IHandle<UserInfoCache>
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private const string FormId = "About";
        private readonly IEventAggregator events;
        private string productNameText;
        private string copyrightText;
        private string loginStatusText;
        private string userName;
        private string userId;
        private bool canLogout;
        private string titleName;
        private string menuImageName;
        private string pluginVersion;

        public SettingsAboutViewModel(IViewModelComposite composite, IEventAggregator events) : base(composite)
        {
            this.events = events;
            // SubscribeOnPublishedThread runs HandleAsync on the publisher's thread. The matching
            // Unsubscribe is in OnDeactivateAsync, when the page closes.
            this.events.SubscribeOnPublishedThread(this);
            Name = FormId;
            titleName = composite.LocalizedStrings.SettingsAboutView_Title;
            menuImageName = composite.BrandingImages.GetSettingsViewAboutTitleIcon();
        }

        /// <summary>
        /// Set by BindLoginInformation from the cached session and reused by HandleAsync. It is
        /// null before activation and when no session is cached.
        /// </summary>
        public ClientApiSessionInfo CurrentSessionInfo { get; set; }

        public string ProductNameText
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => productNameText;
            set
            {
                if (value == productNameText) return;
                productNameText = value;
                NotifyOfPropertyChange(() => ProductNameText);
            }
        }

        public string CopyrightText
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => copyrightText;
            set
            {
                if (value == copyrightText) return;
                copyrightText = value;
                NotifyOfPropertyChange(() => CopyrightText);
            }
        }

        public string LoginStatusText
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => loginStatusText;
            set
            {
                if (value == loginStatusText) return;
                loginStatusText = value;
                NotifyOfPropertyChange(() => LoginStatusText);
            }
        }

        public string UserName
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => userName;
            set
            {
                if (value == userName) return;
                userName = value;
                NotifyOfPropertyChange(() => UserName);
            }
        }

        public string UserId
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => userId;
            set
            {
                if (value == userId) return;
                userId = value;
                NotifyOfPropertyChange(() => UserId);
            }
        }

        public bool CanLogout
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => canLogout;
            set
            {
                if (value == canLogout) return;
                canLogout = value;
                NotifyOfPropertyChange(() => CanLogout);
            }
        }

        /// <summary>
        /// Context-menu labels read straight from the localized strings, with no change
        /// notifications.
        /// </summary>
        public string CopyLogsToDesktopHeader => LocalizedStrings.SettingsAboutView_ContextMenuItem_CopyLogsToDesktop;

        public string CopyDeviceInfoHeader => LocalizedStrings.SettingsAboutView_ContextMenuItem_CopyDeviceInfoToClipboard;

        /// <summary>
        /// A get-only auto-property, so it can be assigned only in the constructor, where it
        /// receives the page id "About".
        /// </summary>
        public override string Name { get; }

        public override string TitleName
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => titleName;
            set
            {
                if (value == titleName) return;
                titleName = value;
                NotifyOfPropertyChange(() => TitleName);
            }
        }

        public override string MenuImageName
        {
            [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
            get => menuImageName;
            set
            {
                if (value == menuImageName) return;
                menuImageName = value;
                NotifyOfPropertyChange(() => MenuImageName);
            }
        }


        /// <summary>
        /// Checks that the configured log folder resolves and exists before zipping. Either failure
        /// is only logged, and the command returns without telling the user.
        /// </summary>
        public async Task CopyZipLogs()
        {
            var logFolderPath = LogHelper.ComputeCurrentLogFolder();
            if (string.IsNullOrWhiteSpace(logFolderPath))
            {
                Log.Error("Cannot copy log files because we failed to obtain log folder value. Please check NLog.config file.");
                return;
            }
            if (!Directory.Exists(logFolderPath))
            {
                Log.Error("Cannot copy log files because log folder doesn't exist: '" + logFolderPath + "'");
                return;
            }

            await this.CreateZipFileAndOpenDesktopAsync(logFolderPath);
        }

        public void CopyDeviceInfo()
        {
            try
            {
                var agentIntegration = IoC.Get<DesktopAgentConfigurationIntegration>();
                var agentInstallationType = agentIntegration.GetInstallType();
                var info = new StringBuilder();
                info.Append("UserId: " + UserId).AppendLine();
                info.Append("Version: " + pluginVersion);
                if (!String.IsNullOrWhiteSpace(agentInstallationType))
                {
                    info.Append("." + agentInstallationType);
                }
                info.Append(".OPL").AppendLine();
                info.AppendLine();

                // The agent lookup and the clipboard write share one catch, so any failure in
                // either is logged and not rethrown.
                System.Windows.Clipboard.SetText(info.ToString());
            }
            catch (Exception e)
            {
                Log.Error(e, $"Unable to get plugin version info.");
            }
        }

        /// <summary>
        /// Logs out through the current provider only when it allows logout, then clears the cached
        /// session. The logged-out event is published and the page rebound in every case, so the
        /// page shows not-logged-in only when the cache was actually cleared.
        /// </summary>
        public async Task Logout()
        {
            var loginProviders = IoC.Get<LoginProviders>();
            var loginProvider = loginProviders.GetCurrentLoginProvider();
            if (loginProvider != null && loginProvider.CanLogout)
            {
                var isSessionDeleted = await loginProvider.LogoutAsync().ConfigureAwait(false);
                loginProviders.ClearCachedSessionInfo();

                Log.Info($"User has been logged out:{isSessionDeleted} and session is deleted.");
            }
            await events.PublishOnUIThreadAsync(new UserLoggedOutEvent()).ConfigureAwait(false);
            this.BindLoginInformation();
        }

        /// <summary>
        /// Closes the page with a false result and does not await the close.
        /// </summary>
        public void CloseWindow()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Reapplies the user name, for the session captured at the last bind, whenever a new cache
        /// is published. If the lookup finds nothing, the previous name stays.
        /// </summary>
        public Task HandleAsync(UserInfoCache cachedUsers, CancellationToken cancellationToken)
        {
            this.TrySetUserName(CurrentSessionInfo, cachedUsers);
            return Task.CompletedTask;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            DisplayName = LocalizedStrings.SettingsView_Title;
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName();
            CopyrightText = Branding.CopyrightText;
            ProductNameText = string.Format("{0} v{1}", Branding.ProductName, assemblyName.Version);
            this.pluginVersion = assemblyName.Version.ToString();

            this.BindLoginInformation();
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Unsubscribing only on close means the page keeps receiving cache updates while it is
            // merely deactivated.
            if (close)
            {
                events.Unsubscribe(this);
            }
        }

        /// <summary>
        /// Resets to the logged-out state first, so with no cached session the page shows
        /// not-logged-in, no user name and an empty user id. With a session, the cached user's full
        /// name and email are preferred, falling back to the session's own user name.
        /// </summary>
        private void BindLoginInformation()
        {
            LoginStatusText = LocalizedStrings.SettingsAboutView_LoginStatusText_NotLoggedIn;
            UserName = null;
            UserId = String.Empty;

            var loginProviders = IoC.Get<LoginProviders>();
            var loginProvider = loginProviders.GetCurrentLoginProvider();
            CanLogout = loginProvider != null && loginProvider.CanLogout;
            var sessionInfo = CurrentSessionInfo = loginProviders.GetCachedSessionInfo();
            if (sessionInfo != null)
            {
                var cachedUsers = IoC.Get<UserInfoCache>();
                if (!this.TrySetUserName(sessionInfo, cachedUsers))
                {
                    UserName = sessionInfo.UserName;
                }

                // The user id is shown in brackets, so a user id of 7 becomes [7].
                if (!String.IsNullOrWhiteSpace(sessionInfo.UserId.ToString()))
                {
                    UserId = String.Format("[{0}]", sessionInfo.UserId);
                }

                LoginStatusText = LocalizedStrings.SettingsAboutView_LoginStatusText_LoggedIn;
            }
        }

        /// <summary>
        /// Returns true only when both inputs are non-null and the cache has an entry for the
        /// session's user id. The name then reads as the full name followed by the email in
        /// parentheses.
        /// </summary>
        private bool TrySetUserName(ClientApiSessionInfo sessionInfo, UserInfoCache cachedUsers)
        {
            if (sessionInfo != null && cachedUsers != null)
            {
                UserInfo userInfo = cachedUsers.GetUserInfo(sessionInfo.UserId);
                if (userInfo != null)
                {
                    UserName = userInfo.FullName + " (" + userInfo.Email + ")";
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Zips the whole log folder into a timestamped file on the desktop, with the folder itself
        /// as the archive's top entry, then opens Explorer at that file. The zip runs on a
        /// thread-pool thread so the UI stays responsive. Any failure, such as an existing file
        /// with the same name, is logged and not rethrown.
        /// </summary>
        private async Task CreateZipFileAndOpenDesktopAsync(string logFolderPath)
        {
            string zipFileFullPath = null;
            try
            {
                var desktopFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The timestamp is a two-digit year, month and day, an underscore, then hours,
                // minutes and seconds in 24-hour time. Two exports within the same second
                // therefore get the same name.
                var currentDateTimeString = $"{DateTime.Now:yyMMdd_HHmmss}";
                var zipFileName = $"ObveniaOutlookPluginLogs_{currentDateTimeString}.zip";
                zipFileFullPath = Path.Combine(desktopFolderPath, zipFileName);

                await Task.Run(() => ZipFile.CreateFromDirectory(logFolderPath, zipFileFullPath, CompressionLevel.Optimal, true));
                this.OpenWindowsExplorerWithFile(desktopFolderPath, zipFileFullPath);

                Log.Info($"Logs were zipped successfully to file '{zipFileFullPath}'");
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Failed to generate ZIP from log files. LogFolderPath='{logFolderPath}'");
            }
        }

        /// <summary>
        /// The path is quoted after /select, so a desktop path containing spaces stays one
        /// argument. A failure to start Explorer is logged and does not affect the zip already
        /// written.
        /// </summary>
        private void OpenWindowsExplorerWithFile(string desktopFolderPath, string zipFileFullPath)
        {
            try
            {
                var arguments = $"/select,\"{zipFileFullPath}\"";

                // Opens FileExplorer with "ObveniaOutlookPluginLogs_dateTime.zip" file selected
                Process.Start(new ProcessStartInfo
                {
                    Arguments = arguments,
                    Verb = "open",
                    FileName = "explorer.exe",
                    UseShellExecute = true,
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Unable to show ZIP file with logs in Windows Explorer.");
            }
        }
    }
}
