/*
 * Adapts an Outlook Explorer to IWin32Window so it can serve as a Windows Forms owner. The handle
 * is looked up once at construction and stays IntPtr.Zero if that lookup fails.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using NetOffice.OutlookApi;

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    [DebuggerDisplay("Outlook.Explorer window. HWND={HandleValue}")]
    public class OutlookExplorerWindowWrapper : IWin32Window
    {
        private readonly IntPtr handle;

        public OutlookExplorerWindowWrapper(Explorer explorer)
        {
            handle = OutlookExplorerHelpers.GetWindowHandle(explorer);
        }

        public IntPtr Handle { get { return handle; } }

        string HandleValue { get { return handle.ToInt64().ToString("X", CultureInfo.InvariantCulture); } }
    }
}
