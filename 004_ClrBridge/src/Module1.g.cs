using System;
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;

internal unsafe partial class Module1
{
    [FixedAddressValueType]
    internal static int unloadStarted;
    [FixedAddressValueType]
    internal static g.Progress stageOneProgress;
    [FixedAddressValueType]
    internal static g.Progress stageTwoProgress;
    [FixedAddressValueType]
    internal static int domainInitialized;
    [FixedAddressValueType]
    internal static bool domainFlag;
    [FixedAddressValueType]
    internal static g.Progress stageThreeProgress;
    [FixedAddressValueType]
    internal static g.Progress stageFourProgress;
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;
    [FixedAddressValueType]
    internal static void* lockHandle;
    [FixedAddressValueType]
    internal static int lockRefCount;
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    [DllImport("KERNEL32.dll", EntryPoint="DecodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", EntryPoint="EncodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* EncodePointer(void* _Ptr);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int ajw(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ATL.CAtlComModule* ajx(ATL.CAtlComModule* p0);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ajy(ATL.CAtlComModule* p0);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ajz(ATL.CAtlComModule* p0);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _exit(int p0);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* GetProcessHeap();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void free(void* p0);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int HeapDestroy(void* p0);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* HeapAlloc(void* p0, uint p1, ulong p2);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* HeapReAlloc(void* p0, uint p1, void* p2, ulong p3);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int strncmp(sbyte* p0, sbyte* p1, ulong p2);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0, ulong p1);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ulong HeapSize(void* p0, uint p1, void* p2);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* @new(ulong p0);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int HeapFree(void* p0, uint p1, void* p2);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void aka(void* p0, ulong p1);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int* _errno();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __fpe_flt_rounds();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* malloc(ulong p0);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* _getFiberPtrId();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool _Init_thread_wait(uint p0);

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(
        MethodImplOptions.Unmanaged |
        MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();

    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(
        MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();
}
