using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ViewModels
{
    /// <summary>
    /// Settings window: a menu of settings panels, the selected panel shown in PanelView. Save
    /// writes every visited panel when the window closes. A contact request from the help panel
    /// closes the window with PrepareSupportMail set, and the caller then creates the mail.
    /// </summary>
    public class SettingsViewModel : BaseViewModel, IHandle<SettingsContactUsMailEvent>
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly IEventAggregator events;
        private SettingsMenuItemViewModel selectedSettingsMenu;

        public SettingsViewModel(IViewModelComposite composite, IEventAggregator events) : base(composite)
        {
            this.events = events;
            // Released in OnDeactivateAsync when the window closes.
            this.events.SubscribeOnPublishedThread(this);
            PanelView = new ExplorerPanelViewModel(composite, events);
            SettingsMenu = new BindableCollection<SettingsMenuItemViewModel>();
        }

        public ExplorerPanelViewModel PanelView { get; }

        public IObservableCollection<SettingsMenuItemViewModel> SettingsMenu { get; }

        /// <summary>
        /// Selecting a menu entry shows its panel.
        /// </summary>
        public SettingsMenuItemViewModel SelectedSettingsMenu
        {
            get => selectedSettingsMenu;
            set
            {
                if (value == null || value == selectedSettingsMenu)
                {
                    return;
                }

                if (selectedSettingsMenu != null)
                {
                    selectedSettingsMenu.IsSelected = false;
                }

                selectedSettingsMenu = value;
                value.IsSelected = true;
                NotifyOfPropertyChange(() => SelectedSettingsMenu);
                PanelView.HandleAsync(value, CancellationToken.None);
            }
        }

        public bool PrepareSupportMail { get; private set; }

        public SupportInfo PartnerSupportInfo { get; private set; }

        public void SaveWindow()
        {
            if (!PanelView.CanSaveWindow)
            {
                MessageBox.Show(LocalizedStrings.SettingsView_Error_InvalidFormData_Content, LocalizedStrings.SettingsView_Error_InvalidFormData_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The panels save themselves when they are closed together with this window.
            PanelView.SaveWindow();
            TryCloseAsync(true);
        }

        public void CloseWindow()
        {
            TryCloseAsync(false);
        }

        public Task HandleAsync(SettingsContactUsMailEvent message, CancellationToken cancellationToken)
        {
            Log.Info("Contact us requested; closing settings to prepare the support mail.");
            PartnerSupportInfo = message.PartnerSupportInfo;
            PrepareSupportMail = true;
            return TryCloseAsync(false);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            DisplayName = LocalizedStrings.SettingsView_Title;
            TitleImageName = BrandingImages.GetSettingsViewTitleIcon();

            // Office Webshares keeps the older link settings; standard sites use public share settings.
            SettingsBaseViewModel linkPanel = IoC.Get<SharedData>().IsOfficeWebshares
                ? IoC.Get<SettingsPublicLinkViewModel>()
                : (SettingsBaseViewModel)IoC.Get<SettingsPublicShareViewModel>();
            foreach (var panel in new[] { linkPanel, IoC.Get<SettingsHelpViewModel>(), IoC.Get<SettingsAboutViewModel>() })
            {
                SettingsMenu.Add(new SettingsMenuItemViewModel(panel));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            await ScreenExtensions.TryActivateAsync(PanelView);
            if (SelectedSettingsMenu == null)
            {
                SelectedSettingsMenu = SettingsMenu.FirstOrDefault();
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Closing the conductor closes every visited panel, which saves those flagged by SaveWindow.
            await ScreenExtensions.TryDeactivateAsync(PanelView, close);
            await base.OnDeactivateAsync(close, cancellationToken);
            if (close)
            {
                events.Unsubscribe(this);
            }
        }
    }
}
