/*
 * Frees an Exception handle slot and clones one: the copy allocates a new GCHandle on the source's
 * target, so both slots share one Exception yet each must be freed once; the copy writes me
 * without reading it first.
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
    internal unsafe static void _dtorHandle_Exception(au* me)
    {
		GCHandle ___h = (GCHandle)(new IntPtr( *(long*)me ));
		___h.Free();
		*(long*)me = 0;
    }

    [SpecialName]
    internal unsafe static au* _copyHandle_Exception(au* me, au* other)
    {
        GCHandle source = (GCHandle)(new IntPtr(*(long*)other));
        GCHandle ___h = GCHandle.Alloc(source.Target);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
