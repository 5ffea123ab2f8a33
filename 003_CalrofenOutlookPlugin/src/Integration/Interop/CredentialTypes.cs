using System;
using System.Runtime.InteropServices;

// ReSharper disable InconsistentNaming

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    /// <summary>
    /// The credential API calls, so WindowsCredentialsManager can be given another implementation.
    /// </summary>
    public interface INativeMethods
    {
        bool CredWrite(ref CREDENTIAL userCredential, uint flags);

        bool CredRead(string targetName, CredentialType type, int flags, out IntPtr credentialPtr);

        bool CredDelete(string targetName);
    }

    /// <summary>
    /// CRED_TYPE_* values; the plugin stores generic credentials only.
    /// </summary>
    public enum CredentialType : uint
    {
        Generic = 1
    }

    /// <summary>
    /// CRED_PERSIST_* values; the plugin keeps credentials beyond the logon session.
    /// </summary>
    public enum Persistence : uint
    {
        CRED_PERSIST_ENTERPRISE = 3
    }

    /// <summary>
    /// The CREDENTIALW structure of wincred.h.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CREDENTIAL
    {
        public uint Flags;
        public CredentialType Type;
        public string TargetName;
        public string Comment;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
        public uint CredentialBlobSize;
        public IntPtr CredentialBlob;
        public uint Persist;
        public uint AttributeCount;
        public IntPtr Attributes;
        public string TargetAlias;
        public string UserName;
    }

    /// <summary>
    /// The CREDENTIAL_ATTRIBUTEW structure of wincred.h.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CREDENTIAL_ATTRIBUTE
    {
        public string Keyword;
        public uint Flags;
        public uint ValueSize;
        public IntPtr Value;
    }

    /// <summary>
    /// The OLE IOleWindow interface, which gives the window handle of an Outlook window.
    /// </summary>
    [ComImport]
    [Guid("00000114-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
        /// <summary>
        /// First method of the interface; the later ContextSensitiveHelp is not used.
        /// </summary>
        void GetWindow(out IntPtr phwnd);
    }
}
