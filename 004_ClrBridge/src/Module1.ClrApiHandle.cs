/*
 * Keeps a ClrApi reachable through a GCHandle whose IntPtr is stored in the first 8 bytes at me.
 * The ctor must run first to allocate the handle, assign and convert then reuse it, and the dtor
 * frees it and zeroes the slot.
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
    internal unsafe static ClrApi _operatorConvert_ClrApi( az* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (ClrApi)gcNotice.Target;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
    internal unsafe static az* _operatorAssign_ClrApi(az* me, ClrApi hClrApi)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = hClrApi;
        return me;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_ClrApi(az* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static az* _ctorHandle_ClrApi(az* me)
    {
        // The handle starts with a null target, so converting before any assignment yields null
        // rather than a ClrApi.
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
