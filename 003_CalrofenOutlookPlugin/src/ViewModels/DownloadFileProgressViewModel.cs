/*
 * Shows a progress dialog while one file's content downloads. When the view loads,
 * DownloadFileAsync attaches callbacks to a client API service and turns HTTP progress into a
 * percentage text and a 0 to 1 bar value. It stores the returned stream in FileContent, then
 * closes with true when a stream arrived and false otherwise. DownloadFileInfo must be set before
 * the view loads. Closing the window cancels the shared token source, which the service also uses.
 * The view model is subscribed to the event aggregator only while it is active.
 */
using Caliburn.Micro;
using Newtonsoft.Json;
using NLog;
using Calrofen.OutlookPlugin.ClientApi;
using Calrofen.OutlookPlugin.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace Calrofen.OutlookPlugin.ViewModels
{
    public class DownloadFileProgressViewModel : BaseViewModel
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Given to the service client and cancelled on close. It is never recreated, so one
        /// instance serves a single download.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly IEventAggregator events;
        private string downloadFileName;
        private double downloadProgressValue;
        private string downloadProgressText;

        public DownloadFileProgressViewModel(IViewModelComposite composite, IEventAggregator eventAggregator) : base(composite)
        {
            events = eventAggregator;
            cancellationTokenSource = new CancellationTokenSource();
        }

        public CancellationTokenSource CancellationTokenSource => cancellationTokenSource;
        /// <summary>
        /// Must be set before the view loads, because DownloadFileAsync reads its FileId.
        /// </summary>
        public FileInfo DownloadFileInfo { get; set; }
        /// <summary>
        /// Filled by the download callback. Null after the download makes the dialog close with
        /// false.
        /// </summary>
        public Stream FileContent { get; set; }

        public string DownloadFileName
        {
            get => downloadFileName;
            set
            {
                if (value == downloadFileName)
                {
                    return;
                }

                downloadFileName = value;
                NotifyOfPropertyChange(() => DownloadFileName);
            }
        }

        public double DownloadProgressValue
        {
            get => downloadProgressValue;
            set
            {
                // Because double.Epsilon is the smallest positive double, this skips the update
                // only when the new value exactly equals the old one.
                if (Math.Abs(value - downloadProgressValue) < double.Epsilon)
                {
                    return;
                }

                downloadProgressValue = value;
                NotifyOfPropertyChange(() => DownloadProgressValue);
            }
        }

        public string DownloadProgressText
        {
            get => downloadProgressText;
            set
            {
                if (value == downloadProgressText)
                {
                    return;
                }

                downloadProgressText = value;
                NotifyOfPropertyChange(() => DownloadProgressText);
            }
        }

        /// <summary>
        /// Set from the service's authentication callback in DownloadFileAsync.
        /// </summary>
        public bool IsUserAuthenticated { get; set; }

        public void CloseWindow()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Takes a percentage from 0 to 100 and rounds it to whole percents. PercentDecimalDigits
        /// is set on a copy of the culture's format object, which is shared and can be read-only.
        /// </summary>
        internal static string FormatPercent(double value)
        {
            var formatInfo = (NumberFormatInfo) CultureInfo.CurrentUICulture.NumberFormat.Clone();
            formatInfo.PercentDecimalDigits = 0;
            // Dividing by 100 gives the fraction that "P" expects. For example, 42.6 becomes 0.426
            // and is shown as 43 with the culture's percent sign.
            return (value / 100d).ToString("P", formatInfo);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Paired with the Unsubscribe in OnDeactivateAsync, so each reactivation subscribes
            // again.
            events.SubscribeOnPublishedThread(this);
            DisplayName = LocalizedStrings.DownloadFileProgressView_Title;
            // Shows zero percent before the first progress report arrives.
            DownloadProgressText = FormatPercent(0);
        }

        /// <summary>
        /// The download starts only once the view is loaded, so the progress bindings exist when
        /// reports arrive.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            try
            {
                await DownloadFileAsync();
            }
            catch (TaskCanceledException) when (CancellationTokenSource.IsCancellationRequested)
            {
                // Any other cancellation, such as a timeout, is shown and closes the window below.
                Log.Trace("User cancelled execution.");
            }
            catch (Exception ex)
            {
                // Any other failure is logged, shown in a message box, and then closes the window
                // with false. ClientApiException gets its localized, user-friendly text.
                Log.Error(ex, $"Failed to initialize window {GetType().Name} as {nameof(DownloadFileProgressViewModel)} type.");
                ErrorMessage = ex is ClientApiException apiEx ? apiEx.GetUserFriendlyMessage(LocalizedStrings) : ex.Message;
                MessageBox.Show(LocalizedStrings.PublicLinkSettingsView_ErrorMessage_Description_Format(ErrorMessage),
                    LocalizedStrings.BaseView_AttachLink_Title);
                await TryCloseAsync(false);
            }
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Only a real close cancels the download. A deactivation without close leaves it
            // running.
            if (close)
            {
                CancellationTokenSource.Cancel();
            }
            events.Unsubscribe(this);
        }

        private async Task DownloadFileAsync()
        {
            // Receives the same token source, so closing the dialog also cancels the service's
            // work.
            var serviceClient = new CalrofenClientApiService(LocalizedStrings, CancellationTokenSource);
            serviceClient.OnProgress(message =>
            {
                // Status messages from the service are written into ErrorMessage, so the error
                // field also shows progress text.
                ErrorMessage = message;
            });
            // Does not close the dialog. Closing follows from the FileContent check after the call
            // returns.
            serviceClient.OnError((message, ex) =>
            {
                Log.Error(ex, "Failed to download selected file.");
                ErrorMessage = ex is ClientApiException apiEx ? apiEx.GetUserFriendlyMessage(LocalizedStrings) : message;
                MessageBox.Show(LocalizedStrings.DownloadFileProgressView_ErrorMessage_Description_Format(ErrorMessage),
                    LocalizedStrings.DownloadFileProgressView_ErrorMessage_Title);
            });
            serviceClient.OnAuthentication(isAuthenticated =>
            {
                IsUserAuthenticated = isAuthenticated;
            });
            // Progress<T> posts reports to the synchronization context captured here, so called
            // from the UI thread, the bound properties update on that thread.
            var progress = new Progress<HttpProgressEventArgs>(args =>
            {
                try
                {
                    if (!args.TotalBytes.HasValue)
                    {
                        // With an unknown total, only the percentage text changes and the bar
                        // stays where it is.
                        DownloadProgressText = FormatPercent(args.ProgressPercentage);
                        return;
                    }

                    var captionText = FormatPercent(args.ProgressPercentage) +
                                      " (" + StringHelpers.ToReadableBytesString(args.BytesTransferred) + "/" +
                                      StringHelpers.ToReadableBytesString(args.TotalBytes.Value) + ")";
                    DownloadProgressText = captionText;
                    // For example, 1048576 of 2097152 bytes gives a bar value of 0.5, while the
                    // text uses the 0 to 100 ProgressPercentage, such as 50.
                    DownloadProgressValue = (double) args.BytesTransferred / args.TotalBytes.Value;
                }
                catch (Exception ex)
                {
                    // A failed progress update is traced and ignored, so it cannot stop the
                    // download.
                    Log.Trace(ex, "Progressbar exception: ");
                }
                
            });
            // Falls back to an empty text when the localized string is null.
            string downloadText = LocalizedStrings.DownloadFileProgressView_FileDownload_Progress ?? "";
            await serviceClient.FileDataAsync(downloadText, DownloadFileInfo.FileId, progress, downloadFileResult =>
            {
                FileContent = downloadFileResult;
            });

            if (FileContent == null)
            {
                // No stream means the download failed, was cancelled, or returned nothing, so the
                // result is false.
                await TryCloseAsync(false);
                return;
            }
            await TryCloseAsync(true);
        }
    }
}
