using System;
using System.IO;
using System.Linq;
using System.Net.Http.Handlers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calrofen.OutlookPlugin.ClientApi;
using Xunit;
using FileInfo = Calrofen.OutlookPlugin.ClientApi.FileInfo;

namespace WorkplaceClient.Tests
{
    /// <summary>The Workplace jobs through CalrofenClientApi and CalrofenClientApiService against the stand-in server.</summary>
    public class ClientApiJobTests : IClassFixture<Workplace>
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private readonly Workplace workplace;

        public ClientApiJobTests(Workplace workplace) => this.workplace = workplace;

        /// <summary>
        /// Keeps the highest percentage reported; -1 means no report has arrived yet.
        /// </summary>
        private sealed class Reports : IProgress<HttpProgressEventArgs>
        {
            public int Percent = -1;
            public void Report(HttpProgressEventArgs value) => Percent = Math.Max(Percent, value.ProgressPercentage);
        }

        private async Task<CalrofenClientApi> AnnaAsync()
        {
            var session = await workplace.SignInAsync(workplace.Api(), "anna@example.com", "anna-pass");
            return new CalrofenClientApi { BaseUrl = session.ServerAddress, SessionId = session.SessionId, Strings = workplace.Strings };
        }

        private static Stream Text(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        /// <summary>The view models' client: it signs in through the login providers when no session is cached.</summary>
        private CalrofenClientApiService Service() => new CalrofenClientApiService(workplace.Strings, new CancellationTokenSource());

        [Fact]
        public async Task SignInWithPasswordTwoFactorCodeChosenUserAndRedirectKeepsTheSession()
        {
            var api = workplace.Api();
            // A wrong password gives incorrectCredentials, ben needs a two-factor code, and the
            // team login asks which user to sign in as.
            Assert.Equal("incorrectCredentials", (await api.UserLoginAsync("anna@example.com", "x", null, null, null, Workplace.Version, None)).ResultCode);
            Assert.Equal("twoFaCodeRequired", (await api.UserLoginAsync("ben@example.com", "ben-pass", null, null, null, Workplace.Version, None)).ResultCode);
            Assert.Equal(2, (await workplace.SignInAsync(api, "ben@example.com", "ben-pass", code: "123456")).UserId);
            var choose = await api.UserLoginAsync("team@example.com", "team-pass", null, null, null, Workplace.Version, None);
            Assert.Equal("chooseUser", choose.ResultCode);
            Assert.Equal(new[] { "Team A", "Team B" }, choose.Teams.Select(team => team.Name));
            // Signing in as the second team's user gives that user's id.
            Assert.Equal(4, (await workplace.SignInAsync(api, "team@example.com", "team-pass", choose.Teams[1].UserName)).UserId);

            var redirect = await api.UserLoginAsync("eve@example.com", "eve-pass", null, null, null, Workplace.Version, None);
            // The redirect URL is normalized before it becomes the base, and the session then
            // keeps the /eu/clientapi address.
            api.BaseUrl = api.NormalizeRedirectUri(redirect.RedirectUrl);
            var session = await workplace.SignInAsync(api, "eve@example.com", "eve-pass");
            Assert.Equal($"http://127.0.0.1:{workplace.Port}/eu/clientapi", session.ServerAddress.ToString());

            // A client built only from the session's address and id is enough for later calls.
            var users = await new CalrofenClientApi { BaseUrl = session.ServerAddress, SessionId = session.SessionId }.UserListAsync();
            Assert.Contains(users, user => user.UserId == 4 && user.TeamGuest);
        }

        [Fact]
        public async Task BrowseProjectsAndFoldersReadFileInfoAndAddFolder()
        {
            var api = await AnnaAsync();
            var marketing = (await api.ProjectListAsync(None)).Single(project => project.Name == "Marketing");
            // Single requires Marketing to have exactly one child.
            var campaigns = (await api.FileListAsync(marketing.FileId)).Single();
            Assert.True(campaigns.IsFolder && campaigns.CanUpload);
            var plan = (await api.FileListAsync(campaigns.FileId, None)).Single(file => file.Name == "plan.txt");
            var info = await api.FileInfoAsync(plan.FileId, None);
            Assert.Equal(("plan.txt", 14L, "Anna Berg"), (info.Name, info.FileSize, info.ChangedByUserName));

            var folder = await api.AddNewFolderAsync("Q3", campaigns.FileId, None);
            Assert.Equal(campaigns.FileId, folder.ParentFolderId);
            Assert.Contains(await api.FileListAsync(campaigns.FileId), file => file.FileId == folder.FileId && file.IsFolder);
        }

        [Fact]
        public async Task PublicLinkIsEnabledModifiedListedAndDisabled()
        {
            var api = await AnnaAsync();
            var link = await api.LinkEnableAsync(new PublicLinkParameters
            {
                FileId = 5, Password = "secret", DownloadMode = PublicLinkDownloadMode.PortableDocumentFormat, ShareOption = PublicShareOption.ViewOnly,
                DurationTime = 86400000, AccessCount = 3
            }, None);
            // The options come back as their wire strings.
            Assert.Equal(("pdf", "VIEW_ONLY", 3L, true), (link.DownloadMode, link.ShareOption, link.AccessCountExpire, link.IsPasswordProtected));
            Assert.InRange(link.ExpirationDateTime.Value, DateTime.UtcNow.AddHours(23), DateTime.UtcNow.AddHours(25));

            var modified = await api.LinkModifyAsync(new PublicLinkModifyParameters
            {
                FileId = 5, ShareOption = PublicShareOption.ViewOnly, ClearPassword = true, SetDirectLink = true, SetDurationTime = PublicLinkParameters.DurationTimeUnlimitedValue
            }, None);
            Assert.Equal((link.FileLink, false, true, (DateTime?)null), (modified.FileLink, modified.IsPasswordProtected, modified.IsDirectLink, modified.ExpirationDateTime));
            Assert.Equal(link.FileLink, (await api.LinkListAsync(5, None)).Single().FileLink);

            Assert.True((await api.LinkDisableAsync(5, None)).Result);
            Assert.Empty(await api.LinkListAsync(5, None));
        }

        [Fact]
        public async Task UploadRenamesOrOverwritesOnConflictAndAttachmentsGoToTheMailFolderWithProgress()
        {
            var service = Service();
            ClientApiException error = null;
            service.OnError((message, exception) => error = (ClientApiException)exception);
            var progress = new Reports();
            async Task<FileInfo> Upload(UploadConflictOption option, string text)
            {
                FileInfo stored = null;
                // The result comes only through the callback. On error the callback does not run,
                // stored stays null, and OnError receives the exception.
                await service.UploadFileAsync("", "notes.txt", 2, option, Text(text), progress, result => stored = result.FileInfo);
                return stored;
            }

            Assert.Equal("notes.txt", (await Upload(UploadConflictOption.None, "notes")).Name);
            // On a name conflict with no option set, the upload gives no file and reports
            // fileUploadConflict with the name as its parameter.
            Assert.Null(await Upload(UploadConflictOption.None, "notes"));
            Assert.Equal(("fileUploadConflict", "notes.txt"), (error.ErrorCode, error.ErrorParameters.Single()));
            // Rename inserts " (1)" before the extension.
            Assert.Equal("notes (1).txt", (await Upload(UploadConflictOption.Rename, "notes")).Name);
            var overwritten = await Upload(UploadConflictOption.Overwrite, "notes v2");
            // Overwrite keeps the name, and the size becomes the 8 bytes of "notes v2".
            Assert.Equal(("notes.txt", 8L), (overwritten.Name, overwritten.FileSize));
            Assert.Equal(100, progress.Percent);

            // The add-in sends a mail's first attachment with createIndexedFolder, the others into that mail's folder.
            var api = await AnnaAsync();
            async Task<FileInfo> Attach(bool first) => (await api.UploadAttachmentAsync("a.txt", "Re: Plan", first, Text("A"), progress, None)).FileInfo;
            // Tuple elements are awaited left to right, so the uploads happen in this order. Each
            // "first" upload creates a new mail folder, and the second one is named "Re: Plan
            // (1)".
            var (mail1, mail1Second, mail2, mail2Second) = (await Attach(true), await Attach(false), await Attach(true), await Attach(false));
            Assert.Equal(("a.txt", "a (1).txt", mail1.ParentFolderId), (mail1.Name, mail1Second.Name, mail1Second.ParentFolderId));
            Assert.Equal(("Re: Plan (1)", mail2.ParentFolderId), ((await api.FileInfoAsync(mail2.ParentFolderId, None)).Name, mail2Second.ParentFolderId));
        }

        [Fact]
        public async Task DownloadFileContentAndRelativeUrl()
        {
            var service = Service();
            var progress = new Reports();
            string content = null;
            await service.FileDataAsync("", 5, progress, stream => content = new StreamReader(stream).ReadToEnd());
            // The content and the final 100% come from the same download.
            Assert.Equal(("Old notes\n", 100), (content, progress.Percent));

            var thumbnailUrl = (await (await AnnaAsync()).FileInfoAsync(5, None)).ThumbnailUrl;
            // The thumbnail URL is relative and is resolved against the session's base address.
            Assert.Equal("Old notes\n", new StreamReader(await service.DownloadUriContentAsync(thumbnailUrl)).ReadToEnd());
        }

        [Fact]
        public async Task ServerErrorCodeGivesClientApiExceptionWithItsUserFriendlyMessage()
        {
            var service = Service();
            (string Message, Exception Error) failure = default;
            service.OnError((message, exception) => failure = (message, exception));
            await service.FileInfoAsync("", 999, info => { });
            // The message shown is the friendly text for the server's error code.
            Assert.Equal(("The file was not found.", "fileNotFound"), (failure.Message, ((ClientApiException)failure.Error).ErrorCode));
            Assert.EndsWith("ReqId={7})", new CommandContext("file:info", 1, new Uri("http://host/"), "{7}").ToString());
        }

        [Fact]
        public async Task HttpFailureStatusGivesProtocolError()
        {
            var api = await AnnaAsync();
            var exception = await Assert.ThrowsAsync<ClientApiException>(() => api.DownloadUriContentAsync("download/999/x", None));
            Assert.Equal(CalrofenClientApi.ProtocolInternalErrorCode, exception.ErrorCode);
            // An HTTP failure status maps to the internal protocol error code, with the status
            // name at the end of the message.
            Assert.EndsWith("status code NotFound.", exception.Message);
        }

        [Fact]
        public async Task FailedRequestIsTriedThreeTimes()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var attempts = 0;
            // Every connection is accepted and closed at once, so each request fails at the
            // transport; Stop ends the loop by making Accept throw.
            _ = Task.Run(() =>
            {
                while (true) using (listener.AcceptTcpClient()) attempts++;
            });
            var api = new CalrofenClientApi("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port) { Strings = workplace.Strings };
            var exception = await Assert.ThrowsAsync<ClientApiException>(() => api.ProjectListAsync(None));
            listener.Stop();
            // The retry count is fixed at three attempts in total.
            Assert.Equal((CalrofenClientApi.ProtocolInternalErrorCode, 3), (exception.ErrorCode, attempts));
        }
    }
}
