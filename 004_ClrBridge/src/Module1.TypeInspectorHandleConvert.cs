/*
 * Reads the TypeInspector handle from the slot at me and casts its target, yielding null until
 * _operatorAssign_TypeInspector has stored one.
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

partial class Module1
{

	[SecuritySafeCritical]
    internal unsafe static TypeInspector _operatorConvert_TypeInspector(dd* me)
    {
        GCHandle gcNotice = (GCHandle)(new IntPtr(*(long*)me));
        return (TypeInspector)gcNotice.Target;
    }

}
