/*
 * Points the existing TypeInspector handle at _inspector without allocating a new one, so the slot
 * must already hold a handle from _ctorHandle_TypeInspector.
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
    internal unsafe static dd* _operatorAssign_TypeInspector(dd* me, TypeInspector _inspector)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        gcNotice.Target = _inspector;
        return me;
    }

}
