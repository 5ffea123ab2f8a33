using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Calrofen.OutlookPlugin.Integration
{
    /// <summary>
    /// Converts between string and SecureString for passwords going to and from the credential
    /// store.
    /// </summary>
    public static class SecureStringHelpers
    {
        /// <summary>
        /// Creates and returns a <b>SecureString</b> from from the specified <b>string</b>.
        /// </summary>
        /// <param name="password">String to convert to SecureString</param>
        /// <returns>Instance of <see cref="SecureString"/></returns>
        public static SecureString ToSecureString(this string password)
        {
            // Null or empty input gives an empty SecureString that is still writable. Non-empty
            // input gives a read-only one.
            if (string.IsNullOrEmpty(password))
            {
                return new SecureString();
            }

            var securePassword = new SecureString();
            foreach (var c in password)
            {
                securePassword.AppendChar(c);
            }
            securePassword.MakeReadOnly();
            return securePassword;
        }

        /// <summary>
        /// Creates and returns a <b>String</b> from from the specified <b>SecureString</b>.
        /// </summary>
        /// <param name="securePassword">DecureString to convert to String</param>
        /// <returns>Instance of <see cref="String"/></returns>
        public static string ToUnsecureString(this SecureString securePassword)
        {
            // Null and empty both map to string.Empty, so callers cannot tell them apart.
            if (securePassword == null || securePassword.Length == 0)
            {
                return string.Empty;
            }

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs even if the copy fails, and the unmanaged buffer is zeroed before it is
                // freed.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
