/*
 * Adapts an Outlook Inspector to IWin32Window so it can own Windows Forms dialogs. The handle is
 * resolved once in the constructor and is IntPtr.Zero if that lookup failed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using NetOffice.OutlookApi;

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    [DebuggerDisplay("Outlook.Inspector window. HWND={HandleValue}")]
    public class OutlookInspectorWindowWrapper : IWin32Window
    {
        private readonly IntPtr handle;

        public OutlookInspectorWindowWrapper(Inspector inspector)
        {
            handle = OutlookInspectorHelpers.GetWindowHandle(inspector);
        }

        public IntPtr Handle { get { return handle; } }

        string HandleValue { get { return handle.ToInt64().ToString("X", CultureInfo.InvariantCulture); } }
    }
}
