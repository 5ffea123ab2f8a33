/*
 * Owns a CREDENTIAL block returned by CredRead. The struct is copied out with PtrToStructure on
 * each call, and disposing the wrapper hands the pointer to CredFree exactly once.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    public sealed class CredentialWrapper : CriticalHandleZeroOrMinusOneIsInvalid
    {
        public CredentialWrapper(IntPtr handle)
        {
            SetHandle(handle);
        }

        public CREDENTIAL GetCredential()
        {
            if (IsInvalid)
            {
                throw new System.InvalidOperationException("Handle for structure CREDENTIAL is invalid.");
            }
            return (CREDENTIAL) Marshal.PtrToStructure(handle, typeof(CREDENTIAL));
        }

        protected override bool ReleaseHandle()
        {
            if (IsInvalid)
            {
                return false;
            }
            // Pointer fields of a copied CREDENTIAL refer to memory freed here, so they must be
            // read before disposal.
            NativeMethods.CredFreeNative(handle);
            SetHandleAsInvalid();
            return true;
        }
    }
}
