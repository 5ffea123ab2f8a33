using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;

namespace Calrofen.OutlookPlugin.Helpers
{
    public static class WebViewHelper
    {
        /// <summary>
        /// True when the Edge WebView2 runtime is installed, so the WebView2 browser can be used
        /// instead of the legacy one.
        /// </summary>
        public static bool IsWebViewRuntimeInstalled()
        {
            try
            {
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (WebView2RuntimeNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// A WebView2 environment whose user data lives under the user's local application data,
        /// because Outlook's own folder is not writable. Messages keep being processed while it is
        /// created, since WebView2 completes the creation through the calling thread's queue.
        /// </summary>
        public static CoreWebView2Environment GetWebView2Environment()
        {
            var userDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Calrofen.OutlookPlugin", "WebView2");
            var creation = CoreWebView2Environment.CreateAsync(null, userDataFolder);
            var frame = new DispatcherFrame();
            creation.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
            Dispatcher.PushFrame(frame);
            return creation.GetAwaiter().GetResult();
        }
    }
}
