using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using Calrofen.OutlookPlugin.Integration;

namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// Runs CalrofenClientApi commands for the view models on the cached session. Each command
    /// first reports whether a session exists (signing in automatically when none is cached), then
    /// its progress text, then hands the result to its callback. Failures go to the error callback
    /// and are not thrown, except cancellations and time-outs (TaskCanceledException).
    /// </summary>
    public class CalrofenClientApiService
    {
        private static readonly Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private readonly LocalizedStrings strings;
        private readonly CancellationTokenSource cancellationTokenSource;
        private Action<string> progressHandler;
        private Action<string, Exception> errorHandler;
        private Action<bool> authenticationHandler;

        public CalrofenClientApiService(LocalizedStrings strings, CancellationTokenSource cancellationTokenSource)
        {
            this.strings = strings;
            this.cancellationTokenSource = cancellationTokenSource;
        }

        /// <summary>
        /// Receives the progress text of each command as it starts.
        /// </summary>
        public void OnProgress(Action<string> handler)
        {
            progressHandler = handler;
        }

        /// <summary>
        /// Receives the user-friendly message and the exception of a failed command.
        /// </summary>
        public void OnError(Action<string, Exception> handler)
        {
            errorHandler = handler;
        }

        /// <summary>
        /// Receives, before each command, whether a session exists; false skips the command.
        /// </summary>
        public void OnAuthentication(Action<bool> handler)
        {
            authenticationHandler = handler;
        }

        public Task ProjectListAsync(string progressMessage, Action<IEnumerable<FileInfo>> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.ProjectListAsync(token), onSuccess);
        }

        public Task FileListAsync(string progressMessage, long folderId, Action<IEnumerable<FileInfo>> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.FileListAsync(folderId, token), onSuccess);
        }

        public Task FileInfoAsync(string progressMessage, long fileId, Action<FileInfo> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.FileInfoAsync(fileId, token), onSuccess);
        }

        public Task FileDataAsync(string progressMessage, long fileId, IProgress<HttpProgressEventArgs> progress, Action<Stream> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.FileDataAsync(fileId, progress, token), onSuccess);
        }

        public Task LinkEnableAsync(string progressMessage, PublicLinkParameters parameters, Action<PublicLinkInfo> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.LinkEnableAsync(parameters, token), onSuccess);
        }

        public Task LinkModifyAsync(string progressMessage, PublicLinkModifyParameters parameters, Action<PublicLinkInfo> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.LinkModifyAsync(parameters, token), onSuccess);
        }

        public Task LinkListAsync(string progressMessage, long fileId, Action<IEnumerable<PublicLinkInfo>> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.LinkListAsync(fileId, token), onSuccess);
        }

        public Task UploadFileAsync(string progressMessage, string fileName, long folderId, UploadConflictOption uploadConflict, Stream fileStream, IProgress<HttpProgressEventArgs> progress, Action<UploadFileResult> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.UploadFileAsync(fileName, folderId, uploadConflict, fileStream, progress, token), onSuccess);
        }

        public Task UploadAttachmentAsync(string progressMessage, string fileName, string folderName, bool createIndexedFolder, Stream fileStream, IProgress<HttpProgressEventArgs> progress, Action<UploadFileResult> onSuccess)
        {
            return ExecuteAsync(progressMessage, (api, token) => api.UploadAttachmentAsync(fileName, folderName, createIndexedFolder, fileStream, progress, token), onSuccess);
        }

        /// <summary>
        /// Downloads a URL relative to the session's server, such as a thumbnail. Unlike the other
        /// commands, failures are thrown; without a session the result is null.
        /// </summary>
        public async Task<Stream> DownloadUriContentAsync(string relativeUrl)
        {
            var api = await CreateClientApiAsync().ConfigureAwait(false);
            return api == null ? null : await api.DownloadUriContentAsync(relativeUrl, cancellationTokenSource.Token).ConfigureAwait(false);
        }

        private async Task ExecuteAsync<T>(string progressMessage, Func<CalrofenClientApi, CancellationToken, Task<T>> command, Action<T> onSuccess)
        {
            var api = await CreateClientApiAsync().ConfigureAwait(false);
            if (api == null)
            {
                return;
            }

            progressHandler?.Invoke(progressMessage);
            T result;
            try
            {
                result = await command(api, cancellationTokenSource.Token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Client API command failed.");
                errorHandler?.Invoke(ex is ClientApiException apiException ? apiException.GetUserFriendlyMessage(strings) : ex.Message, ex);
                return;
            }

            onSuccess(result);
        }

        /// <summary>
        /// A client on the cached session; when none is cached the automatic login runs once. The
        /// authentication callback learns the outcome, and null means no session.
        /// </summary>
        private async Task<CalrofenClientApi> CreateClientApiAsync()
        {
            var loginProviders = IoC.Get<LoginProviders>();
            var session = loginProviders.GetCachedSessionInfo();
            if (session == null)
            {
                Log.Info("No session is cached. Trying to log in automatically.");
                await loginProviders.AutoLoginAsync(new Progress<string>(), cancellationTokenSource.Token).ConfigureAwait(false);
                session = loginProviders.GetCachedSessionInfo();
            }

            authenticationHandler?.Invoke(session != null);
            return session == null ? null : new CalrofenClientApi
            {
                BaseUrl = session.ServerAddress,
                SessionId = session.SessionId,
                Strings = strings
            };
        }
    }
}
