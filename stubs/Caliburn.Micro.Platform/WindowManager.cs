// Stand-in for Caliburn.Micro's WPF platform part: IWindowManager and WindowManager show a model's view
// (found by ConventionManager) in a Window with the model as DataContext, activating the model while it is open.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);

        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        private static readonly DependencyProperty IsDialogProperty = DependencyProperty.RegisterAttached("IsDialog", typeof(bool), typeof(WindowManager));

        public virtual async Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = await CreateWindowAsync(rootModel, settings);
            window.SetValue(IsDialogProperty, true);
            return window.ShowDialog();
        }

        public virtual async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            (await CreateWindowAsync(rootModel, settings)).Show();
        }

        /// <summary>
        /// Hosts the view in a new Window unless it is one; the settings are set on the Window's
        /// properties of the same names. Closing the window deactivates the model.
        /// </summary>
        private static async Task<Window> CreateWindowAsync(object model, IDictionary<string, object> settings)
        {
            var view = ConventionManager.ViewFor(model);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            window.DataContext = model;
            if (model is IHaveDisplayName)
                window.SetBinding(Window.TitleProperty, nameof(IHaveDisplayName.DisplayName));
            if (settings != null)
                foreach (var setting in settings)
                    window.GetType().GetProperty(setting.Key)?.SetValue(window, setting.Value);
            window.Closed += async (s, e) => await ScreenExtensions.TryDeactivateAsync(model, true);
            await ScreenExtensions.TryActivateAsync(model);
            return window;
        }

        /// <summary>A dialog closes with the result; any other window just closes.</summary>
        internal static void Close(Window window, bool? dialogResult)
        {
            if (dialogResult != null && (bool)window.GetValue(IsDialogProperty))
                window.DialogResult = dialogResult;
            else
                window.Close();
        }
    }
}
