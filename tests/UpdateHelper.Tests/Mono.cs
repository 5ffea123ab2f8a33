using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace UpdateHelper.Tests
{
    /// <summary>
    /// Starts the project's programs the way their users do: mono Program.exe arguments.
    /// </summary>
    internal static class Mono
    {
        public static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;

        public static Process Start(string exe, string arguments, string home = null)
        {
            // The exe path is quoted so that a bin folder containing spaces stays a single
            // argument.
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(BinFolder, exe)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                WorkingDirectory = BinFolder
            };
            // Mono keeps HKCU under $HOME/.mono/registry, so a fresh HOME gives the program an
            // empty registry.
            if (home != null) info.EnvironmentVariables["HOME"] = home;
            return Process.Start(info);
        }

        public static (int ExitCode, string Output) Run(string exe, string arguments, string home = null)
        {
            using (var process = Start(exe, arguments, home))
            {
                // Both pipes are drained before waiting; otherwise a full pipe buffer could block
                // the child, and the wait would then time out.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                // If the process is still running after 60 s, reading ExitCode throws.
                process.WaitForExit(60000);
                return (process.ExitCode, output.Result + error.Result);
            }
        }

        /// <summary>
        /// Port 0 lets the OS pick a port. The port is released on Stop, so another process could
        /// take it before the caller binds it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
