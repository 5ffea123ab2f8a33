using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Norroro.Interop
{
    [Guid("DFAD5A25-FC48-4ED6-9659-9CA68AE8F05E")]
    [ProgId("Obvenia.OutlookAddin.ManagedAggregator")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ManagedAggregator : IManagedAggregator
    {
        /// <summary>
        /// Creates the managed type named by typeName from this assembly as the inner part of a COM
        /// aggregate whose outer object is outerObject, and hands the inner pointer to the outer
        /// object.
        /// </summary>
        public void CreateAggregatedInstance(string typeName, IComAggregator outerObject)
        {
            IntPtr outerObjectPointer = IntPtr.Zero;
            IntPtr innerObjectPointer = IntPtr.Zero;

            try
            {
                string thisAssemblyFullName = Assembly.GetExecutingAssembly().FullName;
                
                // Get reference to the COM object (VSTO wrapper).
                outerObjectPointer = Marshal.GetIUnknownForObject(outerObject);
                
                // Get reference to the aggregated object.
                object innerObject = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(thisAssemblyFullName, typeName);
                // The outer IUnknown must already be held before this call, because the inner
                // object delegates its IUnknown calls to it.
                innerObjectPointer = Marshal.CreateAggregatedObject(outerObjectPointer, innerObject);

                // Pass the aggregated object pointer to the VSTO COM wrapper.
                outerObject.SetInnerPointer(innerObjectPointer);
            }
            finally
            {
                // Both pointers start as IntPtr.Zero, so the finally block releases only what was
                // obtained, even when creation throws partway.
                if (outerObjectPointer != IntPtr.Zero)
                {
                    // Release the reference to the outer COM object.
                    Marshal.Release(outerObjectPointer);
                }

                // The outer object is expected to AddRef the inner pointer in SetInnerPointer;
                // releasing here drops only this method's reference.
                if (innerObjectPointer != IntPtr.Zero)
                {
                    // Release our reference to the COM object; the VSTO wrapper holds one, now.
                    Marshal.Release(innerObjectPointer);
                }
                
                // Release our reference to the COM object
                
                Marshal.ReleaseComObject(outerObject);
            }
        }
    }
}
