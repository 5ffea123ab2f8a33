// Stand-in for NetOffice.OfficeApi (the Office object model shared by the host program Outlook, which can't be had
// here): the ribbon objects the host hands to ribbon callbacks, and the host's language settings.
using System.Globalization;

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoAppLanguageID { msoLanguageIDUI = 2 }
}

namespace NetOffice.OfficeApi
{
    /// <summary>The loaded ribbon, handed to the ribbon's onLoad callback.</summary>
    public class IRibbonUI : COMObject
    {
        public IRibbonUI() { }
    }

    /// <summary>A ribbon control pressed or asked about; Context is the window (inspector or explorer) it is in.</summary>
    public class IRibbonControl : COMObject
    {
        public IRibbonControl(object context) { Context = context; }

        public object Context { get; }
    }

    /// <summary>The host's languages: this in-memory host runs in the UI culture of its process.</summary>
    public class LanguageSettings : COMObject
    {
        public LanguageSettings(COMObject parentObject, object underlyingObject) : base(parentObject, underlyingObject) { }

        public int LanguageID(Enums.MsoAppLanguageID id) => CultureInfo.CurrentUICulture.LCID;
    }
}
