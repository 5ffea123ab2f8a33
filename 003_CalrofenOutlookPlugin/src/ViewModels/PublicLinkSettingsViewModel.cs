/*
 * Shows a file's public-link settings page in an embedded browser, choosing at construction
 * between the WebView2 control, when its runtime is installed, and the older WebView control
 * otherwise. Once the view has loaded, the page address is built from the cached login session and
 * the file's id and handed to the active browser. Each navigation start arms a ten-second
 * dispatcher timer, and completion stops it. A failed completion or the timer firing shows a
 * message box. Two flags shared by these handlers keep the timeout message from appearing twice
 * and decide the result CloseWindow passes to TryCloseAsync.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Caliburn.Micro;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;
using Microsoft.Toolkit.Wpf.UI.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using Calrofen.OutlookPlugin.Views;
namespace Calrofen.OutlookPlugin.ViewModels
{
    public class PublicLinkSettingsViewModel : BaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Placeholders in the session's template URL. They are matched and replaced
        /// case-insensitively, so a template written with [FileId] or [FILEID] is accepted too.
        /// </summary>
        private static readonly string SessionIdKey = "[sessionId]";
        private static readonly string UserIdKey = "[userID]";
        private static readonly string FileIdKey = "[fileID]";
        /// <summary>
        /// One limit serves two purposes: it is the navigation timer interval (10000 ms, that is 10
        /// seconds) and the script execution threshold in the legacy long-running-script handler.
        /// </summary>
        private const int MaxNavigationTimeoutMs = 10000;
        private bool isEditMode;
        private string fileName;
        private string errorMessage;
        private bool isNavigating;
        private bool isContentLoading;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so its handler can show a message box and call
        /// the browser controls directly. Navigate starts it for each navigation, and it is stopped
        /// on completion, on timeout and on close.
        /// </summary>
        private readonly DispatcherTimer navigationCountdownTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, MaxNavigationTimeoutMs) };
        private WebView publicLinkBrowserLegacy;
        private string publicLinkViewUrl;
        private bool isVisibleLegacy;
        private WebView2 publicLinkBrowser;
        private bool isVisible;
        /// <summary>
        /// Set when the timer fires before the navigation completes, and cleared by Navigate at the
        /// next navigation start.
        /// </summary>
        private bool isNavigationTimeoutHit;
        /// <summary>
        /// Set only when the timeout handler actually showed its message, which needs the active
        /// browser control to be known. The completion handlers read it so that no second message
        /// is shown.
        /// </summary>
        private bool wasTimeoutErrorDisplayed;
        /// <summary>
        /// Fixed in the constructor from the runtime check. Every choice between WebView2 and the
        /// legacy control reads this field.
        /// </summary>
        private bool isEdgeRuntimeAvailable;

        public PublicLinkSettingsViewModel(IViewModelComposite composite) : base(composite)
        {
            FileName = string.Empty;
            isContentLoading = false;
            isNavigating = false;
            publicLinkViewUrl = string.Empty;
            navigationCountdownTimer.Tick += OnNavigationTimeoutElapsed;
            // The two branches set opposite values, so exactly one of IsVisible and
            // IsVisibleLegacy is true and the view shows only one of its two browser controls.
            isEdgeRuntimeAvailable = WebViewHelper.IsWebViewRuntimeInstalled();
            if (isEdgeRuntimeAvailable)
            {
                IsVisible = true;
                IsVisibleLegacy = false;
                Log.Info("Using WebView2 browser");
            }
            else
            {
                IsVisible = false;
                IsVisibleLegacy = true;
                Log.Info("Using WebViewLegacy browser");
            }
        }

        /// <summary>
        /// Must be set before activation, because OnActivateAsync and SetPublicLinkViewUrl read its
        /// members without a null check.
        /// </summary>
        public FileInfo FileInfo { get; set; }

        public PublicLinkInfo OriginalPublicLinkInfo { get; set; }

        public bool IsEditMode
        {
            get => isEditMode;
            set
            {
                if (value == isEditMode) return;
                isEditMode = value;
                NotifyOfPropertyChange(() => IsEditMode);
                NotifyOfPropertyChange(() => DisplayName);
                NotifyOfPropertyChange(() => CreatePublicLinkButtonText);
            }
        }

        public string FileName
        {
            get => fileName;
            set
            {
                if (value == fileName) return;
                fileName = value;
                NotifyOfPropertyChange(() => FileName);
                NotifyOfPropertyChange(() => DisplayName);
            }
        }

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                if (value == errorMessage) return;
                errorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }

        public override string DisplayName
        {
            // Always rebuilt from FileName, and the setter ignores assignments. The IsEditMode
            // and FileName setters notify DisplayName.
            get => LocalizedStrings.PublicLinkSettingsView_Title_Part1 + " " + FileName;
            set { }
        }

        /// <summary>
        /// Computed rather than stored, so the IsEditMode setter raises the change notification for
        /// it.
        /// </summary>
        public string CreatePublicLinkButtonText
        {
            get
            {
                return isEditMode
                    ? LocalizedStrings.PublicLinkSettingsView_Button_EditPublicLink_Content
                    : LocalizedStrings.PublicLinkSettingsView_Button_CreatePublicLink_Content;
            }
        }

        public WebView PublicLinkBrowserLegacy
        {
            get => publicLinkBrowserLegacy;
            set
            {
                if (value == publicLinkBrowserLegacy) return;
                publicLinkBrowserLegacy = value;
                NotifyOfPropertyChange(() => PublicLinkBrowserLegacy);
            }
        }

        public string PublicLinkViewUrl
        {
            get => publicLinkViewUrl;
            set
            {
                if (value == publicLinkViewUrl) return;
                publicLinkViewUrl = value;
                NotifyOfPropertyChange(() => PublicLinkViewUrl);
            }
        }

        public bool IsVisibleLegacy
        {
            get => isVisibleLegacy;
            set
            {
                if (value == isVisibleLegacy) return;
                isVisibleLegacy = value;
                NotifyOfPropertyChange(() => IsVisibleLegacy);
            }
        }

        public WebView2 PublicLinkBrowser
        {
            get => publicLinkBrowser;
            set
            {
                if (value == publicLinkBrowser) return;
                publicLinkBrowser = value;
                NotifyOfPropertyChange(() => PublicLinkBrowser);
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (value == isVisible) return;
                isVisible = value;
                NotifyOfPropertyChange(() => IsVisible);
            }
        }

        public bool IsEdgeRuntimeAvailable
        {
            get => isEdgeRuntimeAvailable;
            set
            {
                if (value == isEdgeRuntimeAvailable) return;
                isEdgeRuntimeAvailable = value;
                NotifyOfPropertyChange(() => IsEdgeRuntimeAvailable);
            }
        }

        /// <summary>
        /// The content-loading handlers set the backing field to true directly, so no change
        /// notification is raised for this property.
        /// </summary>
        public bool IsContentLoading => isContentLoading;

        public bool IsNavigating => isNavigating;

        /// <summary>
        /// Builds the page address from the cached session and FileInfo.FileId and hands it to
        /// whichever browser is active. A missing session id, a missing template or a missing
        /// placeholder is logged, and the method returns without touching either browser. Example:
        /// a template ending in /[fileID]/[sessionId]/[userID], with file id 42, session id abc and
        /// user id 7, ends in /42/abc/7.
        /// </summary>
        private void SetPublicLinkViewUrl()
        {
            var fileId = FileInfo.FileId;

            var loginProviders = IoC.Get<LoginProviders>();
            var sessionInfo = loginProviders.GetCachedSessionInfo();
            // A missing session and a blank session id take the same early return.
            var sessionId = sessionInfo?.SessionId;
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                Log.Error("Session doesn't exist.");
                return;
            }

            var publicLinkViewTemplateUrl = sessionInfo.PublicLinkViewUrl;
            if (string.IsNullOrWhiteSpace(publicLinkViewTemplateUrl))
            {
                Log.Error("Public link template is missing");
                return;
            }

            var userId = sessionInfo.UserId;
            // All three placeholders must appear, matched case-insensitively, as they are replaced
            // below.
            if (!StringHelpers.Contains(publicLinkViewTemplateUrl, FileIdKey, StringComparison.OrdinalIgnoreCase) ||
                !StringHelpers.Contains(publicLinkViewTemplateUrl, SessionIdKey, StringComparison.OrdinalIgnoreCase) ||
                !StringHelpers.Contains(publicLinkViewTemplateUrl, UserIdKey, StringComparison.OrdinalIgnoreCase))
            {
                Log.Error($"Public link template has incorect parameters {publicLinkViewTemplateUrl}. Looking for [fileId],[sessionId],[userId]");
               return;
            }

            // Each ReplaceIgnoreCase pass works on the previous result, so the order in which the
            // three placeholders appear in the template does not matter.
            var publicLinkViewUrlResult = publicLinkViewTemplateUrl
                .ReplaceIgnoreCase(FileIdKey, fileId.ToString())
                .ReplaceIgnoreCase(SessionIdKey, sessionId)
                .ReplaceIgnoreCase(UserIdKey, userId.ToString());

            // WebView2 is navigated by setting Source on the control itself. The legacy control
            // gets the address through the PublicLinkViewUrl property and its change notification.
            // If the WebView2 control has not been captured yet, no navigation happens.
            if (isEdgeRuntimeAvailable)
            {
                if (publicLinkBrowser != null)
                {
                    publicLinkBrowser.Source = new Uri(publicLinkViewUrlResult);
                }
            }
            else
            {
                PublicLinkViewUrl = publicLinkViewUrlResult;
            }
        }

        /// <summary>
        /// Stops the timer first so a pending tick cannot show the timeout message once closing has
        /// begun, then stops the active browser. The legacy control is also closed. The close
        /// result is false when the last navigation timed out and true otherwise.
        /// </summary>
        public async void CloseWindow()
        {
            navigationCountdownTimer.Stop();

            if (!isEdgeRuntimeAvailable)
            {
                if (PublicLinkBrowserLegacy != null)
                {
                    PublicLinkBrowserLegacy.Stop();
                    PublicLinkBrowserLegacy.Close();
                }
            }

            if (isEdgeRuntimeAvailable)
            {
                if (PublicLinkBrowser != null)
                {
                    PublicLinkBrowser.Stop();
                }
            }

            if (isNavigationTimeoutHit == true)
            {
                await TryCloseAsync(false);
            }
            else
            {
                await TryCloseAsync(true);
            }
        }

        /// <summary>
        /// Legacy navigation start. It captures the sending control if OnViewLoaded has not stored
        /// one yet, marks navigation as in progress, and arms the timeout through Navigate.
        /// </summary>
        public void PublicLinkBrowserLegacy_OnNavigationStarting(object sender, WebViewControlNavigationStartingEventArgs args)
        {
            Log.Trace("WebViewLegacy navigation starting.");

            if (publicLinkBrowserLegacy == null)
            {
                publicLinkBrowserLegacy = sender as WebView;
            }

            isNavigating = true;
            Log.Trace($"WebViewLegacy Url is set to {PublicLinkViewUrl}");
            Navigate();
        }

        /// <summary>
        /// Stops the timer before looking at the result so it cannot fire after completion. There
        /// are three cases. Success without a timeout only logs. A timeout whose message was
        /// already shown is skipped. Anything else shows an error built from the error status: this
        /// covers a failed navigation, and also a timeout whose handler could not show its message
        /// because the control was null.
        /// </summary>
        public void PublicLinkBrowserLegacy_OnNavigationCompleted(object sender, WebViewControlNavigationCompletedEventArgs args)
        {
            navigationCountdownTimer.Stop();

            if (args.IsSuccess == true && isNavigationTimeoutHit == false)
            {
                Log.Trace($"WebViewLegacy navigation completed. Navigation timeout was hit: {isNavigationTimeoutHit}");
            }
            else if (isNavigationTimeoutHit == true && wasTimeoutErrorDisplayed == true)
            {
                Log.Trace($"NavigationCountdownTimer -> Showing Timeout Error message -> SKIPED already displayed");
            }
            else
            {
                Log.Trace($"WebViewLegacy navigation completed. Navigation timeout was hit: {isNavigationTimeoutHit} Error status: {args.WebErrorStatus}");
                // ErrorMessage is set before the message box, because the box's description is
                // formatted from it.
                ErrorMessage = GetUserFriendlyWebErrorStatus(args.WebErrorStatus, LocalizedStrings);

                if (PublicLinkBrowserLegacy != null)
                {
                    PublicLinkBrowserLegacy.Stop();
                }

                System.Windows.MessageBox.Show(LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Description_Format(ErrorMessage),
                    LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Title);
            }
        }

        public void PublicLinkBrowserLegacy_OnContentLoading(object sender, WebViewControlContentLoadingEventArgs args)
        {
            Log.Trace("WebViewLegacy content loading.");
            isContentLoading = true;
        }

        /// <summary>
        /// Raised by the legacy control while a page script is running. The message set here is a
        /// fixed English string, not a localized one.
        /// </summary>
        public void PublicLinkBrowserLegacy_OnLongRunningScriptDetected(object sender, WebViewControlLongRunningScriptDetectedEventArgs args)
        {
            // The script is stopped only past 10000 ms, and only then ErrorMessage is set.
            if (args.ExecutionTime.TotalMilliseconds > MaxNavigationTimeoutMs)
            {
                args.StopPageScriptExecution = true;
                Log.Error("Long running script detected. Page loading interrupted.");
                ErrorMessage = "Long running script detected. Page loading has been interrupted.";
            }
        }

        /// <summary>
        /// WebView2 counterpart of the legacy start handler. It does not capture the sender and
        /// reads publicLinkBrowser.Source for its log line, so it relies on OnViewLoaded having
        /// stored the control.
        /// </summary>
        public void PublicLinkBrowser_OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs args)
        {
            Log.Trace("WebView2 navigation starting.");
            isNavigating = true;
            Log.Trace($"WebView2 Url is set to {publicLinkBrowser.Source}");
            Navigate();
        }

        /// <summary>
        /// Makes the same three-way decision as the legacy completion handler, using the WebView2
        /// error status and control.
        /// </summary>
        public void PublicLinkBrowser_OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            navigationCountdownTimer.Stop();

            if (args.IsSuccess == true && isNavigationTimeoutHit == false)
            {
                Log.Trace($"WebView2 navigation completed. Navigation timeout was hit: {isNavigationTimeoutHit}");
            }
            else if (isNavigationTimeoutHit == true && wasTimeoutErrorDisplayed == true)
            {
                Log.Trace($"NavigationCountdownTimer -> Showing Timeout Error message -> SKIPED already displayed");
            }
            else
            {
                Log.Trace($"WebView2 navigation completed. Navigation timeout was hit: {isNavigationTimeoutHit} Error status: {args.WebErrorStatus}");
                ErrorMessage = GetUserFriendlyWebErrorStatus(args.WebErrorStatus, LocalizedStrings);

                if (PublicLinkBrowser != null)
                {
                    PublicLinkBrowser.Stop();
                }

                System.Windows.MessageBox.Show(LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Description_Format(ErrorMessage),
                    LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Title);
            }
        }

        public void PublicLinkBrowser_OnContentLoading(object sender, CoreWebView2ContentLoadingEventArgs args)
        {
            Log.Trace("WebView2 content loading.");
            isContentLoading = true;
        }

        /// <summary>
        /// Timer tick, which runs when a navigation has not completed within 10 seconds of its
        /// start. Stopping the timer first keeps it from firing again every 10 seconds.
        /// </summary>
        private void OnNavigationTimeoutElapsed(object sender, object e)
        {
            navigationCountdownTimer.Stop();
            Log.Trace($"NavigationCountdownTimer -> TIMEOUT HIT > {MaxNavigationTimeoutMs} ms");

            // The flag stays set until the next navigation starts, so this navigation's completion
            // goes through the timeout branches and CloseWindow returns false.
            isNavigationTimeoutHit = true;

            // The message is shown, and wasTimeoutErrorDisplayed set, only when the active control
            // is known. Otherwise the later completion event shows the error instead.
            if (!isEdgeRuntimeAvailable)
            {
                if (PublicLinkBrowserLegacy != null)
                {
                    PublicLinkBrowserLegacy.Stop();
                    wasTimeoutErrorDisplayed = true;
                    ErrorMessage = LocalizedStrings.CalrofenClientApi_Error_InternalServerError;
                    Log.Trace("NavigationCountdownTimer -> Showing Timeout Error message");
                    System.Windows.MessageBox.Show(LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Description_Format(ErrorMessage),
                        LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Title);
                }
            }

            if (isEdgeRuntimeAvailable)
            {
                if (PublicLinkBrowser != null)
                {
                    PublicLinkBrowser.Stop();
                    wasTimeoutErrorDisplayed = true;
                    ErrorMessage = LocalizedStrings.CalrofenClientApi_Error_InternalServerError;
                    Log.Trace("NavigationCountdownTimer -> Showing Timeout Error message");
                    System.Windows.MessageBox.Show(LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Description_Format(ErrorMessage),
                        LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Title);
                }
            }
        }

        /// <summary>
        /// Called by both navigation-start handlers to arm the timeout for the navigation that is
        /// beginning.
        /// </summary>
        private void Navigate()
        {
            // Each navigation is judged on its own, whatever an earlier one's timeout.
            isNavigationTimeoutHit = false;
            wasTimeoutErrorDisplayed = false;
            Log.Trace($"Starting navigationCountdownTimer.");
            navigationCountdownTimer.Start();
        }

        /// <summary>
        /// FileName, and through it the title in DisplayName, is taken from FileInfo at activation.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            FileName = FileInfo.Name;
        }

        /// <summary>
        /// Declared async void because it overrides a void hook. It captures the browser controls
        /// from the view, prepares WebView2 when that runtime is used, and only then builds and
        /// sets the page address.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            var window = view as PublicLinkSettingsView;

            if (publicLinkBrowserLegacy == null)
            {
                publicLinkBrowserLegacy = window.PublicLinkBrowserLegacy;
            }

            if (isEdgeRuntimeAvailable)
            {
                if (publicLinkBrowser == null)
                {
                    publicLinkBrowser = window.PublicLinkBrowser;
                }

                var webView2Environment = WebViewHelper.GetWebView2Environment();
                // Awaited before SetPublicLinkViewUrl so that Source is set on WebView2 only after
                // its core has been created with the given environment.
                await publicLinkBrowser.EnsureCoreWebView2Async(webView2Environment);
            }

            SetPublicLinkViewUrl();
        }

        /// <summary>
        /// Maps the legacy error status to a localized message by its numeric value. Values 1 to
        /// 599 give the operation-failed text, and anything else, including 0 and negative values,
        /// gives the unknown-error text. Example: a status whose value is 12 gives
        /// operation-failed, and 0 gives unknown.
        /// </summary>
        private string GetUserFriendlyWebErrorStatus(WebErrorStatus status, LocalizedStrings strings)
        {
            var intStatus = (int)status;
            if (intStatus > 0 && intStatus < 600)
            {
                return strings.CalrofenClientApi_Error_OperationFailed;
            }

            return strings.CalrofenClientApi_Error_Default_Unknown;
        }

        /// <summary>
        /// Applies the same numeric ranges to the WebView2 status enum.
        /// </summary>
        private string GetUserFriendlyWebErrorStatus(CoreWebView2WebErrorStatus status, LocalizedStrings strings)
        {
            var intStatus = (int)status;
            if (intStatus > 0 && intStatus < 600)
            {
                return strings.CalrofenClientApi_Error_OperationFailed;
            }

            return strings.CalrofenClientApi_Error_Default_Unknown;
        }
    }
}
