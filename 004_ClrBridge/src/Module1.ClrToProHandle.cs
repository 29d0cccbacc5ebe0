/*
 * Ties a BrgClrToPro to the 8-byte slot at me through a GCHandle whose IntPtr is stored there.
 * Construct first, because every other method here turns the slot back into a GCHandle; assign
 * replaces the target without changing the slot, and destruct frees the handle and zeroes the
 * slot.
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
    internal unsafe static BrgClrToPro _operatorConvert_ClrToPro( aw* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (BrgClrToPro)gcNotice.Target;
    }

    /// <summary>
    /// Reads the slot exactly as the convert operator does, so both return the same object, or null
    /// while nothing has been assigned since construction.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static BrgClrToPro _operatorReturn_ClrToPro(aw* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (BrgClrToPro)gcNotice.Target;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
    internal unsafe static aw* _operatorAssign_ClrToPro(aw* me, BrgClrToPro theClrToPro)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = theClrToPro;
        return me;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_ClrToPro(aw* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static aw* _ctorHandle_ClrToPro(aw* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
