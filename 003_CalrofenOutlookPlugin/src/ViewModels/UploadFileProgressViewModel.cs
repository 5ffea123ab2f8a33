/*
 * Uploads one local file to a destination folder while showing percentage and byte progress. It
 * closes with true and the resulting FileInfo in UploadedFileInfo, or with false after a cancelled
 * login or a name conflict. InitializeModel supplies the path, folder and conflict option.
 * Activation derives the display names and starts the upload without awaiting it. The public
 * UploadFileAsync wires the client API service's error, progress and authentication callbacks into
 * this view model's state, and the private overload opens the file, reports HTTP progress and
 * captures the service's result. Deactivation cancels the token source shared with the service.
 */
using Autofac;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using System;
using System.Globalization;
using System.IO;
using System.Net.Http.Handlers;
using System.Threading;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class UploadFileProgressViewModel : BaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// One source per instance; after deactivation cancels it, it stays cancelled for any later
        /// upload by this instance.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;

        public CancellationTokenSource CancellationTokenSource
        {
            get { return cancellationTokenSource; }
        }

        public string FileFullPath { get; set; }
        public FileInfo DestinationFolder { get; set; }
        public FileInfo UploadedFileInfo { get; set; }

        private string uploadFileName;
        public string UploadFileName
        {
            get { return uploadFileName; }
            set
            {
                if (value == uploadFileName) return;
                uploadFileName = value;
                NotifyOfPropertyChange(() => UploadFileName);
            }
        }

        private string destinationFolderName;

        public string DestinationFolderName
        {
            get { return destinationFolderName; }
            set
            {
                if (value == destinationFolderName) return;

                destinationFolderName = value;
                NotifyOfPropertyChange(() => DestinationFolderName);
            }
        }

        /// <summary>
        /// Fraction from 0 to 1 of the bytes sent; it is set only when the total size is known.
        /// </summary>
        private double uploadProgressValue;
        public double UploadProgressValue
        {
            get { return uploadProgressValue; }
            set
            {
                // Skips the notification when the value is unchanged; with double.Epsilon this is
                // in effect an exact comparison.
                if (Math.Abs(value - uploadProgressValue) < double.Epsilon)
                {
                    return;
                }

                uploadProgressValue = value;
                NotifyOfPropertyChange(() => UploadProgressValue);
            }
        }

        private string uploadProgressText;
        public string UploadProgressText
        {
            get { return uploadProgressText; }
            set
            {
                if (value == uploadProgressText) return;
                uploadProgressText = value;
                NotifyOfPropertyChange(() => UploadProgressText);
            }
        }

        /// <summary>
        /// Set by the service's authentication callback, and forced to true when the local file
        /// cannot be opened, so that failure is not handled as a cancelled login.
        /// </summary>
        public bool IsUserAuthenticated { get; set; }
        /// <summary>
        /// The error callback switches this to Ask when the server reports a name conflict;
        /// UploadFileAsync then treats a null result as a conflict and closes.
        /// </summary>
        public UploadConflictOption UploadConflict { get; set; }

        public UploadFileProgressViewModel(IViewModelComposite composite) : base(composite)
        {
            cancellationTokenSource = new CancellationTokenSource();
        }

        public void InitializeModel(string fullFilename, FileInfo destinationFolder, UploadConflictOption uploadConflict)
        {
            FileFullPath = fullFilename;
            DestinationFolder = destinationFolder;
            UploadConflict = uploadConflict;
        }

        /// <summary>
        /// Takes a value in percent (0 to 100) and formats it with no decimals in the current UI
        /// culture; for example, 42.6 becomes 0.426 and prints as 43 with the culture's percent
        /// sign.
        /// </summary>
        internal static string FormatPercent(double value)
        {
            // Culture number formats are shared and often read-only, so a clone is changed
            // instead of the shared instance.
            var numberFormat = (NumberFormatInfo)CultureInfo.CurrentUICulture.NumberFormat.Clone();

            numberFormat.PercentDecimalDigits = 0;

            // [ 0..1 ] * 100 (percent) * 1.0E-2 ("P" percent format factor)
            return (value / 100.0).ToString("P", numberFormat);
        }

        protected override async System.Threading.Tasks.Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            DisplayName = LocalizedStrings.BaseView_AttachLink_Title;
            // Shows zero percent until the first progress report arrives.
            UploadProgressText = FormatPercent(0);

            // The file name part of the path is used both for display and as the name sent to the
            // server.
            UploadFileName = Path.GetFileName(FileFullPath);
            DestinationFolderName = DestinationFolder.Name;

            // Not awaited, so activation completes while the upload runs; the upload then closes
            // the window itself.
            UploadFileAsync();
        }

        protected override async System.Threading.Tasks.Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Cancels after base deactivation, which signals the running upload when the window
            // closes or deactivates.
            CancellationTokenSource.Cancel();
        }

        public async System.Threading.Tasks.Task UploadFileAsync()
        {
            var clientApiService = new CalrofenClientApiService(LocalizedStrings, CancellationTokenSource);
            clientApiService.OnProgress(message => { ErrorMessage = message; });
            // A fileUploadConflict error is only logged and recorded: UploadConflict becomes Ask,
            // UploadedFileInfo becomes null, and ErrorMessage is left as it was. Other errors set
            // a user-facing message.
            clientApiService.OnError((message, ex) =>
            {
                Log.Error(ex, $"Failed to upload attachment. IsClientApiException:{ex is ClientApiException} Message:{message}");

                var clientApiException = ex as ClientApiException;
                if (clientApiException?.ErrorCode == "fileUploadConflict")
                {
                    Log.Trace("Uploaded file already exists. Showing an upload conflict dialog to make a choise. Conflicted file name=" + clientApiException?.ErrorParameters);
                    UploadConflict = UploadConflictOption.Ask;
                    UploadedFileInfo = null;
                    return;
                }

                ErrorMessage = clientApiException != null ? clientApiException.GetUserFriendlyMessage(LocalizedStrings) : LocalizedStrings.UploadFileProgressView_FileUpload_Error_NoResponseFromServer;
            });

            clientApiService.OnAuthentication(isAuthenticated => { IsUserAuthenticated = isAuthenticated; });

            // Reads the name set during activation, so this must run after OnActivateAsync.
            var fileName = UploadFileName;
            var folderId = DestinationFolder.FileId;
            var uploadFileResult = await UploadFileAsync(clientApiService, fileName, folderId, UploadConflict);

            // Checked first: the flag stays false unless the authentication callback reports
            // success or the file failed to open, and in that case the login error is raised and
            // the window closes with false.
            if (!IsUserAuthenticated)
            {
                Log.Info("User has closed authentication dialog. Closing dialog.");
                TryThrowLoginError();
                await TryCloseAsync(false);
                return;
            }

            // A null result with Ask is treated as a conflict and closes with false; a caller that
            // passed Ask from the start lands here on any failed upload too.
            if (UploadConflict == UploadConflictOption.Ask && uploadFileResult == null)
            {
                Log.Info("Uploaded file already exists. File name=" + fileName);
                await TryCloseAsync(false);
                return;
            }

            // Any other failure leaves the window open, with ErrorMessage showing the reason.
            if (uploadFileResult == null)
            {
                Log.Error("UploadedFileInfo attribute is null. " + ErrorMessage);
                return;
            }

            ErrorMessage = LocalizedStrings.UploadFileProgressView_FileUpload_Done;
            Log.Trace($"File uploaded, creating new Public Link. New FileId={uploadFileResult.FileId}");

            // Stored before the window closes with true, so the owner can read the new file
            // afterwards.
            UploadedFileInfo = uploadFileResult;
            await TryCloseAsync(true);
        }

        public void CloseWindow()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Returns the FileInfo delivered by the service's success callback, or null on any
        /// failure; exceptions are caught and turned into ErrorMessage instead of propagating.
        /// </summary>
        private async System.Threading.Tasks.Task<FileInfo> UploadFileAsync(CalrofenClientApiService clientApiService, string fileName, long folderId, UploadConflictOption uploadConflict)
        {
            Log.Info($"UploadFileAsync. Filename={fileName}, TargetFolder={folderId}");

            FileInfo uploadedFileInfo = null;
            try
            {
                // The stream is disposed when the upload call finishes or throws.
                using (var fileStream = File.OpenRead(FileFullPath))
                {
                    Log.Info($"Starting file upload. Filename={fileName}, Size={fileStream.Length.ToReadableBytesStringInvariant()} ({fileStream.Length} bytes), TargetFolder={folderId}");

                    // Progress<T> posts callbacks to the synchronization context captured when it
                    // is created, so property changes reach the UI thread when the object is
                    // created there.
                    var httpProgress = new Progress<HttpProgressEventArgs>(args =>
                    {
                        try
                        {
                            // Without a known total, only the text is updated and the bar value
                            // stays as it is.
                            if (args.TotalBytes == null) // Streamed=true
                            {
                                UploadProgressText = FormatPercent(args.ProgressPercentage);
                            }
                            else
                            {
                                // The percent text is followed by the transferred and total
                                // readable sizes; the bar value is transferred divided by total,
                                // for example 5,242,880 / 10,485,760 = 0.5.
                                var formattedText = FormatPercent(args.ProgressPercentage) + " (" + args.BytesTransferred.ToReadableBytesString() + "/" +
                                                    ((long)args.TotalBytes).ToReadableBytesString() + ")";

                                UploadProgressText = formattedText;
                                UploadProgressValue = (double)args.BytesTransferred / (double)args.TotalBytes;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Formatting errors in the progress callback are logged at trace level
                            // and ignored, so they do not stop the upload.
                            Log.Trace(ex, "Progressbar exception: ");
                        }
                    });

                    // Falls back to an empty message when the localized string is null.
                    var progressMessage = LocalizedStrings.UploadFileProgressView_FileUpload_Progress ?? "";
                    await clientApiService.UploadFileAsync(progressMessage, fileName, folderId, uploadConflict, fileStream, httpProgress, uploadFileResult =>
                    {
                        uploadedFileInfo = uploadFileResult.FileInfo;
                    });
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Open failures report the path; setting IsUserAuthenticated keeps the caller from
                // treating this failure as a cancelled login.
                Log.Error(ex, "Failed to open file to upload. Exception: ");
                ErrorMessage = LocalizedStrings.UploadFileProgressView_FileUpload_Error_FailedToOpenFile_Format(FileFullPath);
                IsUserAuthenticated = true;
            }
            catch (Exception ex)
            {
                // Any other exception, including ones from the service call, becomes ErrorMessage:
                // the friendly text for a ClientApiException, the raw message otherwise.
                Log.Error(ex, "Failed to upload file. Exception: ");
                var clientApiException = ex as ClientApiException;
                ErrorMessage = clientApiException != null ? clientApiException.GetUserFriendlyMessage(LocalizedStrings) : ex.Message;
            }

            Log.Info($"UploadFileAsync done. Filename={fileName}, TargetFolder={folderId}");

            return uploadedFileInfo;
        }
    }
}
