using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Obvenia.Workplace.AnalyticsService.Branding;

namespace Obvenia.Workplace.AnalyticsService
{
    /// <summary>
    /// Runs the analytics service: as a Windows service, or with "--console" in this console
    /// until Enter or Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var service = new AnalyticsWindowsService(new PelvaLining());
            if (!args.Contains("--console"))
            {
                ServiceBase.Run(service);
                return;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            // A closed stdin (ReadLine gives null) does not stop it, so it also runs in the background.
            new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
            service.StartServer();
            Console.WriteLine($"Listening on 127.0.0.1:{service.Port}. Press Enter or Ctrl+C to stop.");
            stop.WaitOne();
            service.StopServer();
        }
    }
}
