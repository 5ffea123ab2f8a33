/*
 * Wraps a server's client API as async methods. Each command method builds its form fields and
 * ends in the protected ExecuteClientApiCommandAsync, which POSTs to BaseUrl plus the command name
 * and retries transport failures. It then turns the JSON "result" into the requested type, or
 * turns the "error" object into a ClientApiException. Uploads and file downloads send multipart
 * content through a ProgressMessageHandler wrapped around the shared HttpMessageHandler, which
 * lets them report progress. DownloadUriContentAsync instead GETs a path under SessionUrl with its
 * own handler. Session state lives in SessionId and the shared CookieContainer, and request ids
 * come from one static counter shared by every instance.
 */
using Caliburn.Micro;
using Newtonsoft.Json.Linq;
using NLog;
using Calrofen.OutlookPlugin.Helpers;
using Calrofen.OutlookPlugin.Integration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Calrofen.OutlookPlugin.ClientApi
{
    /// <summary>
    /// Holds the server address, session id and HTTP plumbing for one connection. Every command
    /// method shares the same HttpMessageHandler and cookie jar, so one instance keeps its session
    /// across calls.
    /// </summary>
    public class CalrofenClientApi
    {
        /// <summary>
        /// Known values of the code a ClientApiException carries. Codes from the server arrive
        /// through the "errorCode" field read in ParseJsonResultToObject. ProtocolInternalErrorCode
        /// is the one this class sets itself for transport failures, bad status codes and
        /// unparsable bodies.
        /// </summary>
        public static readonly string LoginSuccessfulErrorCode = "successfullyLoggedIn";
        public static readonly string LoginIncorrectCredentialsErrorCode = "incorrectCredentials";
        public static readonly string LoginTwoFaCodeRequiredErrorCode = "twoFaCodeRequired";
        public static readonly string LoginTwoFaCodeExpiredErrorCode = "twoFaCodeExpired";
        public static readonly string LoginTwoFaCodeInvalidErrorCode = "twoFaCodeInvalid";
        public static readonly string LoginTwoFaSetupRequiredErrorCode = "twoFaSetupRequired";
        public static readonly string LoginChooseUserErrorCode = "chooseUser";
        public static readonly string LoginChooseUserAccountIsInvalid = "chooseUserAccountIsInvalid";
        public static readonly string LoginAccountExpired = "accountExpired";
        public static readonly string LoginAccountIsDisabled = "accountIsDisabled";
        public static readonly string LoginAccountIsDeactivated = "accountIsDeactivated";
        public static readonly string LoginAccountIsDeleted = "accountIsDeleted";
        public static readonly string LoginAccountIsInvalid = "accountIsInvalid";
        public static readonly string LoginAccountIsPasswordLocked = "passwordIsLocked";
        public static readonly string DeviceNotApproved = "deviceNotApproved";
        public static readonly string DeviceIsDeleted = "deviceIsDeleted";
        public static readonly string DeviceIsDisabled = "deviceIsDisabled";
        public static readonly string LoginRedirectErrorCode = "redirect";
        public static readonly string ProtocolInternalErrorCode = "protocolError";

        /// <summary>
        /// Path segment appended to the host to form BaseUrl. Every command URI is built below it,
        /// for example ".../clientapi/user:login".
        /// </summary>
        private const string ClientApi = "clientapi";
        /// <summary>
        /// Port that selects the https scheme in the constructor; any other port gets plain http.
        /// </summary>
        private const int HttpsPort = 443;
        /// <summary>
        /// Total number of attempts, counting the first one, not extra retries after it. With 3, a
        /// command fails on its third consecutive HttpRequestException.
        /// </summary>
        private const int RetryLimit = 3;

        /// <summary>
        /// Multipart field name under which uploads place the file bytes, next to the ordinary form
        /// values.
        /// </summary>
        private const string UploadFilePartDataParameterName = "partData";
        /// <summary>
        /// Name and path of the session cookie that CreateHttpClient and
        /// CreateBaseHttpClientHandler build from SessionId.
        /// </summary>
        private const string SessionCookieName = "JSESSIONID";
        private const string SessionCookiePath = "/";

        /// <summary>
        /// Sent as a request header on every POST command and on DownloadUriContentAsync GETs.
        /// </summary>
        private const string ClientApiProtocolVersionHeaderKey = "X-Native-Protocol-Version";
        private const string ClientApiProtocolVersion2FactorAuth = "109";

        /// <summary>
        /// One named logger for all instances. Request and response tracing below only does work
        /// when its level is enabled.
        /// </summary>
        private static readonly Logger Log = LogManager.GetLogger("CalrofenClientApi");

        /// <summary>
        /// Static, so command ids are unique across all instances in the process. It is only
        /// changed through Interlocked.Increment, which keeps concurrent commands from getting the
        /// same id.
        /// </summary>
        private static long RequestId = 0;
        /// <summary>
        /// Backing field for Strings, resolved lazily so construction does not need the IoC
        /// container to be ready.
        /// </summary>
        private LocalizedStrings strings;

        /// <summary>
        /// Uses a fixed default host on port 443, so it gets https and the default cookie-sharing
        /// handler.
        /// </summary>
        public CalrofenClientApi()
            : this("api.workplace.example", HttpsPort, null)
        {
        }

        /// <summary>
        /// Throws only when serverAddress is null. Port 443 yields https and any other port yields
        /// http, and a null handler is replaced with one tied to this instance's CookieContainer.
        /// </summary>
        public CalrofenClientApi(string serverAddress, int port = HttpsPort, HttpMessageHandler handler = null)
        {
            if (serverAddress == null)
            {
                throw new ArgumentNullException(
                    "serverAddress", "Argument serverAddress must provide base address of the Workplace Client API.");
            }

            var uriBuilder = new UriBuilder(
                port == HttpsPort ? Uri.UriSchemeHttps : Uri.UriSchemeHttp,
                serverAddress,
                port,
                ClientApi);
            this.BaseUrl = uriBuilder.Uri;
            this.CookieContainer = new CookieContainer();
            // Must run after CookieContainer is assigned, because the default handler attaches
            // that container and would otherwise get null.
            this.HttpMessageHandler = handler ?? this.CreateDefaultHttpClientHandler();
        }

        public Uri SessionUrl => new Uri(
            this.BaseUrl.AbsoluteUri.Remove(this.BaseUrl.AbsoluteUri.Length - this.BaseUrl.Segments.Last().Length));

        /// <summary>
        /// Read on every command through BuildCommandUri, SessionUrl and the cookie domain, so
        /// setting it redirects all later calls.
        /// </summary>
        public Uri BaseUrl { get; set; }

        /// <summary>
        /// When non-empty, it is turned into a JSESSIONID cookie on each client creation. Left null
        /// or empty, no session cookie is added by this class.
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// Handler for ordinary commands. Upload and download methods wrap it in a
        /// ProgressMessageHandler instead of replacing it, so both kinds of call share one pipeline
        /// and cookie jar.
        /// </summary>
        public HttpMessageHandler HttpMessageHandler { get; set; }

        public CookieContainer CookieContainer { get; protected internal set; }

        /// <summary>
        /// Localized message source for exception texts. It is fetched from the IoC container on
        /// first use unless a value was assigned through the setter.
        /// </summary>
        public LocalizedStrings Strings
        {
            get
            {
                if (this.strings == null)
                {
                    this.strings = IoC.Get<LocalizedStrings>();
                }

                return this.strings;
            }

            set => this.strings = value;
        }

        public Uri NormalizeRedirectUri(string redirectUri)
        {
            Uri normalizeRedirectUri = null;
            if (Uri.IsWellFormedUriString(redirectUri, UriKind.Relative))
            {
                var uriBuilder = new UriBuilder(this.BaseUrl) {Path = redirectUri};
                normalizeRedirectUri = uriBuilder.Uri;
            }
            else if (Uri.IsWellFormedUriString(redirectUri, UriKind.Absolute))
            {
                normalizeRedirectUri = new Uri(redirectUri);
            }

            return normalizeRedirectUri;
        }

        /// <summary>
        /// Throws for a null username, password or versionInfo, but userId, hwid and the one-time
        /// code are optional. The request goes out with the 30-second default timeout.
        /// </summary>
        public async Task<LoginResult> UserLoginAsync(string username, string password, string userId, string hwid, string otpTokenValue, IPluginVersionInfo versionInfo, CancellationToken cancellationToken)
        {
            if (username == null)
            {
                throw new ArgumentNullException(nameof(username));
            }

            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            if (versionInfo == null)
            {
                throw new ArgumentNullException(nameof(versionInfo));
            }

            // When userId is given, it is sent as "username" in place of the typed name, and it is
            // also added as "userid" further down.
            var parmData = new Dictionary<string, string>
            {
                {"username", string.IsNullOrWhiteSpace(userId) ? username : userId},
                {"password", password},
                {"clientType", versionInfo.ClientApiClientType},
                {"clientVersion", versionInfo.ClientApiClientVersion}
            };

            // The hardware id is added only when it is not blank.
            if (!string.IsNullOrWhiteSpace(hwid))
            {
                parmData["uid"] = hwid;
            }

            // Checked against null only, so an empty string still sends an empty "twofacode"
            // field.
            if (otpTokenValue != null)
            {
                parmData["twofacode"] = otpTokenValue;
            }

            if (!string.IsNullOrWhiteSpace(userId))
            {
                parmData["userid"] = userId;
            }

            parmData["man"] = "1";

            return await this.ExecuteClientApiCommandAsync<LoginResult>("user:login", parmData, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Overload that cannot be cancelled; it passes CancellationToken.None to the overload
        /// below.
        /// </summary>
        public async Task<IEnumerable<UserInfo>> UserListAsync()
        {
            return await this.UserListAsync(CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<IEnumerable<UserInfo>> UserListAsync(CancellationToken cancellationToken)
        {
            // Null data is turned into an empty form by the private overload, so the POST carries
            // no fields.
            return await this.ExecuteClientApiCommandAsync<IEnumerable<UserInfo>>("user:list", null, cancellationToken)
                       .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts with no fields and returns the Token of the parsed result object.
        /// </summary>
        public async Task<string> DeviceGetLoginTokenAsync(CancellationToken cancellationToken)
        {
            var result = 
                await this.ExecuteClientApiCommandAsync<DeviceLoginTokenResult>(
                    "device:getlogintoken", 
                    Enumerable.Empty<KeyValuePair<string, string>>(), 
                    cancellationToken).ConfigureAwait(false);

            return result.Token;
        }

        public async Task<LoginResult> DeviceLoginAsync(string remoteClientId, string userId, string passwordHash, IPluginVersionInfo versionInfo)
        {
            return await this.DeviceLoginAsync(remoteClientId, userId, passwordHash, versionInfo, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Each of the four arguments is only checked for null; empty strings are sent as they are.
        /// The "passhash" value is masked in trace output along with "password".
        /// </summary>
        public async Task<LoginResult> DeviceLoginAsync(string remoteClientId, string userId, string passwordHash, IPluginVersionInfo versionInfo, CancellationToken token)
        {
            if (remoteClientId == null)
            {
                throw new ArgumentNullException(nameof(remoteClientId));
            }
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }
            if (passwordHash == null)
            {
                throw new ArgumentNullException(nameof(passwordHash));
            }
            if (versionInfo == null)
            {
                throw new ArgumentNullException(nameof(versionInfo));
            }

            var parmData = new Dictionary<string, string>
            {
                {"rcid", remoteClientId},
                {"userid", userId},
                {"passhash", passwordHash},
                {"clientType", versionInfo.ClientApiClientType},
                {"clientVersion", versionInfo.ClientApiClientVersion},
                {"man", "1"}
            };

            return await this.ExecuteClientApiCommandAsync<LoginResult>("device:login", parmData, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the 30-second default timeout, unlike the file listing and info calls, which pass
        /// their own.
        /// </summary>
        public async Task<IEnumerable<FileInfo>> ProjectListAsync(CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            parmData.Add("metadata", "INDLPTE");
            return await this.ExecuteClientApiCommandAsync<IEnumerable<FileInfo>>("project:list", parmData, token);
        }

        public async Task<IEnumerable<FileInfo>> FileListAsync(long fileInfoId)
        {
            return await this.FileListAsync(fileInfoId, CancellationToken.None);
        }

        /// <summary>
        /// Builds the form content itself so it can reach the full overload with a 10-minute
        /// timeout instead of the 30-second default. parmData is still passed so the fields appear
        /// in trace output.
        /// </summary>
        public async Task<IEnumerable<FileInfo>> FileListAsync(long fileInfoId, CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            // Invariant culture keeps the id's text independent of the user's regional settings.
            parmData.Add("folderId", fileInfoId.ToString(CultureInfo.InvariantCulture));
            parmData.Add("metadata", "INDLPT");

            var formUrlEncodedContent = new FormUrlEncodedContent(parmData);
            var commandTimeout = TimeSpan.FromMinutes(10);
            return await this.ExecuteClientApiCommandAsync<IEnumerable<FileInfo>>(
                             "file:list",
                             formUrlEncodedContent,
                             parmData,
                             this.HttpMessageHandler,
                             commandTimeout,
                             token);
        }

        /// <summary>
        /// Same path as FileListAsync, with a 10-minute timeout, keyed by "fileId" with a longer
        /// metadata string.
        /// </summary>
        public async Task<FileInfo> FileInfoAsync(long fileInfoId, CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            parmData.Add("fileId", fileInfoId.ToString(CultureInfo.InvariantCulture));
            parmData.Add("metadata", "INDLPTHWJscjzp");
            var formUrlEncodedContent = new FormUrlEncodedContent(parmData);
            var commandTimeout = TimeSpan.FromMinutes(10);
            return await this.ExecuteClientApiCommandAsync<FileInfo>(
                               "file:info",
                               formUrlEncodedContent,
                               parmData,
                               this.HttpMessageHandler,
                               commandTimeout,
                               token).ConfigureAwait(false);
        }

        public async Task<IEnumerable<PublicLinkInfo>> LinkListAsync(long fileId, CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            parmData.Add("fileID", fileId.ToString(CultureInfo.InvariantCulture));
            return await this.ExecuteClientApiCommandAsync<IEnumerable<PublicLinkInfo>>(
            "link:list",
            parmData,
            token).ConfigureAwait(false);
        }

        /// <summary>
        /// Downloads a file's bytes with a 30-minute timeout. The ProgressMessageHandler wraps the
        /// shared handler, so cookies and session stay the same while receive progress is reported.
        /// </summary>
        public async Task<Stream> FileDataAsync(long fileInfoId, IProgress<HttpProgressEventArgs> progress, CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            parmData.Add("fileID", fileInfoId.ToString(CultureInfo.InvariantCulture));

            var commandTimeout = TimeSpan.FromMinutes(30);
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.AddValues(parmData);

            var attachmentDownloadProgressHandler = new ProgressMessageHandler(HttpMessageHandler);
            // Each receive event from the handler is forwarded as it happens to the caller's
            // progress sink.
            attachmentDownloadProgressHandler.HttpReceiveProgress += (sender, args) => { progress.Report(args); };

            // A Stream comes back only when the response is a StreamContent with an "attachment"
            // disposition and a file name. Any other body goes to JSON parsing.
            return await this.ExecuteClientApiCommandAsync<Stream>(
                    "file:data",
                    form,
                    parmData,
                    attachmentDownloadProgressHandler,
                    commandTimeout,
                    token)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Form fields come from the parameter object's ToFormData and are sent URL-encoded with
        /// the default timeout.
        /// </summary>
        public async Task<PublicLinkInfo> LinkEnableAsync(PublicLinkParameters publicLinkParameters, CancellationToken token)
        {

            var parmData = publicLinkParameters.ToFormData();

            return await this.ExecuteClientApiCommandAsync<PublicLinkInfo>(
                "outlook:linkenable",
                parmData,
                token).ConfigureAwait(false);
        }

        public async Task<PublicLinkInfo> LinkModifyAsync(PublicLinkModifyParameters publicLinkParameters, CancellationToken token)
        {

            var parmData = publicLinkParameters.ToFormData();

            return await this.ExecuteClientApiCommandAsync<PublicLinkInfo>(
                                   "outlook:linkmodify",
                                   parmData,
                                   token).ConfigureAwait(false);
        }

        /// <summary>
        /// The server's boolean "result" is wrapped into a ClientApiResult by
        /// ParseJsonResultToObject, which is why ClientApiResult is the type asked for here.
        /// </summary>
        public async Task<ClientApiResult> LinkDisableAsync(long fileId, CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            parmData.Add("fileID", fileId.ToString(CultureInfo.InvariantCulture));

            return await this.ExecuteClientApiCommandAsync<ClientApiResult>(
                                      "link:disable",
                                      parmData,
                                      token).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a folder named folderName inside folderId and returns the new item's FileInfo.
        /// </summary>
        public async Task<FileInfo> AddNewFolderAsync(string folderName, long folderId, CancellationToken token)
        {

            var parmData = new Dictionary<string, string>();
            parmData.Add("folderId", folderId.ToString(CultureInfo.InvariantCulture));
            parmData.Add("name", folderName);
            parmData.Add("metadata", "INDLPTHWsc");

            return await this.ExecuteClientApiCommandAsync<FileInfo>(
                               "file:newFolder",
                               parmData,
                               token).ConfigureAwait(false);
        }

        /// <summary>
        /// Whitespace is rejected too, even though the exception type is ArgumentNullException.
        /// </summary>
        public async Task<SupportInfo> GetOutlookSupportInfoAsync(string userId, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            var parmData = new Dictionary<string, string>() { { "userid", userId }, { "metadata", "INDLPTHWsc" } };

            var supportInfo = await this.ExecuteClientApiCommandAsync<SupportInfo>(
                                  "outlook:supportinfo",
                                  parmData,
                                  token).ConfigureAwait(false);

            // Stamps the requested user id onto the returned object, so callers can tell whose
            // support data it is.
            supportInfo.UserId = userId;

            return supportInfo;
        }

        public async Task<Stream> DownloadUriContentAsync(string relativeUrl, CancellationToken token)
        {
            var commandUri = new Uri(this.SessionUrl, relativeUrl);

            var commandId = Interlocked.Increment(ref RequestId);

            var commandContext = new CommandContext(relativeUrl, commandId, commandUri);

            // A separate handler with its own cookie container that holds only the session cookie,
            // so the shared CookieContainer is neither read nor changed here.
            var baseMessageHandler = this.CreateBaseHttpClientHandler();
            // The body is copied out below, so the client and its handler are disposed on return.
            using var client = this.CreateBaseHttpClient(baseMessageHandler, TimeSpan.FromSeconds(20));
            HttpResponseMessage responseMessage = null;

            var retryCount = 0;
            // Up to three GET attempts. Only HttpRequestException is caught, so cancellation and
            // timeouts leave at once without retry.
            while (retryCount < RetryLimit)
            {
                try
                {
                    // A new message is needed each attempt because a request message cannot be
                    // sent twice. There is no body, so no AttemptContent wrapper is needed.
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, commandUri);
                    httpRequestMessage.Headers.Add(ClientApiProtocolVersionHeaderKey, ClientApiProtocolVersion2FactorAuth);
                    responseMessage = await client.SendAsync(httpRequestMessage, token);
                    break;
                }
                catch (HttpRequestException requestException)
                {
                    var httpRequestError = requestException.Message;

                    // When the failure wraps a WebException, its message and status replace the
                    // outer message in the text shown to the user.
                    var webException = requestException.InnerException as WebException;
                    if (webException != null)
                    {
                        httpRequestError = $"{webException.Message}. Status={webException.Status}"; 
                    }

                    Log.Error(requestException, $"Failed server command {commandContext}.");

                    // On the last attempt, with retryCount at 2, the failure is rethrown as a
                    // ClientApiException that keeps the original as inner exception.
                    if (retryCount == RetryLimit - 1)
                    {
                        throw new ClientApiException(
                            this.Strings.CalrofenClientApi_Error_HttpRequestException_Format(relativeUrl, httpRequestError),
                            commandContext,
                            ProtocolInternalErrorCode,
                            null,
                            requestException);
                    }
                }

                Log.Info(
                    "Retrying server command {0} because it did not execute successfully. ({1}/{2})",
                    commandContext,
                    retryCount,
                    RetryLimit);
                retryCount++;
            }

            // Guards against the loop ending without a response object.
            if (responseMessage == null)
            {
                Log.Error(
                    "No internet connectivity. HttpResponseMessage object from HttpClient is null. {0}",
                    commandContext);
                throw new ClientApiException(
                    this.Strings.CalrofenClientApi_Error_NoInternetConnection,
                    commandContext,
                    ProtocolInternalErrorCode,
                    null);
            }

            // Error status codes are not retried. The body is logged at error level and the code
            // and reason are wrapped into a ClientApiException.
            if (!responseMessage.IsSuccessStatusCode)
            {
                Log.Error(
                    "Server returned incorrect result for command {0}. StatusCode={1}, Reason={2}.",
                    commandContext,
                    responseMessage.StatusCode,
                    responseMessage.ReasonPhrase);
                await LogHttpResponseAsync(commandContext, LogLevel.Error, responseMessage);
                var serverError = this.Strings.CalrofenClientApi_Error_HttpResponseError_ErrorStatusCode_Format(responseMessage.StatusCode, responseMessage.ReasonPhrase);
                var errorDescription = this.Strings.CalrofenClientApi_Error_HttpResponseError_Format(serverError);
                throw new ClientApiException(errorDescription, commandContext, ProtocolInternalErrorCode);
            }

            await this.TraceHttpResponse(commandContext, responseMessage);

            // A 204 response yields null instead of an empty stream.
            if (responseMessage.StatusCode == HttpStatusCode.NoContent)
            {
                return null;
            }

            // The whole body is copied into memory, so the returned stream stays readable after
            // the client is disposed.
            return new MemoryStream(await responseMessage.Content.ReadAsByteArrayAsync());
        }

        /// <summary>
        /// Posts the file as multipart form data with a 30-minute timeout, and reports send
        /// progress through a ProgressMessageHandler over the shared handler.
        /// </summary>
        public async Task<UploadFileResult> UploadFileAsync(
            string fileName,
            long folderId,
            UploadConflictOption uploadConflict,
            Stream fileStream,
            IProgress<HttpProgressEventArgs> progress,
            CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            parmData.Add("fileName", fileName);
            // Rename sends makeUnique=true and Overwrite sends false. Any other option leaves the
            // field out, so the server decides what to do on a name clash.
            if (uploadConflict == UploadConflictOption.Rename)
            {
                parmData.Add("makeUnique", "true");
            }
            else if (uploadConflict == UploadConflictOption.Overwrite)
            {
                parmData.Add("makeUnique", "false");
            }

            parmData.Add("prvResponseLevel", "3");
            // Invariant number format keeps the folder id independent of the current culture.
            parmData.Add("folderId", folderId.ToString(NumberFormatInfo.InvariantInfo));
            parmData.Add("metadata", "INDLPTHcjs");

            var commandTimeout = TimeSpan.FromMinutes(30);
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.AddValues(parmData);
            // The file bytes travel as the "partData" part, labelled with fileName, read through a
            // 4096-byte buffer.
            form.Add(
                new StreamContent(fileStream, 4096),
                UploadFilePartDataParameterName,
                fileName);

            var handler = new ProgressMessageHandler(this.HttpMessageHandler);
            handler.HttpSendProgress += (sender, args) => { progress.Report(args); };

            return await this.ExecuteClientApiCommandAsync<UploadFileResult>(
                    "file:upload",
                    form,
                    parmData,
                    handler,
                    commandTimeout,
                    token)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Same multipart path as UploadFileAsync, but the target folder is named instead of given
        /// by id, under the "outlook:addattachment" command.
        /// </summary>
        public async Task<UploadFileResult> UploadAttachmentAsync(
            string fileName,
            string folderName,
            bool createIndexedFolder,
            Stream fileStream,
            IProgress<HttpProgressEventArgs> progress,
            CancellationToken token)
        {
            var parmData = new Dictionary<string, string>();
            parmData.Add("fileName", fileName);
            parmData.Add("folderName", folderName);
            parmData.Add("prvResponseLevel", "2");
            // bool.ToString gives "True" or "False", and lowering it yields the "true" or "false"
            // text the form expects.
            parmData.Add("createIndexedFolder", createIndexedFolder.ToString().ToLower());
            parmData.Add("metadata", "INDLPTHs");

            var commandTimeout = TimeSpan.FromMinutes(30);
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.AddValues(parmData);
            form.Add(
                new StreamContent(fileStream, 4096),
                UploadFilePartDataParameterName,
                fileName);

            var handler = new ProgressMessageHandler(this.HttpMessageHandler);
            handler.HttpSendProgress += (sender, args) => { progress.Report(args); };

            return await this.ExecuteClientApiCommandAsync<UploadFileResult>(
                    "outlook:addattachment",
                    form,
                    parmData,
                    handler,
                    commandTimeout,
                    token)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a pipe-separated client-type text. A non-empty version is inserted after the
        /// first word with a leading space, so version "X" gives "... X|Desktop|...". Null or empty
        /// inserts nothing.
        /// </summary>
        internal static string FormatClientType(string outlookAppVersion)
        {
            var release = "";
            if (!string.IsNullOrEmpty(outlookAppVersion))
            {
                release = " " + outlookAppVersion;
            }

            return string.Format("Outlook{0}|Desktop|OutlookPlugin", release);
        }

        /// <summary>
        /// Default handler for commands. It shares this instance's CookieContainer, so cookies the
        /// server sets on one command are sent with the next. GZip is enabled only when the
        /// platform supports automatic decompression.
        /// </summary>
        internal HttpClientHandler CreateDefaultHttpClientHandler()
        {
            var messageHandler = new HttpClientHandler();
            messageHandler.CookieContainer = this.CookieContainer;
            messageHandler.UseCookies = true;

            if (!messageHandler.SupportsAutomaticDecompression)
            {
                Log.Trace("HttpClient implementation does not support requests compression.");
            }
            else
            {
                messageHandler.AutomaticDecompression = DecompressionMethods.GZip;
            }

            return messageHandler;
        }

        /// <summary>
        /// Handler for DownloadUriContentAsync with a fresh cookie container. When SessionId is
        /// set, it is seeded with a JSESSIONID cookie scoped to SessionUrl's host and path "/".
        /// </summary>
        internal HttpClientHandler CreateBaseHttpClientHandler()
        {
            var baseMessageHandler = new HttpClientHandler();
            baseMessageHandler.CookieContainer = new CookieContainer();
            baseMessageHandler.UseCookies = true;

            if (!baseMessageHandler.SupportsAutomaticDecompression)
            {
                Log.Trace("HttpClient implementation does not support requests compression.");
            }
            else
            {
                baseMessageHandler.AutomaticDecompression = DecompressionMethods.GZip;
            }

            if (!string.IsNullOrEmpty(this.SessionId))
            {
                var cookie = new Cookie(SessionCookieName, this.SessionId, SessionCookiePath, this.SessionUrl.Host);
                baseMessageHandler.CookieContainer.Add(cookie);
            }

            return baseMessageHandler;
        }

        /// <summary>
        /// Core of every command. It builds the URI, logs the request fields, then POSTs with up to
        /// three attempts against transport errors. After that it rejects error status codes,
        /// returns null on 204, returns the raw stream for named attachments, and parses JSON
        /// otherwise. T must be a class so null can be returned.
        /// </summary>
        protected virtual async Task<T> ExecuteClientApiCommandAsync<T>(
            string commandName,
            HttpContent content,
            IEnumerable<KeyValuePair<string, string>> traceData,
            HttpMessageHandler messageHandler,
            TimeSpan timeout,
            CancellationToken token)
            where T : class
        {
            // For a BaseUrl path "/clientapi" and command "user:login", this gives
            // "/clientapi/user:login".
            var commandUri = this.BuildCommandUri(commandName);
            // The id only labels this call in logs and exceptions through CommandContext.
            var commandId = Interlocked.Increment(ref RequestId);

            var commandContext = new CommandContext(commandName, commandId, commandUri);
            // Adding the session cookie happens inside CreateHttpClient, so SessionId is read once
            // per command, before any attempt.
            var client = this.CreateHttpClient(messageHandler, timeout);
            // Logs the plain fields rather than the HttpContent, so multipart bodies and file
            // bytes are never written to the trace.
            this.TraceHttpRequestData(commandContext, traceData);
            HttpResponseMessage responseMessage = null;

            var retryCount = 0;
            while (retryCount < RetryLimit)
            {
                try
                {
                    // A fresh HttpRequestMessage is built on every attempt because HttpClient
                    // refuses to send the same request message twice. Each attempt wraps the same
                    // content, which HttpClient would otherwise dispose after the first send.
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, commandUri) { Content = new AttemptContent(content) };

                    httpRequestMessage.Headers.Add(ClientApiProtocolVersionHeaderKey, ClientApiProtocolVersion2FactorAuth);

                    Log.Trace("Calling command {0} with timeout {1}.", commandContext, client.Timeout);
                    responseMessage = await client.SendAsync(httpRequestMessage, token);
                    // When the server returns an X-ReqId header, the context is rebuilt with it,
                    // so later log lines and exceptions carry the server's request id.
                    responseMessage.Headers.TryGetValues("X-ReqId", out IEnumerable<string> reqIdHeaders);
                    var reqId = reqIdHeaders == null ? null : reqIdHeaders.FirstOrDefault();
                    if (reqId != null)
                    {
                        commandContext = new CommandContext(commandContext.CommandName, commandContext.CommandId, commandContext.CommandUri, reqId);
                    }
                    break;
                }
                catch (TaskCanceledException tcException)
                {
                    throw new TaskCanceledException($"Server command {commandContext} has timed out.", tcException);
                }
                catch (HttpRequestException requestException)
                {
                    Log.Error(requestException, $"Failed server command {commandContext}.");
                    var httpRequestError = requestException.Message;

                    var webException = requestException.InnerException as WebException;
                    if (webException != null)
                    {
                        httpRequestError = $"{webException.Message}. Status={webException.Status}";
                    }

                    if (retryCount == RetryLimit - 1)
                    {
                        throw new ClientApiException(
                            this.Strings.CalrofenClientApi_Error_HttpRequestException_Format(commandName, httpRequestError),
                            commandContext,
                            ProtocolInternalErrorCode,
                            null,
                            requestException);
                    }
                }

                retryCount++;
                Log.Info(
                    $"Retrying server command {commandContext} because it did not execute successfuly. ({retryCount}/{RetryLimit})");
            }

            // Guards against the loop ending without a response object.
            if (responseMessage == null)
            {
                Log.Error(
                    "No internet connectivity. HttpResponseMessage object from HttpClient is null. {0}",
                    commandContext);
                throw new ClientApiException(
                    this.Strings.CalrofenClientApi_Error_NoInternetConnection,
                    commandContext,
                    ProtocolInternalErrorCode,
                    null);
            }

            // Non-success status codes are not retried. The response is logged at error level and
            // reported as a protocol error with the code and reason phrase.
            if (!responseMessage.IsSuccessStatusCode)
            {
                Log.Error($"Server returned incorrect result for command {commandContext}. StatusCode={responseMessage.StatusCode}, Reason={responseMessage.ReasonPhrase}.");
                await LogHttpResponseAsync(commandContext, LogLevel.Error, responseMessage);
                var serverError = this.Strings.CalrofenClientApi_Error_HttpResponseError_ErrorStatusCode_Format(responseMessage.StatusCode, responseMessage.ReasonPhrase);
                var errorDescription = this.Strings.CalrofenClientApi_Error_HttpResponseError_Format(serverError);
                throw new ClientApiException(errorDescription, commandContext, ProtocolInternalErrorCode);
            }

            // With trace enabled, this reads the body as a string, which buffers it in memory, so
            // the reads below still work afterwards.
            await this.TraceHttpResponse(commandContext, responseMessage);

            if (responseMessage.StatusCode == HttpStatusCode.NoContent)
            {
                // Some commands has no response body therefore data model result is not specified.
                return null;
            }

            // Only a stream body with a Content-Disposition header can be handed back raw.
            // Anything else, including an attachment without a file name, falls through to JSON
            // parsing.
            var streamResponseType =
                responseMessage.Content is StreamContent &&
                responseMessage.Content.Headers.ContentDisposition != null;

            if (streamResponseType)
            {
                var contentDisposition = responseMessage.Content.Headers.ContentDisposition;
                if (contentDisposition.DispositionType.Equals("attachment")) // blob/stream
                {
                    if (!string.IsNullOrWhiteSpace(contentDisposition.FileName))
                    {
                        // The "as T" cast yields null when T is not Stream or a base of it.
                        return await responseMessage.Content.ReadAsStreamAsync() as T;
                    }
                }
            }

            // The JSON is parsed into the requested type, or turned into a ClientApiException.
            var responseBody = await responseMessage.Content.ReadAsStringAsync();
            return this.ParseJsonResultToObject<T>(commandContext, responseBody);
        }

        /// <summary>
        /// Creates a client with no default headers beyond the timeout. The session cookie is added
        /// to the shared CookieContainer scoped to BaseUrl's host, so it takes effect through
        /// handlers that use that container, as the default handler does.
        /// </summary>
        protected virtual HttpClient CreateHttpClient(HttpMessageHandler handler, TimeSpan timeout)
        {
            var client = new HttpClient(handler);
            client.Timeout = timeout;

            if (!string.IsNullOrEmpty(this.SessionId))
            {
                var cookie = new Cookie(SessionCookieName, this.SessionId, SessionCookiePath, this.BaseUrl.Host);
                this.CookieContainer.Add(cookie);
            }

            return client;
        }

        /// <summary>
        /// Plain client with only a timeout. Any session cookie must already sit in the handler, as
        /// CreateBaseHttpClientHandler arranges.
        /// </summary>
        protected virtual HttpClient CreateBaseHttpClient(HttpMessageHandler handler, TimeSpan timeout)
        {
            var client = new HttpClient(handler);
            client.Timeout = timeout;

            return client;
        }

        private async Task<T> ExecuteClientApiCommandAsync<T>(string commandName, IEnumerable<KeyValuePair<string, string>> data) where T : class
        {
            return await this.ExecuteClientApiCommandAsync<T>(commandName, data, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared path for simple commands. Null data becomes an empty form, the fields are
        /// URL-encoded, and the shared handler is used with a fixed 30-second timeout.
        /// </summary>
        private async Task<T> ExecuteClientApiCommandAsync<T>(string commandName, IEnumerable<KeyValuePair<string, string>> data, CancellationToken token) where T : class
        {
            if (data == null)
            {
                data = new Dictionary<string, string>();
            }

            var content = new FormUrlEncodedContent(data);
            return await this.ExecuteClientApiCommandAsync<T>(
                commandName,
                content,
                data,
                this.HttpMessageHandler,
                TimeSpan.FromSeconds(30),
                token);
        }

        /// <summary>
        /// Reads a response body as a JSON object. An "error" property always wins over "result". A
        /// missing or empty body, or one that is not a JSON object, is reported as an invalid JSON
        /// document.
        /// </summary>
        private T ParseJsonResultToObject<T>(CommandContext commandContext, string response) where T : class
        {
            JObject jsonObject;
            try
            {
                jsonObject = JObject.Parse(response);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to parse command {0} response body to JSON object. Exception: {1}", commandContext, ex.Message);
                var serverError = this.Strings.CalrofenClientApi_Error_HttpResponseError_InvalidJsonDocument;
                var errorDescription = this.Strings.CalrofenClientApi_Error_HttpResponseError_Format(serverError);
                throw new ClientApiException(errorDescription, commandContext, ProtocolInternalErrorCode, null, ex);
            }

            JToken jsonError;
            JToken jsonResult;

            if (jsonObject.TryGetValue("error", out jsonError))
            {
                // For example {"error":{"errorCode":"incorrectCredentials","parameters":["a"]}}
                // throws with code incorrectCredentials and parameters ["a"]. Without "parameters"
                // they stay null.
                var errorCode = jsonError.Value<string>("errorCode");
                string[] errorParameters = null;

                var parametersToken = jsonError.Value<JArray>("parameters");
                if (parametersToken != null)
                {
                    errorParameters = parametersToken.ToObject<string[]>();
                }

                var errorMessage = this.Strings.CalrofenClientApi_Error_ClientApiError_Format(errorCode);
                throw new ClientApiException(errorMessage, commandContext, errorCode, errorParameters);
            }

            if (jsonObject.TryGetValue("result", out jsonResult))
            {
                try
                {                    
                    // A bare boolean result is wrapped into a ClientApiResult. The cast only
                    // succeeds when T is ClientApiResult or a base of it; otherwise the catch
                    // below reports an invalid JSON object.
                    if (jsonResult.Type == JTokenType.Boolean)
                    {
                        var result = jsonResult.ToObject<bool>();
                        return (T)(object)new ClientApiResult { Result = result };
                    }

                    // Any other result token is deserialized with Json.NET into T, and conversion
                    // failures are turned into the same protocol error.
                    return jsonResult.ToObject<T>();
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to convert JSON result for command {0} value to object '{1}'. Exception: {2}", commandContext, typeof(T).FullName, ex);
                    var serverError = this.Strings.CalrofenClientApi_Error_HttpResponseError_InvalidJsonObject;
                    var errorDescription = this.Strings.CalrofenClientApi_Error_HttpResponseError_Format(serverError);
                    throw new ClientApiException(errorDescription, commandContext, ProtocolInternalErrorCode, null, ex);
                }
            }

            // Reached when the object has neither an "error" nor a "result" property.
            Log.Error("Protocol error: JSON object does not contain 'response' or 'error' properties. Command {0}.", commandContext);
            var apiError = this.Strings.CalrofenClientApi_Error_HttpResponseError_InvalidResponse;
            var errorDescriptionResult = this.Strings.CalrofenClientApi_Error_HttpResponseError_Format(apiError);
            throw new ClientApiException(errorDescriptionResult, commandContext, ProtocolInternalErrorCode, null, null);
        }

        /// <summary>
        /// Adds a slash only when the path lacks one, so the command name is never joined without a
        /// separator or doubled.
        /// </summary>
        private Uri BuildCommandUri(string commandName)
        {
            var uriBuilder = new UriBuilder(this.BaseUrl);
            if (!uriBuilder.Path.EndsWith("/"))
            {
                uriBuilder.Path += "/";
            }

            uriBuilder.Path += commandName;
            return uriBuilder.Uri;
        }

        /// <summary>
        /// Writes each posted field at trace level only, and skips null data. Values under the keys
        /// "password" and "passhash" are replaced with asterisks before logging.
        /// </summary>
        private void TraceHttpRequestData(CommandContext commandContext, IEnumerable<KeyValuePair<string, string>> data)
        {
            if (!Log.IsTraceEnabled || data == null)
            {
                return;
            }

            var content = new StringBuilder();
            content.AppendFormat("Posted data for command {0}:" + Environment.NewLine, commandContext);
            foreach (var keyValuePair in data)
            {
                var key = keyValuePair.Key;
                var value = keyValuePair.Value;

                if (key == "password" || key == "passhash")
                {
                    value = "*****";
                }

                content.AppendFormat("  {0}={1}" + Environment.NewLine, key, value);
            }

            Log.Trace(content.ToString());
        }

        private async Task TraceHttpResponse(CommandContext commandContext, HttpResponseMessage message)
        {
            await this.LogHttpResponseAsync(commandContext, LogLevel.Trace, message);
        }

        /// <summary>
        /// Logs the status line, headers and body at the given level, and returns early when that
        /// level is off, so the body is not read needlessly. A response with no content is logged
        /// as "(null)".
        /// </summary>
        private async Task LogHttpResponseAsync(CommandContext commandContext, LogLevel level, HttpResponseMessage httpMessage)
        {
            if (!Log.IsEnabled(level))
            {
                return;
            }
            
            var responseBody = "(null)";
            if (httpMessage.Content != null)
            {
                responseBody = await httpMessage.Content.ReadAsStringAsync();
            }
            
            var content = new StringBuilder();
            content.AppendFormat("Received response from server for command {0}:" + Environment.NewLine, commandContext);
            content.AppendLine(httpMessage.ToString());
            content.AppendLine();
            content.AppendLine(responseBody);

            Log.Log(level, content.ToString());
        }

        /// <summary>
        /// The body of one attempt: it writes the command's content and leaves it undisposed, so a
        /// retry sends it again (a stream content starts again from its stream's start).
        /// </summary>
        private sealed class AttemptContent : HttpContent
        {
            /// <summary>
            /// The command's real body. It is shared by every attempt and never disposed by the
            /// wrapper.
            /// </summary>
            private readonly HttpContent content;

            public AttemptContent(HttpContent content)
            {
                this.content = content;
                // Copies the inner content's headers, such as Content-Type and the multipart
                // boundary, so each attempt sends the same headers as the original.
                foreach (var header in content.Headers)
                {
                    Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            /// <summary>
            /// Each send writes the inner content afresh into the request stream.
            /// </summary>
            protected override Task SerializeToStreamAsync(Stream stream, TransportContext context) => content.CopyToAsync(stream, context);

            /// <summary>
            /// Reading the inner Content-Length lets the inner content compute its own length. When
            /// it cannot, false leaves the request without a fixed length.
            /// </summary>
            protected override bool TryComputeLength(out long length)
            {
                length = content.Headers.ContentLength ?? -1;
                return length >= 0;
            }
        }
    }
}
