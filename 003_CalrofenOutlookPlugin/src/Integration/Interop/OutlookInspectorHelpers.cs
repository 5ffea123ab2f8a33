/*
 * Finds the native window handle behind an Outlook Inspector by asking its COM object for
 * IOleWindow and calling GetWindow on it. Each failure path returns IntPtr.Zero, and all of them
 * except a null inspector are logged, so callers only need to check for zero.
 */
using NLog;
using NetOffice.OutlookApi;
using System;
using System.Runtime.InteropServices;

namespace Calrofen.OutlookPlugin.Integration.Interop
{
    public static class OutlookInspectorHelpers
    {
        static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static IntPtr GetWindowHandle(this Inspector inspector)
        {
            if (inspector == null)
            {
                return IntPtr.Zero;
            }

            var windowHandle = IntPtr.Zero;
            var underlyingObject = inspector.UnderlyingObject;
            if (underlyingObject == null)
            {
                Log.Error("Failed to get HWND for Outlook Inspector. Underlying COM object is null.");
                return windowHandle;
            }

            // Interface identifier of the standard COM IOleWindow interface.
            var oleWindowIid = new Guid("00000114-0000-0000-C000-000000000046");
            var unknownPointer = Marshal.GetIUnknownForObject(underlyingObject);
            // The HRESULT is ignored. If the interface is not supported, the out pointer stays
            // zero, and the next check catches that.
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

            // Gives the raw pointer a managed wrapper typed as IOleWindow, so GetWindow can be
            // called on it.
            var oleWindow = Marshal.GetTypedObjectForIUnknown(interfacePointer, typeof(IOleWindow)) as IOleWindow;
            if (oleWindow == null)
            {
                Log.Error("Failed to get IOleWindow object from Outlook Inspector window '{0}'.", inspector.Caption);
            }
            else
            {
                try
                {
                    oleWindow.GetWindow(out windowHandle);
                    Log.Trace("Outlook Inspector window with Caption='{0}' has HWND={1:X}.", inspector.Caption, windowHandle.ToInt64());
                }
                catch (COMException comException)
                {
                    Log.Error("Failed to get HWND handle from IOleWindow.GetWindow() for Inspector window '{0}'. HRESULT={1}. Exception: {2}", inspector.Caption, comException.ErrorCode, comException);
                    return IntPtr.Zero;
                }
                finally
                {
                    // Releases the reference that QueryInterface added, whether GetWindow
                    // succeeded or threw a COMException.
                    Marshal.Release(interfacePointer);
                }
            }
            return windowHandle;
        }
    }
}
