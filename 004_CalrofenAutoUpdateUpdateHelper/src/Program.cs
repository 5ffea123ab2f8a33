/*
 * Command-line entry for the update helper: Main picks an action from the first argument and
 * returns that action's exit code. The update path loads the agent configuration and downloads an
 * update description over HTTPS. It compares the offered version with the installed bundle
 * version, downloads or reuses a cached installer checked by SHA256, and asks the agent over local
 * gRPC whether it may go ahead. It then starts the auto-update Windows service with the installer
 * path and a pipe name, runs a named pipe server to receive the service's four-byte exit code, and
 * reports that code to the agent. The other actions register or delete scheduled tasks, or print
 * the version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NLog;
using Calrofen.AutoUpdate.Branding;
using Calrofen.AutoUpdate.Configuration;
using Calrofen.AutoUpdate.UpdateHelper.Configuration;
using Calrofen.AutoUpdate.UpdateHelper.Interop;
using System.Net.Http;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using System.IO.Pipes;

namespace Calrofen.AutoUpdate.UpdateHelper
{
  public static class Program
  {
    /// <summary>
    /// Long action names accepted as the first argument; each one also has a short form in the
    /// switch in Main.
    /// </summary>
    public const string ARG_UPDATE_CHECK = "update-check";
    public const string ARG_UPDATE_CHECK_ALTERNATIVE = "update";
    public const string ARG_REGISTER_TASK = "register-task";
    public const string ARG_DELETE_TASKS = "delete-tasks";
    public const string ARG_VERSION = "version";
    
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// One HttpClient shared by every request made in the process.
    /// </summary>
    private static readonly HttpClient Client = new HttpClient();
    private static readonly INativeMethods Native = new NativeMethods();

		/// <summary>
		/// Returns 1 for a null argument array or an unknown action; otherwise it returns the
		/// chosen action's code, and for the update check that is 1 only when the configuration
		/// can't be loaded.
		/// </summary>
		[STAThread]
		public static async Task<int> Main(string[] args)
		{
      // Hook into unhandled exceptions.
      AppDomain.CurrentDomain.UnhandledException += UnhandledException;

			if (args == null) return 1;

      // Find out if we can write to console.
      Native.AllocateConsole();

			// With no arguments the update check runs; matching is case-sensitive, so "Update"
			// falls through to the error case and returns 1.
			string action = args.Length > 0 ? args[0] : ARG_UPDATE_CHECK;

      int exitCode = 0;
      switch (action)
			{
        case ARG_REGISTER_TASK:
				case "-r":
          exitCode = await RunRegisterTaskAction();
          break;

        case ARG_DELETE_TASKS:
        case "-d":
          exitCode = await RunDeleteTasksAction();
          break;

        case ARG_UPDATE_CHECK:
        case ARG_UPDATE_CHECK_ALTERNATIVE:
				case "-c":
          exitCode = await RunUpdateAction();
          break;

				case ARG_VERSION:
				case "-v":
          exitCode = await RunVersionAction();
					break;

				default:
          exitCode = await HandleError();
					break;
			}

			if (Debugger.IsAttached)
			{
				Console.ReadKey();
			}

      // Release stdout
      Native.FreeConsole();

			return exitCode;
		}

    /// <summary>
    /// Only logs the exception; it does not prevent termination, and the second branch covers
    /// thrown objects that are not System.Exception.
    /// </summary>
    private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      if (e.ExceptionObject is Exception exception)
      {
        Log.Error(exception, $"Unhandled exception in application: {exception.Message}. IsTerminating={e.IsTerminating}");
      }
      else
      {
        Log.Error($"Unhandled exception in application. IsTerminating={e.IsTerminating}");
      }
    }

    /// <summary>
    /// After the configuration loads, every stopping point returns 0: no data, auto update off, no
    /// newer version, a failed download, a hash mismatch, a refusal by the agent, a missing
    /// service, or any exception. The exit code therefore doesn't distinguish a skipped update from
    /// one that ran.
    /// </summary>
    private static async Task<int> RunUpdateAction()
    {
      Log.Info("Checking Agent update status...");

      Platform.ConfigureWindows7Compatibility();

      var branding = new PelvaLining();
      var reader = new DesktopAgentConfigurationReader(branding);
      var configuration = reader.LoadConfiguration();
      
      using var cts = new CancellationTokenSource();
      
      if (configuration is null)
      {
        Log.Error("Failed to load Agent configuration. Update check cannot continue.");
        return 1;
      }

      Log.Info($"Agent configuration profile:\n" +
               $"  Registry: {configuration.RegistryPath}\n" +
               $"  InstallType: {configuration.InstallType}\n" +
               $"  ClientId: {configuration.RemoteClientId}");

      try
      {
        var rawData = await DownloadUpdateConfiguration(branding, configuration);
        // Null means a non-HTTP error was already logged by DownloadUpdateConfiguration; HTTP
        // errors are rethrown to the outer catch instead.
        if (rawData is null) return 0;
        
        var updateInfo = AgentUpdateInfo.Parse(rawData);
        if (!updateInfo.IsAutoUpdateEnabled)
        {
          Log.Warn("Auto update is not enabled in update configuration. Stopping update.");
          return 0;
        }

        var agentVersion = MsiBundle.GetBundleVersion(branding.AgentUpgradeCode);
        Log.Trace($"Update definition version NewVersion={updateInfo.NewVersion}, Agent installed version is {agentVersion}");

        // Only a strictly greater version continues; for example, an offered 2.1 against an
        // installed 2.1 or 2.3 stops here.
        if (updateInfo.NewVersion <= agentVersion)
        {
          Log.Info("No new version available. Stopping update.");
          return 0;
        }

        Log.Info($"Newer Agent version {updateInfo.NewVersion} is available.");
        Log.Info("Downloading Agent installer to temporary folder.");

        // The cached file is named after the last segment of the URL path, so a path ending in
        // /files/setup.exe is stored as setup.exe under the agent's update-cache folder.
        var filename = Path.GetFileName(updateInfo.DownloadUrl.AbsolutePath);
        var targetFolderPath = Path.Combine(configuration.AgentAppDataFolder, "update-cache");
        var targetFilePath = Path.Combine(targetFolderPath, filename);
        DirectoryEx.EnsureDirectoryExists(targetFolderPath);

        var result = await DownloadFile(Client, updateInfo.DownloadUrl, targetFilePath, updateInfo.FileHashSha256);
        // SuccessFromCache counts as success because that file already matched the expected hash.
        if (result != FileDownloadStatus.Success && result != FileDownloadStatus.SuccessFromCache)
        {
          Log.Error("Installer file was not downloaded. Stopping auto update process.");
          return 0;
        }

        Log.Info($"Installer file downloaded to {targetFilePath}");

        Log.Info("Pre Run Installer file Hash check...");
        // The file is hashed again here because DownloadFile doesn't check a fresh download; after
        // a cache hit this is the second hash of the same file.
        if (File.Exists(targetFilePath))
        {
          var newFileSHA256 = ComputeFileHashSha256(targetFilePath);
          if (!string.Equals(updateInfo.FileHashSha256, newFileSHA256, StringComparison.InvariantCultureIgnoreCase))
          {
            Log.Error($"Installer file has different SHA256 hash ({newFileSHA256}). Stopping auto update process.");
            return 0;
          }

          Log.Info("Installer file has expected SHA256 hash...");
        }

        // now see if agent is ready to have new version installed
        bool runUpdateNow = false;
        // The agent is asked up to 20 times with a 500 ms pause after each refusal, so a refusing
        // agent adds at least 10 seconds of delay before the run gives up.
        int retries = 0;
        do
        {
          retries++;
          runUpdateNow = await CheckUpdateCanRunNowFromAgent(configuration, cts.Token);
          if (!runUpdateNow)
          {
            Log.Info("Agent postponed the auto update process.");
            await Task.Delay(500);
          }
        } while (!runUpdateNow && retries < 20);

        if (!runUpdateNow)
        {
          Log.Error("Agent stopped the auto update process.");
          return 0;
        }

        try
        {
          // A missing service ends the run with a logged error and exit code 0 rather than an
          // exception.
          if(!DoesServiceExist(branding.AutoUpdateServiceName))
          {
            Log.Error("The update service "+branding.AutoUpdateServiceName+" DOES NOT EXIST on current machine, Stopping auto update process..");
            return 0;
          }

          await RunUpdateWithService(branding, configuration, targetFilePath, cts.Token);
        }
        catch (Exception e)
        {
          Log.Error(e, "Failed to start auto update using ObveniaAutoUpdate service.");
        }
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to download update configuration.");
      }
      return 0;
    }

    /// <summary>
    /// Hands the installer to the auto-update Windows service and reports its exit code to the agent. Kept
    /// apart from RunUpdateAction, so a runtime without ServiceController.StartType (Mono) fails here, inside
    /// the caller's catch.
    /// </summary>
    private static async Task RunUpdateWithService(PelvaLining branding, IDesktopAgentConfiguration configuration, string targetFilePath, CancellationToken token)
    {
      using var updateService = new ServiceController(branding.AutoUpdateServiceName);

      Log.Info("Validating Update service start type...");
      // Any start type other than Manual only produces a warning; Disabled is the only value that
      // stops the run.
      if(updateService.StartType != ServiceStartMode.Manual)
      {
        Log.Warn("Update service start type is not valid! Should be [Manual] but is set to ["+updateService.StartType.ToString()+"]");
        if(updateService.StartType == ServiceStartMode.Disabled)
        {
          Log.Error("The update service "+branding.AutoUpdateServiceName+" has start type set to [disabled], update service will not be able to start! Go to Services and set the start type to [Manual]. Stopping auto update process..");
          return;
        }
      }

      // Only a Stopped service is started. A pending or running service is treated as busy with
      // another update, and paused states are rejected.
      switch (updateService.Status)
      {
        case ServiceControllerStatus.Stopped:
          var serviceExitCode = RunSoftwareUpdate(updateService, targetFilePath);
          
          // The code is reported whether or not the installer succeeded, including -1 when waiting
          // timed out.
          await ReportExitCodeToAgent(configuration, serviceExitCode, token);

          if (serviceExitCode == 0)
          {
            // update run fine. We can delete the last downloaded agent update from cache.
            Log.Info("Deleting the installer file from cache.");
            // The cached installer is kept for any non-zero code, so the next run can reuse it
            // through the cache hash check.
            FileEx.DeleteSafe(targetFilePath);
          }
          break;

        case ServiceControllerStatus.StartPending:
        case ServiceControllerStatus.StopPending:
        case ServiceControllerStatus.Running:
          Log.Warn($"Update service is running another update. Try again later. Service status = {updateService.Status}");
          break;

        case ServiceControllerStatus.ContinuePending:
        case ServiceControllerStatus.PausePending:
        case ServiceControllerStatus.Paused:
        default:
          Log.Error($"Update service is not in a valid state. We cannot run update at this time. Service status = {updateService.Status}");
          break;
      }
    }
    
    private static async Task<int> RunRegisterTaskAction()
    {
      try
      {
        var branding = new PelvaLining();
        var user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        var sid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value;
        // A placeholder text replaces a missing SID so registration still goes ahead for an
        // identity without a user SID.
        if (sid == null)
        {
          Log.Warn("Failed to get account SID value. Using null placeholder instead.");
          sid = "(null SID)";
        }

        var command = new RegisterScheduledTaskCommand();
        return await command.Execute(branding, user, sid);
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to execute register-task command.");
        return Hresult.E_FAIL;
      }
    }

    private static async Task<int> RunDeleteTasksAction()
    {
      try
      {
        var branding = new PelvaLining();
        var command = new DeleteScheduledTasksCommand();
        return await command.Execute(branding);
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to execute delete-tasks command.");
        return Hresult.E_FAIL;
      }
    }

    /// <summary>
    /// Returns true whenever the agent gives no answer: an invalid port, a failed call or a missed
    /// 500 ms deadline all let the update proceed. Only an explicit false from the agent postpones
    /// it.
    /// </summary>
    private static async Task<bool> CheckUpdateCanRunNowFromAgent(IDesktopAgentConfiguration configuration, CancellationToken token)
    {
      if (configuration.AgentGrpcPort <= 0)
      {
        Log.Info("Agent gRPC port value is invalid. Will continue with update.");
        return true;
      }

      // Each call opens its own channel to the agent on the loopback address and shuts it down.
      var channel = new Channel("127.0.0.1", configuration.AgentGrpcPort, ChannelCredentials.Insecure);
      try
      {
        var service = new Calrofen.Client.AutoUpdate.AgentAutoUpdateService.AgentAutoUpdateServiceClient(channel);
        var empty = new Google.Protobuf.WellKnownTypes.Empty();
        var deadline = DateTimeOffset.UtcNow.AddMilliseconds(500);
        var response = await service.NotifyAutoUpdateWillHappenAsync(empty, null, deadline.UtcDateTime, token);
        Log.Info($"Notified Agent that auto update will happen. Agent response: can_continue_with_auto_update={response.CanContinueWithAutoUpdate}");
        return response.CanContinueWithAutoUpdate;
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to notify Agent about auto update. Will continue with update.");
        return true;
      }
      finally
      {
        // Runs on every path, including the return of the agent's response from inside the try.
        await channel.ShutdownAsync();
      }
    }

    /// <summary>
    /// Best effort only: errors and a missed 500 ms deadline are just logged, so an unresponsive
    /// agent never changes the update result.
    /// </summary>
    private static async Task ReportExitCodeToAgent(IDesktopAgentConfiguration configuration, int exitCode, CancellationToken token)
    {
      if (configuration.AgentGrpcPort <= 0)
      {
        Log.Info("Agent gRPC port value is invalid. Skipping Agent notification.");
        return;
      }

      var channel = new Channel("127.0.0.1", configuration.AgentGrpcPort, ChannelCredentials.Insecure);
      try
      {
        var service = new Calrofen.Client.AutoUpdate.AgentAutoUpdateService.AgentAutoUpdateServiceClient(channel);
        var info = new Calrofen.Client.AutoUpdate.AutoUpdateCompletedInfo
        {
          InstallerExitCode = exitCode
        };
        var deadline = DateTimeOffset.UtcNow.AddMilliseconds(500);
        await service.NotifyAutoUpdateHasCompletedAsync(info, null, deadline.UtcDateTime, token);
        Log.Info("Notified Agent about finished update.");
      }
      catch (Exception e)
      {
        Log.Error(e, "Failed to notify Agent about finished update.");
      }
      finally
      {
        await channel.ShutdownAsync();
      }
    }

		/// <summary>
		/// Blocks while the service runs. The pipe server task is created before the service is
		/// launched, then the service is started and waited on for up to 25 minutes. Returns the
		/// code read from the pipe, or -1 if either wait times out.
		/// </summary>
		private static int RunSoftwareUpdate(ServiceController updateService, string targetFilePath)
    {
      var waitForServiceTimeout = TimeSpan.FromMinutes(25);
      
      var cts = new CancellationTokenSource();
			try
			{
        // Open an IPC communication channel for Auto Update service.
        var pipeName = $"ObveniaUpdate_{Guid.NewGuid():N}";

        // The same source first limits the pipe server to the service timeout and is later
        // shortened to 2 seconds; each CancelAfter call replaces the previous schedule.
        cts.CancelAfter(waitForServiceTimeout);
        var pipeServerTask = Task.Run(
          () => RunPipeServer(pipeName, cts.Token), cts.Token);

				Log.Info($"Running auto update using update service '{updateService.ServiceName}'.");
        
        // Passed to Start as a single array element, so the service receives the whole command as
        // one argument, with the path and pipe name quoted inside it.
        var commandLine = $"-command \"software-update\" -path \"{targetFilePath}\" -session \"{pipeName}\"";
        updateService.Start(new[] { commandLine });
        Log.Info("Service started.");

        try
        {
          Log.Info("Waiting for Stop status from Auto Update Service");
          //Wait, that time can be pretty long depending on endpoint speed...
          updateService.WaitForStatus(ServiceControllerStatus.Stopped, waitForServiceTimeout);
          Log.Info("Received Stop status from Auto Update Service");
          
          // Wait (but not long) for the server to finish reading.
          // There will only be data if the service exited prematurely.
          cts.CancelAfter(TimeSpan.FromSeconds(2));
          // If the pipe server hasn't finished within the 2 seconds, Wait throws
          // OperationCanceledException and the method falls through to -1.
          pipeServerTask.Wait(cts.Token);
          var serviceExitCode = pipeServerTask.Result;
          Log.Info($"Auto Update service reported exit code {serviceExitCode}");
          return serviceExitCode;
        }
        catch (System.ServiceProcess.TimeoutException e)
        {
          Log.Warn(e, $"Auto Update service did not stop before timeout.");
        }
        catch (OperationCanceledException e)
        {
          Log.Warn(e, $"Auto Update service did not report exit code before timeout.");
        }
        
        // -1 marks a timeout of either wait; it is reported to the agent like any other code, and
        // the cached installer is kept.
        return -1;
			}
			finally
			{
        cts.Dispose();
			}
		}

    /// <summary>
    /// Starts a pipe server and listens for connections until the application exits or the
    /// maximum wait time expires.
    /// </summary>
    private static async Task<int> RunPipeServer(string pipeName, CancellationToken token)
    {
      // The result stays E_FAIL unless the first read returns exactly four bytes; a shorter
      // message leaves it at E_FAIL.
      var exitCode = Hresult.E_FAIL;
      try
      {
        // Open our end of the communication channel.
        // The client (Auto Update service) will be opening the pipe by the same name.
        using (var pipeServer = new NamedPipeServerStream(
                 pipeName, 
                 PipeDirection.In,
                 1,
                 PipeTransmissionMode.Message,
                 PipeOptions.Asynchronous))
        {
          // Send some data if the Auto Update service has exited prematurely.
          // This will replicate what the agent service does and return proper exit codes.
          Log.Info($"Waiting for Auto Update service to connect to named pipe server...");
          // The pipe allows one inbound, message-mode client. Cancellation that surfaces as
          // TaskCanceledException yields E_ABORT, and any other exception yields E_FAIL.
          await pipeServer.WaitForConnectionAsync(token);
          Log.Trace($"Auto Update service connected to named pipe server...");

          // Read an Int32 value
          var buffer = new byte[4];
          var bytesRead = await pipeServer.ReadAsync(buffer, 0, buffer.Length, token);
          pipeServer.Disconnect();
          if (bytesRead == buffer.Length)
          {
            // Read in the machine's byte order; for example, bytes 01 00 00 00 give 1 on a
            // little-endian machine.
            exitCode = BitConverter.ToInt32(buffer, 0);
          }
          Log.Info($"Auto Update service reported exit code {exitCode}");
        }
      }
      catch (TaskCanceledException e)
      {
        Log.Error(e, $"The named pipe server was terminated.");
        exitCode = Hresult.E_ABORT;
      }
      catch (Exception e)
      {
        Log.Error(e, $"Error running the named pipe server.");
        exitCode = Hresult.E_FAIL;
      }

      return exitCode;
    }

    public static async Task<string> DownloadUpdateConfiguration(IBranding branding, IDesktopAgentConfiguration configuration)
    {
      // The address combines the domain from InstallTypeHelper with the branding's version file
      // name, and passes the percent-escaped client id as rcid; a null id gives an empty rcid.
      var installDomain = InstallTypeHelper.ComputeDomain(branding, configuration);
      var clientId = Uri.EscapeDataString(configuration.RemoteClientId ?? "");
      var address = $"https://{installDomain}/update/{branding.VersionInfoFilename}?rcid={clientId}&AutoUpdate=1";
      
      // An invalid address throws before the try, so the exception goes to the caller's catch.
      if(!Uri.TryCreate(address, UriKind.Absolute, out var url))
      {
        throw new UriFormatException($"Failed to create valid update address from value '{address}'.");
      }

      try
      {
        Log.Info($"Downloading update information from '{address}'");

        var userAgentValue = new System.Net.Http.Headers.ProductInfoHeaderValue(
          new System.Net.Http.Headers.ProductHeaderValue("UpdateHelper",
          Assembly.GetExecutingAssembly().GetName().Version.ToString()));
          // Runs on every call, so each call adds another User-Agent entry to the shared client's
          // default headers.
          Client.DefaultRequestHeaders.UserAgent.Add(userAgentValue);

        var data = await Client.GetStringAsync(url);

        Log.Trace($"Update configuration:\n{data}");
        return data;
      }
      catch (HttpRequestException)
      {
        throw;
      }
      catch (Exception ex)
      {
        Log.Error(ex, "Failed to download update configuration.");
      }

      return null;
    }

    /// <summary>
    /// Returns SuccessFromCache when an existing file already matches the expected hash (compared
    /// case-insensitively), and Failed for any non-success HTTP status. It returns Success after
    /// streaming the body over any existing file, but the fresh file's hash is not checked here.
    /// </summary>
    public static async Task<FileDownloadStatus> DownloadFile(HttpClient client, Uri downloadUrl, string targetFilename, string expectedHashSha256)
    {
      // If we have a downloaded file in cache we skip the download if we have a file with
      // the expected SHA256 hash value.
      if (File.Exists(targetFilename))
      {
        var fileSHA256 = ComputeFileHashSha256(targetFilename);
        if (string.Equals(expectedHashSha256, fileSHA256, StringComparison.InvariantCultureIgnoreCase))
        {
          Log.Info($"File downloaded in cache has expected SHA256 hash. Skipping download.");
          return FileDownloadStatus.SuccessFromCache;
        }

        Log.Info($"File in cache has different SHA256 hash ({fileSHA256}). Will download the installer file.");
      }

      // ResponseHeadersRead lets the status be checked first and the body be streamed in 8 KB
      // chunks, instead of buffering the whole installer in memory.
      using (var response = await client.GetAsync(downloadUrl, HttpCompletionOption.ResponseHeadersRead))
      {
        if (!response.IsSuccessStatusCode)
        {
          // A 404 and every other failure both return Failed; only the logged message differs.
          if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
          {
            // if a file is not available this could indicate that it is expected to be available within a very near future.
            // so we log an error and try again later
            Log.Error($"Installer file is not available on the server yet. Try update later. HTTP Status Code={response.StatusCode}");
            return FileDownloadStatus.Failed;
          }

          Log.Error($"Failed to download installer file. HTTP Status Code={response.StatusCode}");
          return FileDownloadStatus.Failed;
        }

        using (var contentStream = await response.Content.ReadAsStreamAsync())
        using (var fileStream = File.Create(targetFilename, 8192, FileOptions.Asynchronous))
        {
          long totalRead = 0;
          long totalReads = 0;
          var buffer = new byte[8192];
          var isMoreToRead = true;
        
          do
          {
            var read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
            if (read == 0)
            {
              isMoreToRead = false;
            }
            else
            {
              await fileStream.WriteAsync(buffer, 0, read);

              totalRead += read;
              totalReads += 1;

              // Logs every 500 reads; with full 8192-byte reads that is about every 4 MB (500 ×
              // 8192 = 4,096,000 bytes).
              if (totalReads % 500 == 0)
              {
                Log.Trace($"Download progress: {totalRead:n0} bytes");
              }
            }
          }
          while (isMoreToRead);
        }
      }

      return FileDownloadStatus.Success;
    }

    /// <summary>
    /// Returns 64 lowercase hex characters, two for each of the 32 hash bytes with the high nibble
    /// first. For example, byte 0xAB (171) gives 171 / 16 = 10, which maps to 'a', and 171 % 16 =
    /// 11, which maps to 'b'.
    /// </summary>
    internal static string ComputeFileHashSha256(string filename)
    {
      using (var sha256algo = System.Security.Cryptography.SHA256.Create())
      {
        using (var stream = File.OpenRead(filename))
        {
          var hashBytes = sha256algo.ComputeHash(stream);
          int hexLength = hashBytes.Length * 2;
          int byteIndex = 0;
			    var chars = new char[hexLength];
			    for (int i = 0; i < hexLength; i += 2)
			    {
				    var hashByte = hashBytes[byteIndex++];
            chars[i] = GetHexValue(hashByte / 16);
				    chars[i + 1] = GetHexValue(hashByte % 16);
			    }
			    return new string(chars);
        }
      }
    }

    /// <summary>
    /// Maps 0–9 to '0'–'9' and 10–15 to 'a'–'f'; its only caller passes nibble values from 0 to 15.
    /// </summary>
    private static char GetHexValue(int i)
		{
			if (i < 10)
			{
				return (char)('0' + i);
			}
			return (char)('a' + i - 10);
	  }

    private static async Task<int> RunVersionAction()
    {
      var name = Assembly.GetExecutingAssembly().GetName();
      Console.WriteLine($"{name.Name} v{name.Version}");
      return await Task.FromResult(0);
    }

    private static bool DoesServiceExist(string serviceName)
    {
       // Compares service names, not display names, using exact case-sensitive matching.
       return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == serviceName) != null;
    }

    private static async Task<int> HandleError()
    {
      // Reached for any unrecognised first argument; the action returns exit code 1.
      Console.WriteLine("Failed to parse command line arguments.");

      return await Task.FromResult(1);
    }
   }
}
