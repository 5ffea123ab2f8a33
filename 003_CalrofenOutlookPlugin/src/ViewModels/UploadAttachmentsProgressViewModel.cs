/*
 * Drives a progress window that uploads a mail item's attachments one at a time to a server folder
 * named after the mail's subject, and turns on a public link for each uploaded file. Once the view
 * loads, UploadAttachmentsAsync walks the Attachments and copies each one to a temporary file. It
 * then streams that file through CalrofenClientApiService while bound properties report percent
 * and bytes, and collects the returned FileInfo objects in UploadedFiles. A single
 * CancellationTokenSource is shared with the service, and closing the window cancels it so a
 * running upload ends. Errors and failed logins travel as LoginNotificationMessage events through
 * the event aggregator, which this instance also subscribes to, so HandleAsync can show the error
 * dialog and switch automatic upload off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using NetOffice.OutlookApi;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Helpers.OutlookApi;
using Calrofen.OutlookPlugin.Integration;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class UploadAttachmentsProgressViewModel : BaseViewModel, IHandle<LoginNotificationMessage>
    {
        /// <summary>
        /// Created once per instance and handed to the client API service and the link calls. It is
        /// cancelled in OnDeactivateAsync on close and stays cancelled, since the source is never
        /// replaced.
        /// </summary>
        private readonly CancellationTokenSource cancellationToken;
        private readonly IEventAggregator events;
        private double uploadProgressValue;
        private string uploadProgressText;
        private string uploadFileName;
        private string destinationFolderName;
        private IObservableCollection<FileInfo> uploadedFiles;
        public UploadAttachmentsProgressViewModel(IViewModelComposite composite, IEventAggregator eventAggregator) : base(composite)
        {
            this.events = eventAggregator;
            this.cancellationToken = new CancellationTokenSource();

            // Files are added in upload order by UploadAttachmentsAsync; the same instances later
            // receive their public links in EnablePublicLink.
            this.UploadedFiles = new BindableCollection<FileInfo>();
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public CancellationTokenSource CancellationTokenSource
        {
            get
            {
                return this.cancellationToken;
            }
        }

        public double UploadProgressValue
        {
            get
            {
                return this.uploadProgressValue;
            }
            set
            {
                // Only a change larger than double.Epsilon raises a notification, so in practice
                // just exactly equal values are skipped. The value is a fraction from 0 to 1, not
                // a percentage.
                if (Math.Abs(value - this.uploadProgressValue) < double.Epsilon)
                {
                    return;
                }

                this.uploadProgressValue = value;
                base.NotifyOfPropertyChange(() => this.UploadProgressValue);
            }
        }

        public string UploadProgressText
        {
            get
            {
                return this.uploadProgressText;
            }
            set
            {
                if (value == this.uploadProgressText)
                {
                    return;
                }

                this.uploadProgressText = value;
                base.NotifyOfPropertyChange(() => this.UploadProgressText);
            }
        }

        public string UploadFileName
        {
            get
            {
                return this.uploadFileName;
            }
            set
            {
                if (value == this.uploadFileName)
                {
                    return;
                }

                this.uploadFileName = value;
                base.NotifyOfPropertyChange(() => this.UploadFileName);
            }
        }

        public string DestinationFolderName
        {
            get
            {
                return this.destinationFolderName;
            }
            set
            {
                if (value == this.destinationFolderName)
                {
                    return;
                }

                this.destinationFolderName = value;
                base.NotifyOfPropertyChange(() => this.DestinationFolderName);
            }
        }

        public IObservableCollection<FileInfo> UploadedFiles
        {
            get
            {
                return this.uploadedFiles;
            }
            set
            {
                if (value == this.uploadedFiles)
                {
                    return;
                }

                this.uploadedFiles = value;
                base.NotifyOfPropertyChange(() => this.UploadedFiles);
            }
        }

        /// <summary>
        /// Must be set before the view loads, because the upload reads its Subject as the
        /// destination folder name. It is cleared when the window closes.
        /// </summary>
        public MailItem OutlookMailItem { get; set; }

        /// <summary>
        /// Enumerated twice per run, once by Count() and once by the loop, so both passes need to
        /// see the same items for the position counter to match the total.
        /// </summary>
        public IEnumerable<IAttachment> Attachments { get; set; }

        /// <summary>
        /// When left null, UploadAttachmentsAsync fills it from the settings view model. One
        /// instance is shared by every file, and its FileId is overwritten for each file.
        /// </summary>
        public PublicLinkParameters PublicLinkParameters { get; set; }

        /// <summary>
        /// Set by the service's authentication callback and checked after each upload, so the loop
        /// stops when the user is not logged in.
        /// </summary>
        public bool IsUserAuthenticated { get; set; }

        public void CloseWindow()
        {
            this.TryCloseAsync(false);
        }

        /// <summary>
        /// Shows the error dialog when the message's code maps to a user-friendly text, then closes
        /// the window if the publisher asked for it. A failure while showing the dialog is only
        /// logged, so the close step still runs.
        /// </summary>
        public Task HandleAsync(LoginNotificationMessage message, CancellationToken cancellationToken)
        {
            try
            {
                var errorMessage = ClientApiErrorCode.GetUserFriendlyMessage(message.ErrorCode, this.LocalizedStrings);
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    var model = IoC.Get<AutomaticUploadErrorViewModel>();
                    Log.Debug("Handle login error message " + message.ErrorCode + " with description: " + errorMessage);
                    var result = this.ShowExtendedDialog(this.ConfigureOptions(errorMessage), model);
                    this.DisableAutomaticUpload(result);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to handle login error in dialog AutomaticUploadErrorViewModel");
            }
            if (message.CloseDialog)
            {
                this.TryCloseAsync(false);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Turns a 0–100 percentage into culture-formatted text with no decimals. For example, 42.7
        /// becomes 0.427, which the "P" format prints as 43 with the UI culture's percent sign and
        /// spacing.
        /// </summary>
        internal static string FormatPercent(double value)
        {
                // A culture's NumberFormat is shared and can be read-only, so the change is made on
                // a clone.
                NumberFormatInfo numberFormatInfo = (NumberFormatInfo)CultureInfo.CurrentUICulture.NumberFormat.Clone();

                numberFormatInfo.PercentDecimalDigits = 0;
                return (value / 100).ToString("P", numberFormatInfo);
            }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Subscribing here makes this instance a handler for the LoginNotificationMessage
            // events it publishes itself, so HandlerExistsFor finds it while the window is active.
            this.events.SubscribeOnPublishedThread(this);
            base.DisplayName = this.LocalizedStrings.UploadAttachmentsProgressView_Title;
            // Starts the text at zero percent before the first progress report arrives.
            this.UploadProgressText = FormatPercent(0);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "")]
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            try
            {
                await this.UploadAttachmentsAsync();
            }
            catch (TaskCanceledException) when (this.CancellationTokenSource.IsCancellationRequested)
            {
                // A cancellation after the token was cancelled means the window was closed during
                // upload, so it is not reported to the user. Any other, such as a timeout, is
                // reported below.
                Log.Trace("User cancelled execution.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to initialize window " + this.GetType().Name + " as UploadAttachmentsProgressViewModel type.");
                var model = IoC.Get<AutomaticUploadErrorViewModel>();
                var result = this.ShowExtendedDialog(this.ConfigureOptions(ex), model);
                this.DisableAutomaticUpload(result);
                await this.TryCloseAsync(false);
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);

            // Only a real close clears the mail item and cancels the token. Cancelling makes a
            // running upload end with a TaskCanceledException that OnViewLoaded skips.
            if (close)
            {
                this.OutlookMailItem = null;
                this.CancellationTokenSource.Cancel();
            }

            // Unsubscribing happens on every deactivation; OnActivateAsync subscribes again on the
            // next activation.
            this.events.Unsubscribe(this);
        }

        /// <summary>
        /// Forwards a stored login error from SharedData to the aggregator, setting CloseDialog so
        /// the handler does the closing. When there is no error message or no handler, the close
        /// request is made here directly instead.
        /// </summary>
        private void PublishLoginNotificationMessageEvent(bool close)
        {
            var messageFromSharedData = IoC.Get<SharedData>()?.LoginNotificationMessage;
            if (messageFromSharedData != null)
            {
                if (messageFromSharedData.IsErrorNotification())
                {
                    if (this.events.HandlerExistsFor(typeof(LoginNotificationMessage)))
                    {
                        messageFromSharedData.CloseDialog = close;
                        Log.Debug("Publishing login error message " + messageFromSharedData.ErrorCode);
                        this.events.PublishOnUIThreadAsync(messageFromSharedData);
                        return;
                    }
                    else
                    {
                        Log.Error("No handler for LoginNotificationMessage is registered. " +
                            "Application should handle LoginNotificationMessage to correctly notify about an error when user was unable to log in.");
                    }
                }
            }
            if (close)
            {
                this.TryCloseAsync(false);
            }
        }

        /// <summary>
        /// Builds a LoginNotificationMessage from an exception. A ClientApiException supplies its
        /// error code and a localized message; any other exception supplies its HResult as text and
        /// its raw message. A null exception yields a message with no code or text, and
        /// IsInteractiveLogin is copied from the login message kept in SharedData, if there is one.
        /// </summary>
        private void PublishNotificationMessageEvent(Exception exception, bool close = false)
        {
            var notificationMessage = new LoginNotificationMessage()
            {
                CloseDialog = close
            };

            if (exception != null)
            {
                // Handle ClientApiException to get error code and error message
                var apiException = exception as ClientApiException;
                if (apiException != null)
                {
                    Log.Trace(exception, "ClientApi exception is being published.");
                    notificationMessage.ErrorCode = apiException.ErrorCode;
                    notificationMessage.Message = apiException.GetUserFriendlyMessage(this.LocalizedStrings);
                }
                else
                {
                    notificationMessage.ErrorCode = exception.HResult.ToString();
                    notificationMessage.Message = exception.Message;
                    Log.Trace(exception, "Base exception is being published and there is no support for localizations.");
                }
            }

            var messageFromSharedData = IoC.Get<SharedData>()?.LoginNotificationMessage;
            if (messageFromSharedData != null)
            {
                notificationMessage.IsInteractiveLogin = messageFromSharedData.IsInteractiveLogin;
            }

            this.PublishNotificationMessageEvent(notificationMessage);
        }

        /// <summary>
        /// Publishes only when some handler is subscribed; otherwise the message is dropped and the
        /// gap is logged as an error.
        /// </summary>
        private void PublishNotificationMessageEvent(LoginNotificationMessage message)
        {
            if (this.events.HandlerExistsFor(typeof(LoginNotificationMessage)))
            {
                Log.Debug("Publishing login notification message (" + message.ErrorCode + "): " + message.Message);
                this.events.PublishOnUIThreadAsync(message);
            }
            else
            {
                Log.Error("No handler for LoginNotificationMessage is subscribed. " +
                    "Application should handle LoginNotificationMessage to correctly notify about an error.");
            }
        }

        /// <summary>
        /// Writes the disabled setting only when the dialog returned a non-empty result, the
        /// don't-show-again box was ticked, and the user pressed Ok or Yes.
        /// </summary>
        private void DisableAutomaticUpload(ExtendedDialogResult result)
        {
            if (result != ExtendedDialogResult.Empty)
            {
                if (result.CheckBoxValue == true)
                {
                    if (result.Result == DialogSimpleResult.Ok || result.Result == DialogSimpleResult.Yes)
                    {
                        var config = IoC.Get<OutlookPluginConfiguration>();
                        // The option is stored as the enum's integer value in text form.
                        config.SaveConfigurationData("IsAutoUploadEnabled", Convert.ToInt32(AutomaticUploadOption.Disabled).ToString());
                        Log.Info("User disabled Automatic Attachment Upload.");
                    }
                }
            }
        }

        /// <summary>
        /// Both error dialogs share the same localized frame and icon; only the extended
        /// description carries the specific error text.
        /// </summary>
        private ExtendedDialogOptions ConfigureOptions(string errorMessage)
        {
            return new ExtendedDialogOptions()
            {
                CheckBoxContent = this.LocalizedStrings.AutomaticUploadErrorView_CheckBox_DontShowAgain_Content,
                MainDescription = this.LocalizedStrings.AutomaticUploadErrorView_MainDescription_Content,
                FooterDescription = this.LocalizedStrings.AutomaticUploadErrorView_FooterDescription_Content,
                ExtendedDescription = errorMessage,
                SystemIcon = System.Drawing.SystemIcons.Error,
            };
        }

        /// <summary>
        /// A ClientApiException is described through its error code; any other exception's message
        /// is wrapped in the failed-to-show-window text.
        /// </summary>
        private ExtendedDialogOptions ConfigureOptions(Exception ex)
        {
            var apiException = ex as ClientApiException;
            string errorMessage = apiException == null
                ? this.LocalizedStrings.BaseView_Error_FailedToShowWindow_Description_Format(ex.Message)
                : ClientApiErrorCode.GetUserFriendlyMessage(apiException.ErrorCode, this.LocalizedStrings);

            return ConfigureOptions(errorMessage);
        }

        /// <summary>
        /// Clearing Height and Width lets SizeToContent size the window from its content, with 380
        /// by 140 as the lower bound and resizing turned off.
        /// </summary>
        private ExtendedDialogResult ShowExtendedDialog(ExtendedDialogOptions options, BaseDialogViewModel model)
        {
            var settings = WpfHelpers.GetDefaultWindowSettings(this.BrandingImages);
            settings.MinHeight = 140;
            settings.MinWidth = 380;
            settings.Height = null;
            settings.Width = null;
            settings.ResizeMode = ResizeMode.NoResize;
            settings.SizeToContent = SizeToContent.WidthAndHeight;
            settings.WindowStyle = WindowStyle.SingleBorderWindow;

            model.Initialize(options);
            IoC.Get<IWindowManager>().ShowDialogAsync(model, settings: settings.ToDictionary());
            return model.Result;
        }

        /// <summary>
        /// Uploads one attachment and returns the server's FileInfo, or null when the upload failed
        /// or no result callback ran. Failures are not thrown: the message is kept in ErrorMessage
        /// for the caller's log, and the temporary copy is deleted in every case.
        /// </summary>
        private async Task<FileInfo> UploadAttachmentAsync(
            CalrofenClientApiService clientApiService,
            string folderName,
            string fileName,
            int attachmentIndex,
            int attachmentsCount,
            bool createIndexedFolder,
            IAttachment attachment)
        {
            FileInfo uploadedFileInfo = null;
            Log.Trace("Uploading file to default folder.");

            this.UploadFileName = fileName;
            this.DestinationFolderName = folderName;
            string fileTemporaryPath = null;
            try
            {
                this.UploadProgressText = FormatPercent(0);
                // The attachment is saved to disk first because the upload reads from a file
                // stream.
                fileTemporaryPath = this.SaveAttachmentToTemp(attachment);
                using (var fileStream = File.OpenRead(fileTemporaryPath))
                {
                    Log.Trace(string.Format(@"Starting attachment upload. Filename={0}, FileTemporaryPath={1}, Size={2} ({3} bytes), default Outlook Attachments folder", fileName, fileTemporaryPath, fileStream.Length.ToReadableBytesStringInvariant(), fileStream.Length));
                    // Progress<T> posts its callbacks to the synchronization context captured when
                    // it is created. Without a known total, only the percent text changes. With a
                    // total, the bar gets the fraction; for example, 524288 of 2097152 bytes gives
                    // a value of 0.25.
                    var progress = new Progress<HttpProgressEventArgs>(args =>
                    {
                        try
                        {
                            if (!args.TotalBytes.HasValue)
                            {
                                this.UploadProgressText = FormatPercent(args.ProgressPercentage);
                            }
                            else
                            {
                                this.UploadProgressText = FormatPercent(args.ProgressPercentage) + " (" + args.BytesTransferred.ToReadableBytesString() + "/" + args.TotalBytes.Value.ToReadableBytesString() + ")";
                                this.UploadProgressValue = (double)args.BytesTransferred / args.TotalBytes.Value;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors while updating the display are only traced, so they cannot
                            // break the upload.
                            Log.Trace(ex, "Progressbar exception: ");
                        }
                    });

                    // Combines the localized label with the 1-based position and the total; for
                    // example, the second of five files gets the label followed by "2 / 5".
                    var progressBarMessage = $"{this.LocalizedStrings.UploadAttachmentsProgressView_FileUpload_Progress} {attachmentIndex} / {attachmentsCount}";

                    await clientApiService.UploadAttachmentAsync(
                        progressBarMessage,
                        fileName,
                        folderName,
                        createIndexedFolder,
                        fileStream,
                        progress,
                        uploadFileResult =>
                        {
                            // The only place the result is taken; if the service never calls back,
                            // the method returns null.
                            uploadedFileInfo = uploadFileResult.FileInfo;
                        }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Log.Trace(ex, "Failed to upload file. Exception: ");
                var apiException = ex as ClientApiException;
                this.ErrorMessage = apiException != null
                    ? apiException.GetUserFriendlyMessage(this.LocalizedStrings)
                    : ex.Message;
            }
            finally
            {
                FileHelper.DeleteSilent(fileTemporaryPath);
            }

            return uploadedFileInfo;
        }

        private string SaveAttachmentToTemp(IAttachment attachment)
        {
            // GetTempFileName creates an empty file with a unique name, which SaveAsFile then
            // writes the attachment into.
            var tempPath = Path.GetTempFileName();
            attachment.SaveAsFile(tempPath);
            return tempPath;
        }

        private async Task UploadAttachmentsAsync()
        {
            // One service instance serves every attachment and its link, and it shares this
            // window's cancellation source.
            var clientApiService = new CalrofenClientApiService(this.LocalizedStrings, this.CancellationTokenSource);

            // Progress text from the service is shown through ErrorMessage.
            clientApiService.OnProgress(message =>
            {
                this.ErrorMessage = message;
            });
            // On a service error, the window shows a ClientApiException's localized message, or
            // the no-response text for any other exception. The exception is then published as a
            // notification.
            clientApiService.OnError((message, ex) =>
            {
                Log.Error(ex, string.Format("Failed to upload attachment. IsClientApiException:{0} Message:{1}", ex is ClientApiException, message));
                var apiException = ex as ClientApiException;
                this.ErrorMessage = apiException != null
                                        ? apiException.GetUserFriendlyMessage(this.LocalizedStrings)
                                        : this.LocalizedStrings.UploadAttachmentsProgressView_FileUpload_Error_NoResponseFromServer;
                var errorMessage = this.LocalizedStrings.UploadAttachmentsProgressView_ErrorMessage_Description_Format(this.ErrorMessage);

                var options = this.ConfigureOptions(errorMessage);
                options.TitleName = this.LocalizedStrings.UploadAttachmentsProgressView_ErrorMessage_Title;
                this.PublishNotificationMessageEvent(ex);
            });
            clientApiService.OnAuthentication(isAuthenticated =>
            {
                this.IsUserAuthenticated = isAuthenticated;
            });

            if (this.PublicLinkParameters == null)
            {
                var createPublicLinkViewModel = IoC.Get<SettingsPublicLinkViewModel>();
                this.PublicLinkParameters = createPublicLinkViewModel.GetEnableLinkParameters();
            }

            var attachmentsCount = this.Attachments.Count();
            var attachmentIndex = 0;
            foreach (var attachment in this.Attachments)
            {
                attachmentIndex += 1;
                Log.Trace($"Task has been started. File {attachment.FileName}, Index {attachment.Index}, Position {attachment.Position} is uploading to {this.OutlookMailItem.Subject} folder.");
                // Only the first upload asks for an indexed folder; for example, with three
                // attachments, positions 1, 2 and 3 pass true, false and false.
                var createIndexedFolder = attachmentIndex == 1;
                var uploadedFileInfo = await this.UploadAttachmentAsync(clientApiService, this.OutlookMailItem.Subject, attachment.FileName, attachmentIndex, attachmentsCount, createIndexedFolder, attachment);

                // Checked before the result, so an authentication failure ends the run through the
                // login notification with a close request, even when the upload also returned
                // null.
                if (!this.IsUserAuthenticated)
                {
                    this.PublishLoginNotificationMessageEvent(true);
                    Log.Info("User is not authenticated. Closing dialog.");
                    return;
                }

                // A failed upload stops the whole run. Files already uploaded stay in
                // UploadedFiles, and the window closes with a false result.
                if (uploadedFileInfo == null)
                {
                    Log.Error("UploadedFileInfo attribute is null. " + this.ErrorMessage);

                    await this.TryCloseAsync(false);
                    return;
                }

                this.UploadedFiles.Add(uploadedFileInfo);

                this.ErrorMessage = this.LocalizedStrings.UploadAttachmentsProgressView_FileUpload_Done;

                Log.Trace("Attachment uploaded, creating new Public Link. New FileId={0}", uploadedFileInfo.FileId);
                // The link is requested right after each upload, before the next attachment
                // starts.
                await this.EnablePublicLink(clientApiService, uploadedFileInfo, this.PublicLinkParameters, this.CancellationTokenSource);

                Log.Trace("Task completed. File " + uploadedFileInfo.Name + " was uploaded to " + this.OutlookMailItem.Subject + " folder.");
            }

            // Reached only when every attachment was uploaded; closing with true reports success.
            await this.TryCloseAsync(true);
        }

        /// <summary>
        /// Points the shared parameters at this file, asks the service to enable the link, and
        /// stores the returned link on the given FileInfo.
        /// </summary>
        private async Task EnablePublicLink(CalrofenClientApiService clientApiService, FileInfo fileInfo, PublicLinkParameters publicLinkParameters, CancellationTokenSource tokenSource)
        {

            if (fileInfo == null)
            {
                Log.Error("Cannot create public link from uploaded file info because it is null.");
                return;
            }

            Log.Trace($"Task EnablePublicLink has been started. File {fileInfo.FileId}.");

            // The parameters object is reused for every file, so this overwrite is what targets
            // the current file.
            publicLinkParameters.FileId = fileInfo.FileId;
            await clientApiService.LinkEnableAsync(
                this.LocalizedStrings.PublicLinkSettingsView_LinkEnable_Progress,
                publicLinkParameters,
                publicLink =>
                {
                    // The link is stored on the same FileInfo instance already added to
                    // UploadedFiles; its FileLink is the address inserted into the mail.
                    fileInfo.PublicLink = publicLink;
                    fileInfo.FileLink = publicLink?.FileLink;
                    fileInfo.IsPublicLink = true;
                });

            Log.Trace($"Task EnablePublicLink completed. File {fileInfo.Name} has enabled public link: {fileInfo.PublicLink} folder.");
        }

    }
}
