/*
 * Clears the strong reference of a ProxyHandleHolder reached through a GCHandle value, returning 0
 * on success; a target of any other type, or null, is left alone.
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
    internal static unsafe long ReleaseProxyReference(BrgClrFromPro* me, long handle)
    {
		// A zero handle makes the GCHandle conversion throw, so it lands in the catch and aeh's
		// result is returned.
		try
		{				
			IntPtr iph = new IntPtr(handle);
            System.Runtime.InteropServices.GCHandle gch = (System.Runtime.InteropServices.GCHandle)iph;
			Object target = gch.Target;
			if(target is ProxyHandleHolder)
				((ProxyHandleHolder)target).StrongReference = null;
            return 0;
		}
		catch (Exception exc)
		{
			return aeh(me, exc);
		}
    }
}
