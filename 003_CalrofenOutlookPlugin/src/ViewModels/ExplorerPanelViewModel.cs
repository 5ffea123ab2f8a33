/*
 * Conducts settings panels, showing one at a time. It receives SettingsMenuItemViewModel messages
 * from the event aggregator and activates each message's selected panel. Save and its guard look
 * at every conducted item, but only SettingsBaseViewModel items count.
 */
using Caliburn.Micro;
using System.Threading;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public sealed class ExplorerPanelViewModel : Conductor<IScreen>.Collection.OneActive, IHandle<SettingsMenuItemViewModel>
    {
        public ExplorerPanelViewModel(IViewModelComposite composite, IEventAggregator events)
        {
            Composite = composite;
            Events = events;
            // Subscribes once, in the constructor.
            Events.SubscribeOnPublishedThread(this);
        }

        public SettingsMenuItemViewModel MenuItem { get; set; }

        private IViewModelComposite Composite { get; set; }
        private IEventAggregator Events { get; set; }

        public Task HandleAsync(SettingsMenuItemViewModel menuItem, CancellationToken cancellationToken)
        {
            MenuItem = menuItem;
            // The activation is not awaited. Earlier panels stay in Items under
            // Collection.OneActive, so SaveWindow reaches every panel opened so far.
            ActivateItemAsync(MenuItem.SelectedPanel);
            return Task.CompletedTask;
        }

        public void SaveWindow()
        {
            foreach (var item in Items)
            {
                if (item is SettingsBaseViewModel settingsViewModel)
                {
                    // Only sets the flag. The settings view models do the actual saving.
                    settingsViewModel.ShouldSave = true;
                }
            }
        }

        public bool CanSaveWindow
        {
            // True when there are no items or no settings items. False as soon as any settings
            // panel reports that it cannot save.
            get
            {
                foreach (var item in Items)
                {
                    if (item is SettingsBaseViewModel settingsViewModel)
                    {
                        if (!settingsViewModel.CanSaveSettings)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }
}
