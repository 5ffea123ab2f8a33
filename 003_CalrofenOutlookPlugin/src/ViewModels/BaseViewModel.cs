/*
 * Common base for the plugin's Caliburn.Micro screens. It copies branding, images, localized
 * strings and the window manager from the composite. It provides change-notifying title image,
 * error text and login notification properties, and routes IDataErrorInfo lookups to the
 * overridable ValidateProperty. It reads the shared login state from the IoC container, either to
 * show a notification or to raise a login error as an exception. It also builds a client API
 * object from the cached session.
 */
using Caliburn.Micro;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using System;
using System.ComponentModel;
using System.Windows;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public abstract class BaseViewModel : Screen, IDataErrorInfo
    {
        private string titleImageName;
        private string errorMessage;
        private LoginNotificationMessage notificationMessage;

        /// <summary>
        /// Leaves the service properties null until they are assigned through their public setters.
        /// </summary>
        protected BaseViewModel()
        {}

        protected BaseViewModel(IViewModelComposite composite)
        {
            Branding = composite.Branding;
            BrandingImages = composite.BrandingImages;
            LocalizedStrings = composite.LocalizedStrings;
            WindowManager = composite.WindowManager;
        }

        public IBranding Branding { get; set; }
        public IBrandingImages BrandingImages { get; set; }
        public LocalizedStrings LocalizedStrings { get; set; }
        public IWindowManager WindowManager { get; set; }

        public string TitleImageName
        {
            get => titleImageName;
            set
            {
                if (value == titleImageName)
                {
                    return;
                }

                titleImageName = value;
                NotifyOfPropertyChange(() => TitleImageName);
            }
        }

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                if (value == errorMessage)
                {
                    return;
                }

                errorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }

        public LoginNotificationMessage NotificationMessage
        {
            get => notificationMessage;
            set
            {
                if (value == notificationMessage)
                {
                    return;
                }

                notificationMessage = value;
                NotifyOfPropertyChange(() => NotificationMessage);
                // HasNotificationMessage depends on this field, so its change is raised here as
                // well.
                NotifyOfPropertyChange(() => HasNotificationMessage);
            }
        }

        /// <summary>
        /// True only for a non-null message that reports itself as a valid notification.
        /// </summary>
        public bool HasNotificationMessage => notificationMessage != null && notificationMessage.IsValidNotification();

        /// <summary>
        /// Fixed text for the whole form. Per-field messages come from the indexer.
        /// </summary>
        public virtual string Error => "Incorrect form data.";

        /// <summary>
        /// WPF calls this with each bound property name when data-error validation is on. The call
        /// passes through Validate to ValidateProperty, whose empty result means no error.
        /// </summary>
        public virtual string this[string columnName] => Validate(columnName);

        public virtual string ValidateProperty(string name)
        {
            return string.Empty;
        }

        internal void ShowNotificationMessage(LoginNotificationMessage message = null)
        {
            // With no message given, the shared login notification from the container is shown
            // instead.
            if (message == null)
            {
                TryShowLoginNotificationMessage();
                return;
            }

            // The first two branches exclude each other, but the validity check below is separate.
            // So a message that is both an error and valid sets ErrorMessage and
            // NotificationMessage.
            if (message.IsErrorNotification())
            {
                ErrorMessage = ClientApiErrorCode.GetUserFriendlyMessage(message.ErrorCode, LocalizedStrings);
            }
            else if (!message.IsValidNotification())
            {
                ErrorMessage = message.Message;
            }

            if (message.IsValidNotification())
            {
                NotificationMessage = message;
            }

            // Runs after the texts are set. The close is not awaited and reports false.
            if (message.CloseDialog)
            {
                TryCloseAsync(false);
            }
        }

        /// <summary>
        /// These async void wrappers pass a token that can never be cancelled. Callers cannot await
        /// them or catch their exceptions.
        /// </summary>
        internal async void CallOnInitialize()
        {
            await OnInitializeAsync(new System.Threading.CancellationToken());
        }

        internal async void CallOnDeactivate(bool close)
        {
            await OnDeactivateAsync(close, new System.Threading.CancellationToken());
        }

        internal async void CallOnActivate()
        {
            await OnActivateAsync(new System.Threading.CancellationToken());
        }

        protected void TryThrowLoginError()
        {
            // A missing SharedData or a missing notification returns silently, as does any
            // notification that is not an error.
            var notification = IoC.Get<SharedData>()?.LoginNotificationMessage;
            if (notification == null)
            {
                return;
            }

            if (!notification.IsErrorNotification())
            {
                return;
            }

            var errorCode = notification.ErrorCode;
            var loginMessage = ClientApiErrorCode.GetUserFriendlyLoginMessage(errorCode, LocalizedStrings);
            // Throws only when the code maps to a non-blank login text. Other error codes pass
            // without an exception.
            if (!string.IsNullOrWhiteSpace(loginMessage))
            {
                throw new ClientApiException(loginMessage, null, errorCode, null, null);
            }
        }

        protected override async System.Threading.Tasks.Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Subclasses that call this base method get the branded title image set here.
            TitleImageName = BrandingImages.GetWindowTitleImage();
        }

        protected CalrofenClientApi CreateClientApiClient()
        {
            var loginProviders = IoC.Get<LoginProviders>();
            var sessionInfo = loginProviders.GetCachedSessionInfo();
            // Callers receive null when no session is cached.
            if (sessionInfo == null)
            {
                return null;
            }

            // A new client is built on every call from the cached session's server address and
            // session id.
            return new CalrofenClientApi
            {
                BaseUrl = sessionInfo.ServerAddress,
                SessionId = sessionInfo.SessionId
            };
        }

        private void TryShowLoginNotificationMessage()
        {
            // Runs only when no error is shown, so an error text takes precedence over a login
            // notice.
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                var sharedData = IoC.Get<SharedData>();
                var notifyMessage = sharedData?.LoginNotificationMessage;
                if (notifyMessage != null && notifyMessage.IsValidNotification())
                {
                    NotificationMessage = sharedData.LoginNotificationMessage;
                }
            }
        }

        private string Validate(string propertyName)
        {
            return ValidateProperty(propertyName);
        }

        protected void FocusElement(string name)
        {
            // GetView is not a FrameworkElement before a view is attached, so nothing happens
            // then. Elements found by name that are not input elements are ignored.
            if (GetView() is FrameworkElement frameworkElement)
            {
                (frameworkElement.FindName(name) as IInputElement)?.Focus();
            }
        }
    }
}
