/*
 * Finds the native window handle behind an Outlook Explorer by querying its COM object for
 * IOleWindow and calling GetWindow on it. Each failure path returns IntPtr.Zero, and all of them
 * except a null explorer are logged, so callers only need to test for zero.
 */
using NLog;
using NetOffice.OutlookApi;
using System;
using System.Runtime.InteropServices;

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    public static class OutlookExplorerHelpers
    {
        static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static IntPtr GetWindowHandle(this Explorer explorer)
        {
            if (explorer == null)
            {
                return IntPtr.Zero;
            }

            var windowHandle = IntPtr.Zero;
            var underlyingObject = explorer.UnderlyingObject;
            if (underlyingObject == null)
            {
                Log.Error("Failed to get HWND for Outlook Inspector. Underlying COM object is null.");
                return windowHandle;
            }

            // Interface identifier of the standard COM IOleWindow interface.
            var oleWindowIid = new Guid("00000114-0000-0000-C000-000000000046");
            var unknownPointer = Marshal.GetIUnknownForObject(underlyingObject);
            // The HRESULT is not checked. An unsupported interface shows up as the out pointer
            // staying zero.
            Marshal.QueryInterface(
                unknownPointer,
                ref oleWindowIid,
                out IntPtr interfacePointer);
            // GetIUnknownForObject added a reference of its own.
            Marshal.Release(unknownPointer);
            if (interfacePointer == IntPtr.Zero)
            {
                Log.Error("Failed to cast Outlook Inspector to IOleWindow. Inspector instance type: {0}.", underlyingObject.GetType());
                return windowHandle;
            }

            // Wraps the raw interface pointer in a runtime callable wrapper typed as IOleWindow,
            // so GetWindow can be called from managed code.
            var oleWindow = Marshal.GetTypedObjectForIUnknown(interfacePointer, typeof(IOleWindow)) as IOleWindow;
            if (oleWindow == null)
            {
                Log.Error("Failed to get IOleWindow object from Outlook Inspector window '{0}'.", explorer.Caption);
            }
            else
            {
                try
                {
                    oleWindow.GetWindow(out windowHandle);
                    Log.Trace("Outlook Inspector window with Caption='{0}' has HWND={1:X}.", explorer.Caption, windowHandle.ToInt64());
                }
                catch (COMException comException)
                {
                    Log.Error($"Failed to get HWND handle from IOleWindow.GetWindow() for Inspector window '{explorer.Caption}'. HRESULT={comException.ErrorCode}. Exception: {comException}");
                    return IntPtr.Zero;
                }
                finally
                {
                    // Drops the reference that QueryInterface added, whether GetWindow returned
                    // normally or threw.
                    Marshal.Release(interfacePointer);
                }
            }
            return windowHandle;
        }
    }
}
