using System.IO;
using Calrofen.AutoUpdate.UpdateHelper.Interop;
using Xunit;

namespace UpdateHelper.Tests
{
    /// <summary>
    /// The update helper's commands, run as its user runs them: mono UpdateHelper.exe command.
    /// </summary>
    public class UpdateHelperJobTests
    {
        [Fact]
        public void Version_PrintsAssemblyNameAndVersion()
        {
            var (exitCode, output) = Mono.Run("UpdateHelper.exe", "version");
            Assert.Equal(0, exitCode);
            // The name and version come from the UpdateHelper assembly.
            Assert.Contains("UpdateHelper v1.0.0.0", output);
        }

        [Fact]
        public void UnknownArgument_PrintsParseErrorAndExitsWithOne()
        {
            var (exitCode, output) = Mono.Run("UpdateHelper.exe", "--unknown");
            Assert.Equal(1, exitCode);
            Assert.Contains("Failed to parse command line arguments.", output);
        }

        [Theory]
        [InlineData("register-task", "Failed to execute register-task command.")]
        [InlineData("delete-tasks", "Failed to delete update tasks for product 'Obvenia Workplace CloudConnect'.")]
        public void TaskCommands_WithoutWindowsTaskScheduler_LogTheirErrorAndExitWithEFail(string command, string error)
        {
            var (exitCode, output) = Mono.Run("UpdateHelper.exe", command);
            // On Unix only the low byte of the exit status survives, so the HRESULT E_FAIL
            // (0x80004005) arrives as 5.
            Assert.Equal(Hresult.E_FAIL & 0xFF, exitCode);
            Assert.Contains(error, output);
        }

        [Fact]
        public void UpdateCheck_WithoutAgentConfiguration_ExitsWithOne()
        {
            // An empty command runs the update check; the fresh HOME has no agent configuration.
            var (exitCode, output) = Mono.Run("UpdateHelper.exe", "", NewHome());
            Assert.Equal(1, exitCode);
            Assert.Contains("Failed to load Agent configuration.", output);
        }

        [Fact]
        public void UpdateCheck_ReadsAgentConfigurationAndAsksItsInstallTypesUpdateDomain()
        {
            var home = NewHome();
            // Mono stores each registry key as a lower-case folder containing values.xml.
            var key = Path.Combine(home, ".mono/registry/CurrentUser/software/obvenia/common/workplace/shellconfig/cc");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"),
                "<values><value name=\"InstallType\" type=\"string\">beta</value><value name=\"rcid\" type=\"string\">client 42</value></values>");

            var (exitCode, output) = Mono.Run("UpdateHelper.exe", "update-check", home);

            Assert.Equal(0, exitCode);
            // The install type "beta" prefixes the update domain, and the rcid value is
            // URL-escaped, so its space becomes %20.
            Assert.Contains("Downloading update information from 'https://beta-update.vendor.example/update/ver-43-cc.txt?rcid=client%2042&AutoUpdate=1'", output);
        }

        private static string NewHome()
        {
            var home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            return home;
        }
    }
}
