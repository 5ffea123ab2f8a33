using Microsoft.Win32;
using System;
using Calrofen.OutlookPlugin.Helpers;
using NetOffice;
using NetOffice.OutlookApi;
using OutlookApi = NetOffice.OutlookApi;
using NetOffice.Tools;
using SystemInterface.Microsoft.Win32;
using SystemWrapper.Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using NetOffice.OutlookApi.Tools;

namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// NetOffice OutlookAddInBase - Base class for Outlook COM Addin
    /// </summary>
    [ComVisible(true), Guid("0AF2FB95-35DF-404F-AB8B-2A43ABC4307B")]
    public class OutlookAddInBase :
        NetOffice.OutlookApi.Tools.COMAddin
    {
        /// <summary>
        /// Registry provider. Default is Microsofts registry provider.
        /// </summary>
        private static IRegistry Registry = new RegistryWrap();

        #region COM Registration

        /// <summary>
        /// DON'T USE THIS METHOD - INFRASTRUCTURE!
        ///
        /// If you need customization of this method, you are doing it wrong!
        /// This method is called by the operating system when registering your library as COM server - run time only.
        /// By default is the programmID of the AddIn registered by the full qualified name of the AddIn type.
        /// </summary>
        /// <param name="type">Type of the class that implements IDTExtensibility2</param>
        [ComRegisterFunction]
        public static void RegisterAddIn(Type type)
        {
            // Goes through the swappable static provider, so a test that replaced it with
            // ChangeRegistryProvider also drives the OS-invoked registration path.
            RegisterAddIn(type, GetRegistryProvider());
        }

        /// <summary>
        /// DON'T USE THIS METHOD - INFRASTRUCTURE!
        ///
        /// If you need customization of this method, you are doing it wrong!
        /// This method is called by RegisterAddIn to allow US unit testing comfort.
        /// </summary>
        /// <param name="type">Type of the class that implements IDTExtensibility2</param>
        /// <param name="registry">Registry provider</param>
        protected internal static void RegisterAddIn(Type type, IRegistry registry)
        {
            // COM registration may hand in a null type; returning quietly keeps regasm from
            // failing on it.
            if (type == null)
                return;

            var attribAddinRegister = type.GetCustomAttribute<COMAddinAttribute>();

            // Only types carrying COMAddinAttribute are written as Outlook add-ins; any other
            // ComVisible class in the assembly is skipped.
            if (attribAddinRegister == null)
                return;

            var programId = Helpers.Helpers.GetTypeProgId(type);

            // CreateSubKey opens the key or creates it if absent, so registering twice overwrites
            // the same values instead of failing.
            using (var rootKey = registry.CurrentUser.CreateSubKey(Constants.OutlookAddInsRegistryKey))
            using (var addInKey = rootKey.CreateSubKey(programId))
            {
                addInKey.SetValue("FriendlyName", attribAddinRegister.Name);
                addInKey.SetValue("Description", attribAddinRegister.Description);
                // LoadBehavior is stored as a DWORD; Outlook reads this value type, and a string
                // value would not be understood.
                addInKey.SetValue("LoadBehavior", attribAddinRegister.LoadBehavior, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// DON'T USE THIS METHOD - INFRASTRUCTURE!
        ///
        /// If you need customization of this method, you are doing it wrong!
        /// This method is called by the operating system when unregistering your library as COM server - run time only.
        /// </summary>
        /// <param name="type">Type of the class that implements IDTExtensibility2</param>
        [ComUnregisterFunction]
        public static void UnregisterAddIn(Type type)
        {
            UnregisterAddIn(type, GetRegistryProvider());
        }

        /// <summary>
        /// DON'T USE THIS METHOD - INFRASTRUCTURE!
        ///
        /// If you need customization of this method, you are doing it wrong!
        /// This method is called by UnregisterAddIn to allow US unit testing comfort.
        /// </summary>
        /// <param name="type">Type of the class that implements IDTExtensibility2</param>
        /// <param name="registry">Registry provider</param>
        protected internal static void UnregisterAddIn(Type type, IRegistry registry)
        {
            // Unlike registration, no attribute check is made, so the key for this ProgID is
            // removed whatever the type carries.
            if (type == null)
                return;

            IRegistryKey rootKey = registry.CurrentUser;
            string programId = Helpers.Helpers.GetTypeProgId(type);

            // Opened writable because a subtree is deleted; a null key means nothing was ever
            // registered for this user.
            using (var key = rootKey.OpenSubKey(Constants.OutlookAddInsRegistryKey, true))
            {
                // Passing false to DeleteSubKeyTree makes a missing ProgID subkey a no-op rather
                // than an exception, so unregistering twice is harmless.
                if (null != key)
                    key.DeleteSubKeyTree(programId, false);
            }
        }

        #endregion

        #region INFRASTRUCTURE

        internal static IRegistry GetRegistryProvider()
        {
            return Registry;
        }

        /// <summary>
        /// Puts back the real registry, for tests that earlier swapped in a fake.
        /// </summary>
        internal static void ResetRegistryProvider()
        {
            Registry = new RegistryWrap();
        }

        internal static void ChangeRegistryProvider(IRegistry newRegistry)
        {
            // Rejects null so the static provider is never left unusable for later registration
            // calls.
            if (null == newRegistry)
                throw new ArgumentNullException("newRegistry");

            Registry = newRegistry;
        }

        #endregion
    }
}
