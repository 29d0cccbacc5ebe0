/*
 * Gives managed code access to an unmanaged COM object that describes an assembly name, declared
 * as an IUnknown-based interface that is matched by its GUID.
 */
namespace Progress.ClrBridge
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Members must keep this declaration order because it fixes their vtable slots, and Reserved
    /// holds a slot so the methods after it line up.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
    internal interface IAssemblyName
    {
        /// <summary>
        /// PreserveSig makes each method return its raw HRESULT as an int instead of throwing, so
        /// callers must check the result themselves.
        /// </summary>
        [PreserveSig]
        int SetProperty(int PropertyId, IntPtr pvProperty, int cbProperty);
        [PreserveSig]
        int GetProperty(int PropertyId, IntPtr pvProperty, ref int pcbProperty);
        [PreserveSig]
        int Finalize();
        [PreserveSig]
        int GetDisplayName(StringBuilder pDisplayName, ref int pccDisplayName, int displayFlags);
        [PreserveSig]
        int Reserved(ref Guid guid, object obj1, object obj2, string string1, long llFlags, IntPtr pvReserved, int cbReserved, out IntPtr ppv);
        [PreserveSig]
        int GetName(ref int pccBuffer, StringBuilder pwzName);
        [PreserveSig]
        int GetVersion(out int versionHi, out int versionLow);
        [PreserveSig]
        int IsEqual(IAssemblyName pAsmName, int cmpFlags);
        [PreserveSig]
        int Clone(out IAssemblyName pAsmName);
    }
}
