/*
 * Holds the bindable state of a general confirmation dialog: an image, description texts, an
 * optional check box, and up to four buttons, each with a caption, tooltip and visibility flag.
 * The constructor fills in defaults and Initialize stores the caller's IExtendedDialogOptions.
 * OnInitializeAsync later copies those options over the defaults, so Initialize has to be called
 * before the dialog is activated. Each button method records an ExtendedDialogResult that pairs
 * the chosen button with the check box state, then asks the screen to close. Every property setter
 * ignores an unchanged value and otherwise raises a change notification for the view.
 */
using Calrofen.OutlookPlugin.Models;
using Calrofen.OutlookPlugin.Integration;
using System.Threading;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class BaseDialogViewModel : BaseViewModel
    {
        private bool checkBoxValue;

        private object mainImageName;
        private double mainImageSize;
        private string mainDescription;
        private string footerDescription;
        private string checkBoxContent;

        private string buttonYesContent;
        private string buttonNoContent;
        private string buttonOkContent;
        private string buttonCancelContent;

        private string buttonYesTooltip;
        private string buttonNoTooltip;
        private string buttonOkTooltip;
        private string buttonCancelTooltip;

        private bool isNoButtonVisible;
        private bool isYesButtonVisible;
        private bool isOkButtonVisible;
        private bool isCancelButtonVisible;
        private bool isCheckBoxVisible;

        /// <summary>
        /// Stays ExtendedDialogResult.Empty until a button method runs. The derived dialog compares
        /// against Empty to tell whether the dialog closed without a button press.
        /// </summary>
        public ExtendedDialogResult Result { get; set; } = ExtendedDialogResult.Empty;

        public BaseDialogViewModel(IViewModelComposite composite)
            : base(composite)
        {
            // These defaults apply until OnInitializeAsync runs. The window-title image also
            // serves as the main image, shown at size 64.
            TitleImageName = BrandingImages.GetWindowTitleImage();
            MainImageName = TitleImageName;
            MainImageSize = 64;

            ButtonYesContent = LocalizedStrings.BaseView_Button_Yes_Content;
            ButtonNoContent = LocalizedStrings.BaseView_Button_No_Content;
            ButtonOkContent = LocalizedStrings.BaseView_Button_Ok_Content;
            ButtonCancelContent = LocalizedStrings.BaseView_CancelButton_Label;

            // All four buttons start visible, and nothing in this class hides them, so subclasses
            // or bindings must switch off the ones they do not use.
            IsOkButtonVisible = true;
            IsYesButtonVisible = true;
            IsNoButtonVisible = true;
            IsCancelButtonVisible = true;

            CheckBoxContent = LocalizedStrings.CheckBoxDialogView_CheckBox_DontAskAgain;

            MainDescription = LocalizedStrings.CheckBoxDialogView_Description;
            FooterDescription = LocalizedStrings.AutomaticUploadErrorView_FooterDescription_Content;
        }

        /// <summary>
        /// Set only through Initialize. OnInitializeAsync dereferences it without a null check, so
        /// activating the dialog before Initialize throws a NullReferenceException.
        /// </summary>
        public IExtendedDialogOptions DialogOptions { get; private set; }

        public bool CheckBoxValue
        {
            get => checkBoxValue;
            set
            {
                // Skipping equal values keeps bindings from receiving redundant change events;
                // every setter below uses the same guard.
                if (value == checkBoxValue)
                {
                    return;
                }

                checkBoxValue = value;
                NotifyOfPropertyChange(() => CheckBoxValue);
            }
        }

        public object MainImageName
        {
            get => mainImageName;
            set
            {
                // MainImageName is typed object, so == compares references here. An equal string
                // held in a different instance, or a new icon object, still counts as a change.
                if (value == mainImageName)
                {
                    return;
                }

                mainImageName = value;
                NotifyOfPropertyChange(() => MainImageName);
            }
        }

        public double MainImageSize
        {
            get => mainImageSize;
            set
            {
                // Equals is used for the double rather than ==. Equals treats NaN as equal to NaN,
                // so assigning NaN twice raises only one notification.
                if (value.Equals(mainImageSize))
                {
                    return;
                }

                mainImageSize = value;
                NotifyOfPropertyChange(() => MainImageSize);
            }
        }

        public string MainDescription
        {
            get => mainDescription;
            set
            {
                if (value == mainDescription)
                {
                    return;
                }

                mainDescription = value;
                NotifyOfPropertyChange(() => MainDescription);
            }
        }

        public string FooterDescription
        {
            get => footerDescription;
            set
            {
                if (value == footerDescription)
                {
                    return;
                }

                footerDescription = value;
                NotifyOfPropertyChange(() => FooterDescription);
            }
        }

        public string CheckBoxContent
        {
            get => checkBoxContent;
            set
            {
                if (value == checkBoxContent)
                {
                    return;
                }

                checkBoxContent = value;
                NotifyOfPropertyChange(() => CheckBoxContent);
            }
        }

        public string ButtonYesContent
        {
            get => buttonYesContent;
            set
            {
                if (value == buttonYesContent)
                {
                    return;
                }

                buttonYesContent = value;
                NotifyOfPropertyChange(() => ButtonYesContent);
            }
        }

        public string ButtonNoContent
        {
            get => buttonNoContent;
            set
            {
                if (value == buttonNoContent)
                {
                    return;
                }

                buttonNoContent = value;
                NotifyOfPropertyChange(() => ButtonNoContent);
            }
        }

        public string ButtonOkContent
        {
            get => buttonOkContent;
            set
            {
                if (value == buttonOkContent)
                {
                    return;
                }

                buttonOkContent = value;
                NotifyOfPropertyChange(() => ButtonOkContent);
            }
        }

        public string ButtonCancelContent
        {
            get => buttonCancelContent;
            set
            {
                if (value == buttonCancelContent)
                {
                    return;
                }

                buttonCancelContent = value;
                NotifyOfPropertyChange(() => ButtonCancelContent);
            }
        }

        public string ButtonYesTooltip
        {
            get => buttonYesTooltip;
            set
            {
                if (value == buttonYesTooltip)
                {
                    return;
                }

                buttonYesTooltip = value;
                NotifyOfPropertyChange(() => ButtonYesTooltip);
            }
        }

        public string ButtonNoTooltip
        {
            get => buttonNoTooltip;
            set
            {
                if (value == buttonNoTooltip)
                {
                    return;
                }

                buttonNoTooltip = value;
                NotifyOfPropertyChange(() => ButtonNoTooltip);
            }
        }

        public string ButtonOkTooltip
        {
            get => buttonOkTooltip;
            set
            {
                if (value == buttonOkTooltip)
                {
                    return;
                }

                buttonOkTooltip = value;
                NotifyOfPropertyChange(() => ButtonOkTooltip);
            }
        }

        public string ButtonCancelTooltip
        {
            get => buttonCancelTooltip;
            set
            {
                if (value == buttonCancelTooltip)
                {
                    return;
                }

                buttonCancelTooltip = value;
                NotifyOfPropertyChange(() => ButtonCancelTooltip);
            }
        }

        public bool IsNoButtonVisible
        {
            get => isNoButtonVisible;
            set
            {
                if (value == isNoButtonVisible)
                {
                    return;
                }

                isNoButtonVisible = value;
                NotifyOfPropertyChange(() => IsNoButtonVisible);
            }
        }

        public bool IsYesButtonVisible
        {
            get => isYesButtonVisible;
            set
            {
                if (value == isYesButtonVisible)
                {
                    return;
                }

                isYesButtonVisible = value;
                NotifyOfPropertyChange(() => IsYesButtonVisible);
            }
        }

        public bool IsOkButtonVisible
        {
            get => isOkButtonVisible;
            set
            {
                if (value == isOkButtonVisible)
                {
                    return;
                }

                isOkButtonVisible = value;
                NotifyOfPropertyChange(() => IsOkButtonVisible);
            }
        }

        public bool IsCancelButtonVisible
        {
            get => isCancelButtonVisible;
            set
            {
                if (value == isCancelButtonVisible)
                {
                    return;
                }

                isCancelButtonVisible = value;
                NotifyOfPropertyChange(() => IsCancelButtonVisible);
            }
        }

        public bool IsCheckBoxVisible
        {
            get => isCheckBoxVisible;
            set
            {
                if (value == isCheckBoxVisible)
                {
                    return;
                }

                isCheckBoxVisible = value;
                NotifyOfPropertyChange(() => IsCheckBoxVisible);
            }
        }

        public void OkButton()
        {
            // Result is stored before closing, so it is already in place when the close completes.
            // Ok and Yes pass true to TryCloseAsync, and No and Cancel pass false, which
            // Caliburn.Micro uses as the window's dialog result.
            Result = new ExtendedDialogResult(DialogSimpleResult.Ok, CheckBoxValue);

            TryCloseAsync(true);
        }

        public void YesButton()
        {
            Result = new ExtendedDialogResult(DialogSimpleResult.Yes, CheckBoxValue);

            TryCloseAsync(true);
        }

        public void NoButton()
        {
            Result = new ExtendedDialogResult(DialogSimpleResult.No, CheckBoxValue);

            // No closes with false, just like Cancel; only the DialogSimpleResult inside Result
            // tells the two apart.
            TryCloseAsync(false);
        }

        public void CancelButton()
        {
            Result = new ExtendedDialogResult(DialogSimpleResult.Cancel, CheckBoxValue);

            TryCloseAsync(false);
        }

        /// <summary>
        /// Only stores the options; they are read later when the screen initializes, so a later
        /// call made before activation replaces an earlier one.
        /// </summary>
        public void Initialize(IExtendedDialogOptions options)
        {
            DialogOptions = options;
        }

        /// <summary>
        /// Empty virtual hook that does nothing here; derived classes may override it.
        /// </summary>
        internal virtual void CustomizeExtendedDialogResult()
        {
        }

        /// <summary>
        /// Runs the base initialization first, then applies the options. The title, main image and
        /// system icon replace the defaults only when they are given. The descriptions, check box
        /// text, and Yes and No captions and tooltips are copied as they are, so a null option
        /// overwrites the constructor default with null.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            if (!string.IsNullOrWhiteSpace(DialogOptions.TitleName))
            {
                DisplayName = DialogOptions.TitleName;
            }

            MainDescription = DialogOptions.MainDescription;
            // The extended description goes to ErrorMessage, which is a member of the base view
            // model, not a property of this class.
            ErrorMessage = DialogOptions.ExtendedDescription;
            FooterDescription = DialogOptions.FooterDescription;

            if (!string.IsNullOrWhiteSpace(DialogOptions.MainImageName))
            {
                MainImageName = DialogOptions.MainImageName;
            }

            // Checked after MainImageName, so a system icon wins when both are given. The icon's
            // Height becomes the image size; for example, an icon 32 high sets MainImageSize to
            // 32.
            if (DialogOptions.SystemIcon != null)
            {
                MainImageName = DialogOptions.SystemIcon;
                MainImageSize = DialogOptions.SystemIcon.Height;
            }

            // The Ok and Cancel captions are not copied from the options and keep their
            // constructor values.
            CheckBoxContent = DialogOptions.CheckBoxContent;

            ButtonYesContent = DialogOptions.ButtonYesContent;
            ButtonNoContent = DialogOptions.ButtonNoContent;

            ButtonYesTooltip = DialogOptions.ButtonYesTooltip;
            ButtonNoTooltip = DialogOptions.ButtonNoTooltip;
        }
    }
}
