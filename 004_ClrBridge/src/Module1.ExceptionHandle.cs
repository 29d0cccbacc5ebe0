/*
 * Stores an Exception behind the 8-byte slot at me as a GCHandle IntPtr. The ctor allocates an
 * empty handle, assign replaces its target in place and convert casts it back, while
 * _dtorHandle_Exception frees it.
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
	/// Yields null if no exception has been assigned since the ctor ran, because the handle starts
	/// with a null target.
	/// </summary>
	[SecuritySafeCritical]
    internal unsafe static Exception _operatorConvert_Exception( au* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (Exception)gcNotice.Target;
    }

    [SecurityCritical]
	[DebuggerStepThrough]
    internal unsafe static au* _operatorAssign_Exception(au* me, Exception _exception)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = _exception;
        return me;
    }

    [SecuritySafeCritical]
	[DebuggerStepThrough]
    internal unsafe static au* _ctorHandle_Exception(au* me)
    {
        GCHandle ___h = GCHandle.Alloc(null);
        *(long*)me = ((IntPtr)___h).ToInt64();
        return me;
    }

}
