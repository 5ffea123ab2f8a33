/*
 * Drives a dialog where the user picks a file from the project list and then does one of three
 * things: attach the file's downloaded content, attach its link, or create or edit a public link
 * for it. Selection arrives as FileListSelectionChangedEvent messages, which set the inherited
 * SelectedFileInfo. Each change runs SelectedFileInfoPropertyChanged, which refreshes the
 * CanAttachFile, CanAttachTeamLink and CanCreatePublicLink guards and pushes the selection into
 * SelectedFileModel. AttachFile leaves its result in FileContent and AttachTeamLink leaves its
 * result in FileLink, and each then closes the dialog with a true result. CreatePublicLink opens
 * one of two settings dialogs, sends the request and writes the returned link back onto the
 * selected file, and closing the dialog cancels the shared token and unsubscribes from the event
 * aggregator.
 */
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.Annotations;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class AttachFileViewModel : ProjectsViewModel, IShell, IHandle<FileListSelectionChangedEvent>, IHandle<LoginNotificationMessage>
    {
        /// <summary>
        /// Byte limit for the combined mail size; AttachFile only warns when it is crossed, and the
        /// user can still continue with OK.
        /// </summary>
        private const long MaxMailSize = 20480000;

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly IEventAggregator events;

        private FileInformationViewModel selectedFileModel;

        /// <summary>
        /// True while CreatePublicLink has a request running; CanCreatePublicLink reads it, so the
        /// button stays disabled until the finally block clears it.
        /// </summary>
        private bool isModifyingPublicLink;

        public AttachFileViewModel(IViewModelComposite composite, FileInformationViewModel fileInformationViewModel, FileListViewModel fileListModel, IEventAggregator eventAggregator) : base(composite)
        {
            // Initalize root model
            events = eventAggregator;
            // Both HandleAsync overloads run on the publishing thread; the matching Unsubscribe
            // happens only when the dialog is closed, in OnDeactivateAsync.
            events.SubscribeOnPublishedThread(this);

            // Initialize children
            ShowOnlyFoldersInTreeView = false;
            // Must be non-null before any selection arrives, because
            // SelectedFileInfoPropertyChanged assigns through SelectedFileModel directly.
            SelectedFileModel = fileInformationViewModel;
            FileListModel = fileListModel;

            // Stays zero until a caller assigns the current mail size; AttachFile adds the
            // selected file's size to it for the limit check.
            MailItemSize = 0;
        }

        public string FileLink { get; set; }

        public Stream FileContent { get; set; }

        public FileInformationViewModel SelectedFileModel
        {
            get { return selectedFileModel; }
            set
            {
                // Reference comparison, so assigning the same instance raises no notification.
                if (value == selectedFileModel)
                {
                    return;
                }

                selectedFileModel = value;
                NotifyOfPropertyChange(() => SelectedFileModel);
            }
        }

        public bool IsModifyingPublicLink
        {
            get { return isModifyingPublicLink; }
            set
            {
                if (value == isModifyingPublicLink)
                {
                    return;
                }

                isModifyingPublicLink = value;
                NotifyOfPropertyChange(() => IsModifyingPublicLink);
                // CanCreatePublicLink depends on this flag, so its change is announced too;
                // Caliburn.Micro treats Can-prefixed properties as guards for the action of the
                // same name.
                NotifyOfPropertyChange(() => CanCreatePublicLink);
            }
        }

        public bool CanAttachFile
        {
            get
            {
                // No selection, or a file info still in its loading state, disables attaching.
                if (SelectedFileInfo == null || SelectedFileInfo.IsLoadingState)
                {
                    return false;
                }
                // Folders and files whose Permissions equal FilePermissions.ViewOnly cannot be
                // attached; null Permissions count as not view-only.
                bool isViewOnly = SelectedFileInfo.Permissions != null && SelectedFileInfo.Permissions.Equals(FilePermissions.ViewOnly);
                return !SelectedFileInfo.IsFolder && !isViewOnly;
            }
        }

        public bool CanAttachTeamLink
        {
            get
            {
                // Any non-dummy selection enables the button; AttachTeamLink still does nothing if
                // the file's link turns out blank.
                return SelectedFileInfo != null && !SelectedFileInfo.IsDummyFileInfo();
            }
        }

        public bool CanCreatePublicLink
        {
            get
            {
                return !IsModifyingPublicLink && SelectedFileInfo != null && SelectedFileInfo.IsLinkable;
            }
        }

        public long MailItemSize { get; set; }

        public Task HandleAsync(FileListSelectionChangedEvent message, CancellationToken cancellationToken)
        {
            // It is important to di NotifyOfPropertyChange so that CanAttachFile is updated and "Select file to attach" message hide if file info is correctly set
            SelectedFileInfo = null;
            // The setter ignores a value equal to the current one, so clearing first makes a
            // re-sent selection of the same FileInfo still go through the full change path.
            SelectedFileInfo = message.FileInfo;
            return Task.CompletedTask;
        }

        public Task HandleAsync(LoginNotificationMessage message, CancellationToken cancellationToken)
        {
            if (message.IsErrorNotification())
            {
                Log.Debug("Handle error notification message '" + message.Message + "' and error code '" + message.ErrorCode + "'.");
            }

            if (message.IsValidNotification())
            {
                Log.Debug("Handle notification message '" + message.Message + "' within a link to '" + message.Url + "'.");
            }

            // Every notification is passed on for display; the two checks above only decide what
            // gets logged.
            ShowNotificationMessage(message);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Occurs when a user clicks on attach file button to attach a file.
        /// </summary>
        [UsedImplicitly]
        public async void AttachFile()
        {
            // Warns about size, shows a progress dialog for the selected file, and on success
            // keeps the resulting stream in FileContent before closing.
            if (SelectedFileInfo == null)
            {
                return;
            }

            long newMailSize = MailItemSize + SelectedFileInfo.FileSize;
            // Example: MailItemSize 15000000 and FileSize 6000000 give newMailSize 21000000, which
            // is above MaxMailSize, so the warning appears; Cancel stops here and OK goes on to
            // the download. The first two tests also catch either size being over the limit on its
            // own.
            if (SelectedFileInfo.FileSize > MaxMailSize || MailItemSize > MaxMailSize || newMailSize > MaxMailSize)
            {
                Log.Trace(string.Format("Warning to insert a file with a size {0} bytes. It may exceed total mail attachment size {1} bytes.", SelectedFileInfo.FileSize, newMailSize));
                MessageBoxResult mr = MessageBox.Show(LocalizedStrings.AttachFileView_Error_MailSizeExceeded, LocalizedStrings.BaseView_Button_AttachFile_Content, MessageBoxButton.OKCancel, MessageBoxImage.Information);
                if (mr == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            WindowsSettings winSetting = WpfHelpers.GetDefaultWindowSettings(BrandingImages);
            winSetting.Width = 590;
            winSetting.Height = 210;
            winSetting.MinWidth = 590;
            winSetting.MinHeight = 210;
            winSetting.ResizeMode = ResizeMode.NoResize;
            winSetting.SizeToContent = SizeToContent.Manual;
            winSetting.WindowStyle = WindowStyle.SingleBorderWindow;

            var fileDownloader = IoC.Get<DownloadFileProgressViewModel>();
            var wm = IoC.Get<IWindowManager>();

            // The progress dialog gets the selected file and its name; after a true result its
            // FileContent is taken as this file's content.
            fileDownloader.DownloadFileInfo = SelectedFileInfo;
            fileDownloader.DownloadFileName = SelectedFileInfo.Name;

            Log.Info("Showing interface for selecting a file to attach into mail.");
            bool? result = await wm.ShowDialogAsync(fileDownloader, null, winSetting.ToDictionary());
            // A null result counts as failure just like false, and the progress model's input and
            // output are cleared before returning.
            if (!(result.GetValueOrDefault()))
            {
                // Reset model
                fileDownloader.DownloadFileInfo = null;
                fileDownloader.FileContent = null;
                return;
            }

            FileContent = fileDownloader.FileContent;
            // Closing with true happens only after FileContent is set, so a successful close
            // always carries the content.
            await TryCloseAsync(true);
        }

        [UsedImplicitly]
        public void AttachTeamLink()
        {
            if (SelectedFileInfo == null)
            {
                return;
            }

            // A blank link ends the action without closing, so the dialog stays open.
            if (string.IsNullOrWhiteSpace(SelectedFileInfo?.FileLink))
            {
                return;
            }

            // This is the team link, or the public URL once EnabledOrModifyPublicLinkDone has
            // replaced it.
            FileLink = SelectedFileInfo.FileLink;
            TryCloseAsync(true);
        }

        /// <summary>
        /// Opens the settings dialog for the selected file's public link, then enables, modifies or
        /// re-lists the link on the server and stores the outcome on SelectedFileInfo. It expects a
        /// selection, which the CanCreatePublicLink guard requires.
        /// </summary>
        [UsedImplicitly]
        public async Task CreatePublicLink()
        {
            // An existing link counts only when the flag is set, the link info is present and it
            // is not disabled; this decides edit mode and, on the standard site, modify rather
            // than enable.
            bool isAlreadyPublicLink = SelectedFileInfo.IsPublicLink && SelectedFileInfo.PublicLink != null && !SelectedFileInfo.PublicLink.IsDisabled;
            PublicLinkSettingsViewModel publicLinkSettingsViewModel = IoC.Get<PublicLinkSettingsViewModel>();
            PublicShareSettingsWrapViewModel publicShareSettingsViewModel = IoC.Get<PublicShareSettingsWrapViewModel>();
            SharedData data = IoC.Get<SharedData>();

            publicLinkSettingsViewModel.IsEditMode = isAlreadyPublicLink;
            publicLinkSettingsViewModel.FileInfo = SelectedFileInfo;

            publicShareSettingsViewModel.IsEditMode = isAlreadyPublicLink;
            publicShareSettingsViewModel.FileInfo = SelectedFileInfo;

            // The flag says a link exists but its details are missing, so no dialog is shown and
            // nothing is sent.
            if (SelectedFileInfo.IsPublicLink && SelectedFileInfo.PublicLink == null)
            {
                Log.Fatal(string.Format("FileInfo for FileId={0} has IsPublicLink=true but PublicLink property is null. We cannot show existing public link settings to the user.", publicLinkSettingsViewModel.FileInfo?.FileId));
                return;
            }

            // Prefills the standard-site dialog with the current link settings; a disabled link is
            // also passed, although it still yields create mode.
            if (SelectedFileInfo.PublicLink != null)
            {
                publicShareSettingsViewModel.SetPublicLinkInfo(SelectedFileInfo.PublicLink);
            }

            WindowsSettings winSettingStandardSite = WpfHelpers.GetDefaultWindowSettings(BrandingImages);
            WindowsSettings winSettingOfficeWebshares = WpfHelpers.GetDefaultWindowSettings(BrandingImages);
            winSettingOfficeWebshares.MinWidth = 1020;
            winSettingOfficeWebshares.MinHeight = 570;
            winSettingOfficeWebshares.Width = 1020;
            winSettingOfficeWebshares.Height = 570;
            winSettingOfficeWebshares.ResizeMode = ResizeMode.NoResize;
            winSettingOfficeWebshares.SizeToContent = SizeToContent.Manual;

            publicLinkSettingsViewModel.FileName = SelectedFileInfo.Name;

            // Office Webshares uses old dialog and standard site uses new public share settings
            bool? result =
                (data.IsOfficeWebshares)
                ? await WindowManager.ShowDialogAsync(publicLinkSettingsViewModel, null, winSettingOfficeWebshares.ToDictionary())
                : await WindowManager.ShowDialogAsync(publicShareSettingsViewModel, null, winSettingStandardSite.ToDictionary());
            // A dialog closed without a result counts as cancel for Office Webshares but as accept
            // on the standard site; false always stops here and true always proceeds.
            if (result ?? !data.IsOfficeWebshares)
            {
                try
                {
                    // Set before the request so CanCreatePublicLink turns false; the finally block
                    // resets it even when the request throws.
                    IsModifyingPublicLink = true;
                    CalrofenClientApiService webclient = new CalrofenClientApiService(LocalizedStrings, CancellationToken);
                    webclient.OnError((message, ex) =>
                    {
                        Log.Error(ex, "Failed to create public link.");
                        ClientApiException apiException = ex as ClientApiException;
                        // A ClientApiException yields its user-friendly text; other failures fall
                        // back to the service's message.
                        ErrorMessage = apiException != null ? apiException.GetUserFriendlyMessage(LocalizedStrings) : message;
                        MessageBox.Show(LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Description_Format(ErrorMessage), LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Title);
                    });
                    // Progress texts also go to ErrorMessage, so that property carries status text
                    // as well as errors.
                    webclient.OnProgress(message =>
                    {
                        ErrorMessage = message;
                    });
                    // Office Webshares has linklist and standard site has linkenable and linkmodify
                    if (data.IsOfficeWebshares)
                    {
                        // The result comes back as a list. An empty list means there is no active
                        // link, so an existing PublicLink is marked disabled and the buttons
                        // refresh. Otherwise the first entry is taken as the file's link.
                        await webclient.LinkListAsync(LocalizedStrings.PublicLinkSettingsView_LinkEnable_Progress, publicLinkSettingsViewModel.FileInfo.FileId, (publicLinks) =>
                        {
                            var linksList = publicLinks.ToList();
                            if (linksList.Count < 1)
                            {
                                if (SelectedFileInfo?.PublicLink != null)
                                {
                                    SelectedFileInfo.PublicLink.IsDisabled = true;
                                }
                                SelectedFileInfoPropertyChanged();
                                return;
                            }
                            var link = linksList[0];
                            if (isAlreadyPublicLink)
                            {
                                EnabledOrModifyPublicLinkDone(link, LocalizedStrings.PublicLinkSettingsView_LinkModify_Done);
                            }
                            else
                            {
                                EnabledOrModifyPublicLinkDone(link, LocalizedStrings.PublicLinkSettingsView_LinkEnable_Done);
                            }
                        });
                    }
                    else
                    {
                        // The standard site enables a link when no active one existed and modifies
                        // the existing one otherwise, each with parameters read from the settings
                        // dialog.
                        if (!isAlreadyPublicLink)
                        {
                            PublicLinkParameters parameters = publicShareSettingsViewModel.GetEnableLinkParameters();
                            await webclient.LinkEnableAsync(LocalizedStrings.PublicLinkSettingsView_LinkEnable_Progress, parameters, (publicLink) =>
                            {
                                EnabledOrModifyPublicLinkDone(publicLink, LocalizedStrings.PublicLinkSettingsView_LinkEnable_Done);
                            });
                        }
                        else
                        {
                            PublicLinkModifyParameters parameters = publicShareSettingsViewModel.GetLinkModifyParameters();
                            await webclient.LinkModifyAsync(LocalizedStrings.PublicLinkSettingsView_LinkModify_Progress, parameters, (publicLink) =>
                            {
                                EnabledOrModifyPublicLinkDone(publicLink, LocalizedStrings.PublicLinkSettingsView_LinkModify_Done);
                            });
                        }
                    }
                }
                finally
                {
                    IsModifyingPublicLink = false;
                }
            }
        }

        /// <summary>
        /// Runs when loading goes from true to false; without a selection there is nothing to
        /// refresh.
        /// </summary>
        public override void OnIsLoadingThumbnailChanged()
        {
            if (SelectedFileInfo == null)
            {
                return;
            }
            base.OnIsLoadingThumbnailChanged();
            // Announces Thumbnail again after the base does, then reruns the whole selection
            // refresh, which also re-pushes the file info into SelectedFileModel.
            NotifyOfPropertyChange(() => SelectedFileInfo.Thumbnail);
            SelectedFileInfoPropertyChanged();
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            DisplayName = LocalizedStrings.AttachFileView_Title;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // The base runs first, saving the list position to the cache and deactivating the
            // list; only then is the shared token cancelled and the subscription removed, so no
            // selection events are handled after closing.
            if (close)
            {
                CancellationToken.Cancel();
                events.Unsubscribe(this);
            }
        }

        protected override void SelectedFileInfoPropertyChanged()
        {
            base.SelectedFileInfoPropertyChanged();
            NotifyOfPropertyChange(() => CanAttachFile);
            NotifyOfPropertyChange(() => CanAttachTeamLink);
            NotifyOfPropertyChange(() => CanCreatePublicLink);
            // Clearing first means SelectedFileModel receives a change even when the same FileInfo
            // instance is assigned again, as happens after its link or thumbnail was updated in
            // place.
            SelectedFileModel.SelectedFileInfo = null;
            SelectedFileModel.SelectedFileInfo = SelectedFileInfo;
        }

        private void EnabledOrModifyPublicLinkDone(PublicLinkInfo publicLink, string message)
        {
            SelectedFileInfo.PublicLink = publicLink;
            // IsPublicLink follows whether a link came back, and this drives the Edit/Create and
            // public/team button texts in the base class.
            SelectedFileInfo.IsPublicLink = publicLink != null;
            // The file's link, which AttachTeamLink attaches, becomes the public URL, or null when the
            // server returned no link.
            SelectedFileInfo.FileLink = publicLink?.FileLink;
            SelectedFileInfoPropertyChanged();

            // The completion text replaces any progress text left in ErrorMessage.
            ErrorMessage = message;
        }
    }
}
