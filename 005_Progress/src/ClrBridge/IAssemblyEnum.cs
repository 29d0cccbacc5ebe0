/*
 * Declares a COM enumerator of assemblies, imported by the interface's Guid.
 */
namespace Progress.ClrBridge
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("21B8916C-F28E-11D2-A473-00C04F8EF448")]
    internal interface IAssemblyEnum
    {
        /// <summary>
        /// PreserveSig returns each HRESULT as the int result instead of throwing.
        /// </summary>
        [PreserveSig]
        int GetNextAssembly(IntPtr pvReserved, out IAssemblyName ppName, int dwFlags);
        [PreserveSig]
        int Reset();
        [PreserveSig]
        int Clone(out IAssemblyEnum ppEnum);
    }
}
