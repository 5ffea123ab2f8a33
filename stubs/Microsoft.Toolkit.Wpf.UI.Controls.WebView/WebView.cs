// Stand-in for the legacy WebView control (Microsoft.Toolkit.Wpf.UI.Controls.WebView) and its WinRT event args.
// It renders nothing: setting Source raises NavigationStarting, then ContentLoading and a successful
// NavigationCompleted on the dispatcher, unless Stop or Close comes first.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
    public enum WebErrorStatus { Unknown = 0 }

    public sealed class WebViewControlNavigationStartingEventArgs : EventArgs { }

    public sealed class WebViewControlContentLoadingEventArgs : EventArgs { }

    public sealed class WebViewControlNavigationCompletedEventArgs : EventArgs
    {
        internal WebViewControlNavigationCompletedEventArgs(bool isSuccess, WebErrorStatus status) { IsSuccess = isSuccess; WebErrorStatus = status; }
        public bool IsSuccess { get; }
        public WebErrorStatus WebErrorStatus { get; }
    }

    public sealed class WebViewControlLongRunningScriptDetectedEventArgs : EventArgs
    {
        public TimeSpan ExecutionTime { get; }
        public bool StopPageScriptExecution { get; set; }
    }
}

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    public class WebView : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(WebView),
            new PropertyMetadata(null, (d, e) => ((WebView)d).Navigate((Uri)e.NewValue)));

        private int navigation;
        private bool closed;

        public Uri Source { get => (Uri)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        public event EventHandler<WebViewControlNavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<WebViewControlContentLoadingEventArgs> ContentLoading;
        public event EventHandler<WebViewControlNavigationCompletedEventArgs> NavigationCompleted;
        // Raised by a page script running long; this stand-in runs no scripts.
#pragma warning disable CS0067
        public event EventHandler<WebViewControlLongRunningScriptDetectedEventArgs> LongRunningScriptDetected;
#pragma warning restore CS0067

        /// <summary>Drops the navigation in progress, so it raises no further events.</summary>
        public void Stop() => navigation++;

        /// <summary>Stops and takes no further navigation.</summary>
        public void Close()
        {
            Stop();
            closed = true;
        }

        private void Navigate(Uri uri)
        {
            if (closed || uri == null) return;
            int current = ++navigation;
            NavigationStarting?.Invoke(this, new WebViewControlNavigationStartingEventArgs());
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (current != navigation) return;
                ContentLoading?.Invoke(this, new WebViewControlContentLoadingEventArgs());
                if (current == navigation) NavigationCompleted?.Invoke(this, new WebViewControlNavigationCompletedEventArgs(true, WebErrorStatus.Unknown));
            }));
        }
    }
}
