using System;
using System.Runtime.InteropServices;
using NLog;

namespace Calrofen.AutoUpdate.UpdateHelper.Interop
{
    public interface INativeMethods
    {
        /// <summary>
        /// Attaches the process to its parent's console so that output written to the console is seen.
        /// </summary>
        bool AllocateConsole();

        /// <summary>
        /// Detaches the process from the console it was attached to.
        /// </summary>
        bool FreeConsole();
    }

    public class NativeMethods : INativeMethods
    {
        private static readonly Logger Log = LogManager.GetLogger(nameof(NativeMethods));

        private const int ATTACH_PARENT_PROCESS = -1;

        public bool AllocateConsole()
        {
            return Call(() => Kernel32.AttachConsole(ATTACH_PARENT_PROCESS));
        }

        public bool FreeConsole()
        {
            return Call(Kernel32.FreeConsole);
        }

        /// <summary>
        /// Where kernel32 does not exist (Mono on Linux) the process keeps its standard output as it is.
        /// </summary>
        private static bool Call(Func<bool> call)
        {
            try
            {
                return call();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                Log.Trace("kernel32 console functions are not available on this platform.");
                return false;
            }
        }

        private static class Kernel32
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool AttachConsole(int dwProcessId);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FreeConsole();
        }
    }
}
