using Calrofen.OutlookPlugin;
using Microsoft.Win32;
using Xunit;

namespace OutlookPlugin.Tests
{
    /// <summary>An add-in class without the COMAddin attribute: registration skips it.</summary>
    public class PlainComClass : OutlookAddInBase { }

    public class RegistrationTests
    {
        /// <summary>
        /// The add-in key is the Outlook add-ins key plus the type's ProgId.
        /// </summary>
        private static RegistryKey AddInKey(System.Type type) =>
            Registry.CurrentUser.OpenSubKey(Constants.OutlookAddInsRegistryKey + @"\" + Calrofen.OutlookPlugin.Helpers.Helpers.GetTypeProgId(type));

        [Fact]
        public void RegasmWritesTheAddInKeyAndRemovesIt()
        {
            // Registration may create Software\Microsoft in an empty HKCU; the finally block
            // removes it only if this test created it.
            bool existed = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft") != null;
            try
            {
                OutlookAddInBase.RegisterAddIn(typeof(ObveniaOutlookAddIn));
                using (var key = AddInKey(typeof(ObveniaOutlookAddIn)))
                {
                    Assert.Equal(@"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Addins\ObveniaOutlookPlugin.AddIn", key.Name, ignoreCase: true);
                    Assert.Equal("Obvenia Outlook Plugin", key.GetValue("FriendlyName"));
                    Assert.Equal("Share e-mail attachments using Obvenia Workplace service.", key.GetValue("Description"));
                    // Outlook reads LoadBehavior as a DWORD; 3 loads the add-in at startup.
                    Assert.Equal(3, key.GetValue("LoadBehavior"));
                    Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("LoadBehavior"));
                }

                OutlookAddInBase.UnregisterAddIn(typeof(ObveniaOutlookAddIn));
                Assert.Null(AddInKey(typeof(ObveniaOutlookAddIn)));
                // A second unregister on a key that is already gone must not throw.
                OutlookAddInBase.UnregisterAddIn(typeof(ObveniaOutlookAddIn));

                // A type without the COMAddin attribute is skipped and leaves no key.
                OutlookAddInBase.RegisterAddIn(typeof(PlainComClass));
                Assert.Null(AddInKey(typeof(PlainComClass)));
            }
            finally
            {
                if (!existed) Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft", false);
            }
        }
    }
}
