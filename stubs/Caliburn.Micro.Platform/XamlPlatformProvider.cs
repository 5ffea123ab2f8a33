// Stand-in for Caliburn.Micro's WPF platform provider: runs work on the UI thread, calls back when a view
// has loaded, and closes the window of a view when its model closes (with the dialog result).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    internal class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action) => dispatcher.BeginInvoke(action);

        public Task OnUIThreadAsync(Func<Task> action) => dispatcher.CheckAccess() ? action() : dispatcher.InvokeAsync(action).Task.Unwrap();

        public void OnUIThread(Action action)
        {
            if (dispatcher.CheckAccess()) action();
            else dispatcher.Invoke(action);
        }

        /// <summary>
        /// Returns the view as given; Caliburn.Micro unwraps generated content to the real view.
        /// </summary>
        public object GetFirstNonGeneratedView(object view) => view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            var element = view as FrameworkElement;
            if (element == null || element.IsLoaded)
            {
                handler(view);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (s, e) => { element.Loaded -= loaded; handler(view); };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            var element = view as FrameworkElement;
            if (element == null)
            {
                handler(view);
                return;
            }
            EventHandler updated = null;
            updated = (s, e) => { element.LayoutUpdated -= updated; handler(view); };
            element.LayoutUpdated += updated;
        }

        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            foreach (var view in views)
            {
                var window = view as Window ?? (view is DependencyObject d ? Window.GetWindow(d) : null);
                if (window != null)
                    return ct => { WindowManager.Close(window, dialogResult); return Task.CompletedTask; };
            }
            return ct => Task.CompletedTask;
        }
    }
}
