/*
 * Constructs and destroys two kinds of handle slot: each ctor stores a fresh GCHandle with a null
 * target as a 64-bit value at me, and each dtor frees that handle and zeroes the slot. The
 * TypeInspector slot's target is set by _operatorAssign_TypeInspector and read by
 * _operatorConvert_TypeInspector between those two calls.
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

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_TypeInspector(dd* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static dd* _ctorHandle_TypeInspector(dd* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void _dtorHandle_Auxiliary(dh* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static dh* _ctorHandle_Auxiliary(dh* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
