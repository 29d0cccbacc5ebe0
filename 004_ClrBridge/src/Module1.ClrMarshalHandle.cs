/*
 * Holds a ClrMarshal through a GCHandle whose IntPtr lives in the first 8 bytes at me. The ctor
 * allocates that handle with a null target, assign swaps the target in place, convert casts it
 * back, and the dtor frees the handle and writes 0 to the slot, after which the slot needs the
 * ctor again before reuse.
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
    internal unsafe static ClrMarshal _operatorConvert_ClrMarshal( ax* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (ClrMarshal)gcNotice.Target;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
    internal unsafe static ax* _operatorAssign_ClrMarshal(ax* me, ClrMarshal _marshal)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = _marshal;
        return me;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_ClrMarshal(ax* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static ax* _ctorHandle_ClrMarshal(ax* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
