using System;
using System.Runtime.InteropServices;

namespace Norroro.Interop
{
    /// <summary>
    /// Implemented by the native wrapper; it receives the inner IUnknown of the aggregated managed
    /// object.
    /// </summary>
    [ComImport]
    [Guid("44C85AE2-384F-4A04-833D-C6D0964BA00C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComAggregator
    {
        /// <summary>
        /// pUnkInner is released by the caller right after this returns, so the implementation must
        /// keep its own reference.
        /// </summary>
        void SetInnerPointer(IntPtr pUnkInner);
    }
}
