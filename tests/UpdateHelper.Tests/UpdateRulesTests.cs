using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calrofen.AutoUpdate.Branding;
using Calrofen.AutoUpdate.Configuration;
using Calrofen.AutoUpdate.UpdateHelper;
using Calrofen.AutoUpdate.UpdateHelper.Configuration;
using Microsoft.Win32;
using Xunit;

namespace UpdateHelper.Tests
{
    public class UpdateRulesTests
    {
        /// <summary>
        /// This is the lowercase hex SHA-256 of a file whose content is "abc".
        /// </summary>
        private const string AbcSha256 = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";

        [Fact]
        public void Parse_ReadsKnownKeys_SkipsCommentsAndBadLines()
        {
            // Lines without '=' and unknown keys are skipped, and a line with a second '=' gives
            // no AutoVersion.
            var info = AgentUpdateInfo.Parse(
                "# comment\nNewVer=9.1.0\nOldVer=not-a-version\nDownload=https://host/files/a.exe\nHashSha256=abc\n" +
                "AutoUpdate=TRUE\nbroken line\nAutoVer=1.0=2\nUnknown=x\n");
            Assert.Equal(new Version(9, 1, 0), info.NewVersion);
            // An unparsable version becomes null instead of throwing.
            Assert.Null(info.OldVersion);
            Assert.Null(info.AutoVersion);
            Assert.Equal(new Uri("https://host/files/a.exe"), info.DownloadUrl);
            Assert.Equal("abc", info.FileHashSha256);
            Assert.True(info.IsAutoUpdateEnabled);
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        [InlineData("1\r\n", true)]
        [InlineData("yes", false)]
        public void Parse_AutoUpdateFlag(string value, bool expected)
        {
            // "1" and "TRUE" enable auto update and any other value disables it; a trailing CRLF
            // is ignored.
            Assert.Equal(expected, AgentUpdateInfo.Parse("AutoUpdate=" + value).IsAutoUpdateEnabled);
        }

        [Fact]
        public async Task ComputeDomain_LiveIsPlainDomain_OtherTypesArePrefixed_InvalidTypeThrows()
        {
            var branding = new PelvaLining();
            // null and "live" both map to the unprefixed domain.
            Assert.Equal("update.vendor.example", branding.ComputeDomain((string)null));
            Assert.Equal("update.vendor.example", branding.ComputeDomain("live"));
            Assert.Equal("qa2-update.vendor.example", branding.ComputeDomain("qa2"));
            // A dot in the install type would change the host, so it throws. The certificate
            // download turns that into null rather than an exception.
            Assert.Throws<InvalidOperationException>(() => branding.ComputeDomain("qa.evil"));
            Assert.Null(await new ServerConfigurationClient(new HttpClient()).DownloadTrustedCertificates(branding, new DesktopAgentConfiguration { InstallType = "qa.evil" }));
        }

        [Fact]
        public void ComputeFileHashSha256_IsLowercaseHex()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal(AbcSha256, Program.ComputeFileHashSha256(file));
        }

        [Fact]
        public async Task DownloadFile_SkipsCachedFileWithExpectedHash_DownloadsOtherwise_FailsOn404()
        {
            // The port may be taken between FreePort and Start, which would make this test fail.
            var port = Mono.FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                var served = Task.Run(async () =>
                {
                    // Exactly two requests are served: the first download and the 404. If the
                    // cached call made a request, the 404 call would get no answer and the test
                    // would hang.
                    for (var i = 0; i < 2; i++)
                    {
                        var context = await listener.GetContextAsync();
                        var body = Encoding.ASCII.GetBytes("abc");
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/agent.exe" ? 200 : 404;
                        if (context.Response.StatusCode == 200) context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                var client = new HttpClient();
                var target = Path.GetTempFileName();
                // The target starts with other content, so the first call has to download.
                File.WriteAllText(target, "old");

                Assert.Equal(FileDownloadStatus.Success, await Program.DownloadFile(client, new Uri($"http://127.0.0.1:{port}/agent.exe"), target, AbcSha256));
                Assert.Equal("abc", File.ReadAllText(target));
                // The expected hash is compared without regard to case; when the existing file
                // matches, no request is made.
                Assert.Equal(FileDownloadStatus.SuccessFromCache, await Program.DownloadFile(client, new Uri($"http://127.0.0.1:{port}/agent.exe"), target, AbcSha256.ToUpperInvariant()));
                Assert.Equal(FileDownloadStatus.Failed, await Program.DownloadFile(client, new Uri($"http://127.0.0.1:{port}/missing.exe"), Path.GetTempFileName(), AbcSha256));
                await served;
            }
        }

        [Fact]
        public void ConfigurationReader_OnRegistry_MissingKey_DebugInstallType_PrivateFolderFallback()
        {
            var branding = new TestBranding();
            // TestBranding points at a fresh GUID path, so the key is always missing and the
            // result is null.
            Assert.Null(new DesktopAgentConfigurationReader(branding).LoadConfiguration());

            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\" + branding.DesktopAgentPublicConfigurationPath))
            {
                key.SetValue("InstallType", "beta");
                // DebugInstallType takes precedence over InstallType.
                key.SetValue("DebugInstallType", "dev1");
                key.SetValue("AutoUpdate", "50551");
                key.SetValue("rcid", "client-7");
            }
            try
            {
                var configuration = new DesktopAgentConfigurationReader(branding).LoadConfiguration();
                Assert.Equal("dev1", configuration.InstallType);
                // With no AppData folder value, the temp path is used.
                Assert.Equal(Path.GetTempPath(), configuration.AgentAppDataFolder);
                Assert.Equal(50551, configuration.AgentGrpcPort);
                Assert.Equal("client-7", configuration.RemoteClientId);
            }
            finally
            {
                // The key is created before the try, so the finally block always has a key to
                // delete.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + branding.DesktopAgentPublicConfigurationPath);
            }
        }

        [Fact]
        public async Task AgentNotification_FollowsTheAgentsAnswer_AndGoesAheadWithoutAPort()
        {
            // The method is private and reached by name, so renaming it breaks this test at run
            // time rather than at compile time.
            var ask = typeof(Program).GetMethod("CheckUpdateCanRunNowFromAgent", BindingFlags.NonPublic | BindingFlags.Static);
            Task<bool> Ask(int port) => (Task<bool>)ask.Invoke(null, new object[] { new DesktopAgentConfiguration { AgentGrpcPort = port }, CancellationToken.None });

            // Port 0 means there is no agent to ask, and the update goes ahead.
            Assert.True(await Ask(0));

            var port = Mono.FreePort();
            // The server answers with the value of its second argument.
            using (var agent = Mono.Start("AgentAutoUpdateServer.exe", $"{port} false"))
            {
                // Reading the first line waits until the server has started before the question is
                // sent.
                agent.StandardOutput.ReadLine();
                Assert.False(await Ask(port));
                // Closing stdin ends the server, so ReadToEnd returns with the log of the answer
                // it sent.
                agent.StandardInput.Close();
                Assert.Contains("can_continue_with_auto_update=False", agent.StandardOutput.ReadToEnd());
            }
        }

        private class TestBranding : PelvaLining
        {
            /// <summary>
            /// Each instance gets its own key, so test runs never share registry state.
            /// </summary>
            private readonly string path = @"Obvenia\Tests\" + Guid.NewGuid().ToString("N");

            public override string DesktopAgentPublicConfigurationPath => path;
        }
    }
}
