/*
 * Holds one certificate's identifying strings and writes them as string values into a registry key
 * that the caller opens and owns.
 */
using Microsoft.Win32;

namespace Calrofen.AutoUpdate.Configuration
{
    public class TrustedCertificateInfo
    {
        public string Name { get; set; }
        public string Subject { get; set; }
        public string SerialNumber { get; set; }
        public string ThumbprintSha1 { get; set; }

        /// <summary>
        /// The key must be opened writable. RegistryKey.SetValue throws on a null value, so every
        /// property must be set, or the values after the null one stay unwritten.
        /// </summary>
        public void Save(RegistryKey registryKey)
        {
            registryKey.SetValue("Name", Name);
            registryKey.SetValue("Subject", Subject);
            registryKey.SetValue("SerialNumber", SerialNumber);
            registryKey.SetValue("ThumbprintSha1", ThumbprintSha1);
        }
    }
}
