/*
 * Directory helpers that report or swallow failures instead of throwing.
 */
using System;
using System.IO;
using System.Security;
using NLog;

namespace Calrofen.AutoUpdate
{
    public static class DirectoryEx
    {
        private static readonly Logger Log = LogManager.GetLogger("DirectoryEx");
        /// <summary>
        /// Returns true when the directory already existed or was created, missing parents
        /// included. Any exception, such as access denied or an invalid path, is logged and gives
        /// false.
        /// </summary>
        public static bool EnsureDirectoryExists(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return true;
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Failed to create directory '" + path + "'.");
                return false;
            }
        }

        /// <summary>
        /// Deletes recursively and swallows every exception, a missing directory included, so the
        /// caller cannot tell whether anything was removed.
        /// </summary>
        public static void DeleteSafe(string path)
        {
            try
            {
                Directory.Delete(path, true);
            }
            catch
            {
            }
        }
    }
}
