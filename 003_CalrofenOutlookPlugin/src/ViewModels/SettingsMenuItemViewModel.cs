/*
 * Wraps one settings panel as an entry of the settings menu. It copies the panel's name, title and
 * icon once at construction, so later panel changes do not reach the item, and only IsSelected
 * changes afterwards.
 */
using Caliburn.Micro;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class SettingsMenuItemViewModel : PropertyChangedBase
    {
        private bool isSelected;

        public SettingsMenuItemViewModel(SettingsBaseViewModel panelViewModel)
        {
            SelectedPanel = panelViewModel;
            Name = panelViewModel.Name;
            TitleName = panelViewModel.TitleName;
            MenuImageName = panelViewModel.MenuImageName;
        }

        // Panel view model to be selected when user clicks item.
        public SettingsBaseViewModel SelectedPanel { get; }

        public string Name { get; }

        public string TitleName { get; }

        public string MenuImageName { get; }

        /// <summary>
        /// Notifies only when the selection actually flips.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value == isSelected)
                    return;
                isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }
    }
}
