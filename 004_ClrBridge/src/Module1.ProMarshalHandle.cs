/*
 * Binds a ProMarshal to the 8-byte slot at me via a GCHandle IntPtr stored there. The ctor must
 * run before anything else, since convert, return, assign and the dtor all rebuild the GCHandle
 * from the slot; assign changes only the target, and the dtor frees the handle and leaves 0
 * behind.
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
    internal unsafe static ProMarshal _operatorConvert_ProMarshal( ay* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (ProMarshal)gcNotice.Target;
    }

    /// <summary>
    /// Same read as the convert operator: both yield the current target, which is null until
    /// something has been assigned after construction.
    /// </summary>
    [SecuritySafeCritical]
    internal unsafe static ProMarshal _operatorReturn_ProMarshal(ay* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (ProMarshal)gcNotice.Target;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
    internal unsafe static ay* _operatorAssign_ProMarshal(ay* me, ProMarshal _marshal)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = _marshal;
        return me;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_ProMarshal(ay* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static ay* _ctorHandle_ProMarshal(ay* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
