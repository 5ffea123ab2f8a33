using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using NLog;

namespace Calrofen.OutlookPlugin.Helpers
{
    public static class Helpers
    {
        /// <summary>
        /// The ProgID COM registers a type under: its ProgIdAttribute value, else its full name.
        /// </summary>
        public static string GetTypeProgId(Type type)
        {
            return type.GetCustomAttribute<ProgIdAttribute>()?.Value ?? type.FullName;
        }
    }

    public static class ExceptionHelper
    {
        /// <summary>
        /// The message of the exception and of each inner exception, one per line.
        /// </summary>
        public static string GetFormattedMessage(Exception exception)
        {
            var text = new StringBuilder();
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                if (text.Length > 0)
                {
                    text.AppendLine();
                }

                text.Append(ex.Message);
            }

            return text.ToString();
        }
    }

    public static class FileHelper
    {
        private static readonly Logger Log = LogManager.GetLogger("FileHelper");

        /// <summary>
        /// Deletes a temporary file; a null path or a failure is only logged, never thrown.
        /// </summary>
        public static void DeleteSilent(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Failed to delete file '{0}'.", path);
            }
        }
    }

    public static class HttpContentExtensions
    {
        /// <summary>
        /// Adds each value as a text part named by its key.
        /// </summary>
        public static void AddValues(this MultipartFormDataContent form, IEnumerable<KeyValuePair<string, string>> values)
        {
            foreach (var value in values)
            {
                form.Add(new StringContent(value.Value), value.Key);
            }
        }
    }
}
