using System.Runtime.InteropServices;

namespace Norroro.Interop
{
    [ComImport]
    [Guid("C2DE4D5E-C82C-45C3-8C74-CA8B2C4016A1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IManagedAggregator
    {
        /// <summary>
        /// typeName is resolved against the assembly that implements this interface; outerObject is
        /// released before the call returns.
        /// </summary>
        void CreateAggregatedInstance(string typeName, IComAggregator outerObject);
    }
}
