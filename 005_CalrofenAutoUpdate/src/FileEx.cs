/*
 * File helpers that turn exceptions into a false result.
 */
using System.IO;
using NLog;

namespace Calrofen.AutoUpdate
{
    public static class FileEx
    {
        /// <summary>
        /// Returns true only when the file existed and was deleted. A missing file and a failed
        /// delete both return false, so false does not prove the file is still there.
        /// </summary>
        public static bool DeleteSafe(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// File.Copy is called without overwrite, so an existing destination throws and the method
        /// returns false.
        /// </summary>
        public static bool CopySafe(string sourceFileName, string destFileName)
        {
            try
            {
                File.Copy(sourceFileName, destFileName);
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
