/*
 * Keeps a string behind the 8-byte slot at me through a GCHandle IntPtr. The ctor allocates a
 * handle with a null target and must run first; assign swaps the target without touching the slot,
 * convert casts it back, and the dtor frees the handle and zeroes the slot.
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

	/// <summary>
	/// The language-support routines read their stored failure message through this, so the text
	/// returned is whichever string was assigned last.
	/// </summary>
	[SecuritySafeCritical]
    internal unsafe static string _operatorConvert_String( av* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (string)gcNotice.Target;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
    internal unsafe static av* _operatorAssign_String(av* me, string theString)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = theString;
        return me;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_String(av* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static av* _ctorHandle_String(av* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
