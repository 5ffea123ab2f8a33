/*
 * Wraps a pointer to a native CREDENTIAL_ATTRIBUTE so it can be read as a managed struct inside a
 * using block. A zero or minus-one pointer counts as invalid, and reading it then throws
 * InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    public sealed class CredentialAttributeWrapper : CriticalHandleZeroOrMinusOneIsInvalid
    {
        public CredentialAttributeWrapper(IntPtr handle)
        {
            SetHandle(handle);
        }

        public CREDENTIAL_ATTRIBUTE GetCredentialAttribute()
        {
            if (IsInvalid)
            {
                throw new InvalidOperationException("Handle for structure CREDENTIAL_ATTRIBUTES is invalid.");
            }
            return (CREDENTIAL_ATTRIBUTE)Marshal.PtrToStructure(handle, typeof(CREDENTIAL_ATTRIBUTE));
        }

        /// <summary>
        /// Releasing only marks the handle invalid and frees no memory.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            if (IsInvalid)
            {
                return false;
            }
            SetHandleAsInvalid();
            return true;
        }
    }
}
