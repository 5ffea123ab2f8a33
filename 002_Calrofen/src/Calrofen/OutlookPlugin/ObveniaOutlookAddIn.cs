using System.Runtime.InteropServices;

using Microsoft.Win32;

using NetOffice.Tools;

namespace Calrofen.OutlookPlugin
{
    /// <summary>
    /// The Guid and ProgId identify the add-in in COM registration, so changing either registers it
    /// as a different add-in.
    /// </summary>
    [ComVisible(true)]
    [Guid("C3B626D0-E470-4F72-A43C-16DF1017DE04")]
    [ProgId("ObveniaOutlookPlugin.AddIn")]
    [COMAddin("Obvenia Outlook Plugin", "Share e-mail attachments using Obvenia Workplace service.", 3)]
    [RegistryLocation(RegistrySaveLocation.LocalMachine)]
    public class ObveniaOutlookAddIn : ShareAddIn
    {
        /// <summary>
        /// COM activation needs a public parameterless constructor.
        /// </summary>
        public ObveniaOutlookAddIn(){}

        protected override string BrandName
        {
            get { return "Obvenia"; }
        }
    }
}
