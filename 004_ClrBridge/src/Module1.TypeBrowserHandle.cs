/*
 * Binds a TypeBrowser to the 8-byte slot at me through a GCHandle whose IntPtr is stored there.
 * Construct first, because convert, return, assign and destruct all rebuild the GCHandle from the
 * slot; assign replaces only the target, and destruct frees the handle and writes 0 back.
 */
using System;
using g;
using Progress;
using Progress.ClrBridge;
using System.Runtime.InteropServices;
using System.Runtime;
using ATL;
using Progress.Messages;
using g.Win32;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Runtime.CompilerServices;
using System.Diagnostics;

partial class Module1
{

	[SecuritySafeCritical]
    internal unsafe static TypeBrowser _operatorConvert_TypeBrowser(de* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (TypeBrowser)gcNotice.Target;
    }

	/// <summary>
	/// Reads the slot exactly as the convert operator does, so both give the same TypeBrowser, or
	/// null before any assignment.
	/// </summary>
	[SecuritySafeCritical]
    internal unsafe static TypeBrowser _operatorReturn_TypeBrowser(de* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (TypeBrowser)gcNotice.Target;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
    internal unsafe static de* _operatorAssign_TypeBrowser(de* me, TypeBrowser _browser)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = _browser;
        return me;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_TypeBrowser(de* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static de* _ctorHandle_TypeBrowser(de* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
