/*
 * Declares P/Invoke entry points for the Windows credential store in Advapi32 and exposes write,
 * read and delete through the INativeMethods instance methods, so callers can substitute another
 * implementation. The Unicode W entry points are used, and SetLastError lets callers fetch the
 * Win32 error after a false return.
 */
using System;
using System.Runtime.InteropServices;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InconsistentNaming

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    public class NativeMethods : INativeMethods
    {
        /// <summary>
        /// Frees buffers returned by CredRead. It is internal so that CredentialWrapper can call it
        /// on release.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
        internal static extern void CredFreeNative(
            [In] IntPtr cred);

        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredWriteNative(
            [In] ref CREDENTIAL userCredential,
            [In] System.UInt32 flags);

        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredReadNative(
            [In] string targetName,
            [In] CredentialType type,
            [In] int flags,
            out IntPtr credentialPtr);

        [DllImport("Advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredDeleteNative(
            [In] string targetName,
            [In] uint type,
            [In] uint flags);

        public bool CredWrite(ref CREDENTIAL userCredential, uint flags)
        {
            return CredWriteNative(ref userCredential, flags);
        }

        public bool CredRead(string targetName, CredentialType type, int flags, out IntPtr credentialPtr)
        {
            return CredReadNative(targetName, type, flags, out credentialPtr);
        }

        public bool CredDelete(string targetName)
        {
            // Always targets the generic credential type with flags 0, which matches how
            // WindowsCredentialsManager writes its entries.
            return CredDeleteNative(targetName, (uint)CredentialType.Generic, 0);
        }
    }
}
