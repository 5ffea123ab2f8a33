/*
 * Stores, reads and deletes one generic Windows credential per application name through
 * INativeMethods. StoreCredential checks length limits, copies the password into native memory,
 * optionally attaches the user id as one attribute, writes the credential and frees what it
 * allocated. LoadCredentials reads the entry back into a UserCredentials, decoding the password
 * and user id from their byte counts. DeleteCredentials treats a missing entry as a quiet false.
 */
using NLog;
using Calrofen.OutlookPlugin.Integration.Interop;
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Calrofen.OutlookPlugin.Integration
{
    // ReSharper disable InconsistentNaming
    public class WindowsCredentialsManager : ICredentialStore
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The value Marshal.GetHRForLastWin32Error yields when the credential to delete does not
        /// exist.
        /// </summary>
        public const int HRESULT_ELEMENT_NOT_FOUND = unchecked((int)0x80070490); // ERROR_NOT_FOUND

        private readonly INativeMethods native;

        public WindowsCredentialsManager() : this(new NativeMethods())
        {
        }

        public WindowsCredentialsManager(INativeMethods native)
        {
            this.native = native;
        }

        public void StoreCredential(string applicationName, string serverName, string username, SecureString password, string userId)
        {
            // Limits are checked before any native memory is allocated. Up to 336 characters of
            // application name, 255 of server name and 512 of user name pass, so a 337-character
            // name throws; a null argument throws NullReferenceException here.
            if (applicationName.Length >= 337)
            {
                throw new ArgumentOutOfRangeException("applicationName", $"Application name cannot exceed {336} characters.");
            }

            if (serverName.Length >= 256)
            {
                throw new ArgumentOutOfRangeException("serverName", $"Server name cannot exceed {255} characters.");
            }

            if (username.Length >= 513)
            {
                throw new ArgumentOutOfRangeException("username", $"Username cannot exceed {512} characters.");
            }

            // A null or empty password becomes an empty string, giving a blob size of zero.
            var unmanagedPassword = password.ToUnsecureString();
            var unmanagedPasswordBytesCount = Encoding.Unicode.GetByteCount(unmanagedPassword);
            // UTF-16 uses two bytes per basic-plane character, so 256 such characters give 512
            // bytes and pass, while 257 give 514 and throw.
            if (unmanagedPasswordBytesCount > 512)
            {
                throw new ArgumentOutOfRangeException("password", $"Password converted to Unicode (UTF-16) bytes cannot exceed {512} bytes.");
            }

            // CredentialBlobSize counts only the password bytes, not the terminating null that
            // StringToCoTaskMemUni adds.
            var credential = new CREDENTIAL
            {
                AttributeCount = 0,
                Attributes = IntPtr.Zero,
                Comment = null,
                Type = CredentialType.Generic,
                Persist = (uint)Persistence.CRED_PERSIST_ENTERPRISE,
                TargetName = applicationName,
                UserName = username, // unique per TargetName attribute
                TargetAlias = serverName, // unique per TargetName attribute
                CredentialBlobSize = (UInt32)unmanagedPasswordBytesCount,
                CredentialBlob = Marshal.StringToCoTaskMemUni(unmanagedPassword)
            };

            // Blank or whitespace user ids are not stored. Otherwise the id goes into one
            // attribute whose keyword is the application name plus _userId, for example
            // MyApp_userId.
            if (!string.IsNullOrWhiteSpace(userId))
            {
                var attribute = CreateAttribute(
                    keyword: $"{credential.TargetName}_userId",
                    value: Marshal.StringToCoTaskMemUni(userId),
                    valueSize: (UInt32) Encoding.Unicode.GetByteCount(userId)
                );

                // The attribute struct is copied into HGlobal memory, so the credential points at
                // one native attribute and AttributeCount becomes 1.
                credential.Attributes = AllocateAttribute(attribute);
                credential.AttributeCount++;
            }

            try
            {
                // If the write fails, the last Win32 error is turned into an exception, and the
                // finally block still frees all native memory.
                if (!native.CredWrite(ref credential, 0))
                {
                    throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
            finally
            {
                if (credential.Attributes != IntPtr.Zero)
                {
                    // The user id copy and the marshaled keyword go with the attribute block.
                    Marshal.FreeCoTaskMem(Marshal.PtrToStructure<CREDENTIAL_ATTRIBUTE>(credential.Attributes).Value);
                    Marshal.DestroyStructure<CREDENTIAL_ATTRIBUTE>(credential.Attributes);
                    Marshal.FreeHGlobal(credential.Attributes);
                }
                if (credential.CredentialBlob != IntPtr.Zero)
                {
                    Marshal.ZeroFreeCoTaskMemUnicode(credential.CredentialBlob);
                }
            }
        }

        public UserCredentials LoadCredentials(string applicationName)
        {

            // Any read failure, including a missing entry, yields null.
            if (!native.CredRead(applicationName, CredentialType.Generic, 0, out IntPtr credentialPtr))
            {
                return null;
            }

            var userCredentials = new UserCredentials();
            // All fields are read inside this using block, because disposal frees the native
            // buffer that the blob and attribute pointers refer to.
            using (var credentialWrapper = new CredentialWrapper(credentialPtr))
            {
                var credential = credentialWrapper.GetCredential();
                userCredentials.ServerName = credential.TargetAlias;
                userCredentials.UserName = credential.UserName;

                var password = GetPasswordFromCredential(ref credential);
                if (password != null)
                {
                    userCredentials.Password = password.ToSecureString();
                }

                if (credential.Attributes != IntPtr.Zero)
                {
                    // Only the first attribute is read. Disposing this wrapper frees nothing,
                    // since that memory belongs to the credential block.
                    using (var attributeWrapper = new CredentialAttributeWrapper(credential.Attributes))
                    {
                        var attribute = attributeWrapper.GetCredentialAttribute();
                        userCredentials.UserId = GetUserIdFromCredentialAttribute(ref attribute);
                    }
                }

                return userCredentials;
            }
        }

        public bool DeleteCredentials(string applicationName)
        {
            // Returns true when the entry was deleted. It returns false both when the entry was
            // not found, which is not logged, and on other errors, which are logged rather than
            // thrown.
            var result = native.CredDelete(applicationName);
            if (result)
            {
                Log.Info("Deleted credentials '{0}' from Windows Credentials Manager.", applicationName);
                return result;
            }
            int hresult = Marshal.GetHRForLastWin32Error();
            if (hresult == HRESULT_ELEMENT_NOT_FOUND) // ignore when element is not found
            {
                return result;
            }
            var ex = Marshal.GetExceptionForHR(hresult);
            Log.Error("Cannot delete credentials '{0}' from Windows Credentials Manager. HRESULT = {1}, Message = {2}", applicationName, hresult, ex.Message);
            return result;
        }

        /// <summary>
        /// Returns null when there is no blob. Otherwise the byte size is halved into a character
        /// count, so a 10-byte blob yields 5 characters.
        /// </summary>
        internal static string GetPasswordFromCredential(ref CREDENTIAL credential)
        {
            var unmanagedCreatedBlobPointer = credential.CredentialBlob;
            if (unmanagedCreatedBlobPointer != IntPtr.Zero)
            {
                // size in bytes but we need chars so need to divide by 2
                return Marshal.PtrToStringUni(unmanagedCreatedBlobPointer, (int)credential.CredentialBlobSize / 2);
            }
            return null;
        }


        /// <summary>
        /// Decodes the attribute value the same way as the password; a null value pointer gives a
        /// null user id.
        /// </summary>
        internal static string GetUserIdFromCredentialAttribute(ref CREDENTIAL_ATTRIBUTE attribute)
        {
            var unmanagedAttributeValuePointer = attribute.Value;
            if (unmanagedAttributeValuePointer != IntPtr.Zero)
            {
                // size in bytes but we need chars so need to divide by 2
                return Marshal.PtrToStringUni(unmanagedAttributeValuePointer, (int)attribute.ValueSize / 2);
            }
            return null;
        }

        CREDENTIAL_ATTRIBUTE CreateAttribute(string keyword, IntPtr value, UInt32 valueSize)
        {
            // Keywords may have up to 255 characters and values up to 255 bytes. A 127-character
            // user id (254 bytes) fits, while 128 characters (256 bytes) throws.
            if (keyword.Length >= 256)
            {
                throw new ArgumentOutOfRangeException("keyword", $"Attribute keyword cannot exceed {255} characters.");
            }

            if (valueSize >= 256)
            {
                throw new ArgumentOutOfRangeException("valueSize", $"Attribute value size cannot exceed {255} bytes.");
            }

            return new CREDENTIAL_ATTRIBUTE
            {
                Keyword = keyword,
                Value = value,
                ValueSize = valueSize
            };
        }

        /// <summary>
        /// The caller must destroy the structure and free the returned block with FreeHGlobal, as
        /// the finally block in StoreCredential does.
        /// </summary>
        IntPtr AllocateAttribute(CREDENTIAL_ATTRIBUTE attribute)
        {
            // Marshal the object from a managed object to an unmanaged block of memory.
            IntPtr ptrToStructure = Marshal.AllocHGlobal(Marshal.SizeOf(attribute));
            // False, because the freshly allocated block holds no earlier structure to destroy.
            Marshal.StructureToPtr(attribute, ptrToStructure, false);
            return ptrToStructure;
        }
    }
}
