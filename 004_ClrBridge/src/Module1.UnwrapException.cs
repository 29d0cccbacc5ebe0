/*
 * Strips one TargetInvocationException layer and returns its InnerException, which may be null;
 * any other exception comes back as passed, and me is not used.
 */
using System;
using g;
using Progress;
using Progress.ClrBridge;
using System.Runtime;
using ATL;
using Progress.Messages;
using System.Reflection;
using g.Win32;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Runtime.CompilerServices;

partial class Module1
{
    internal static unsafe Exception UnwrapException(BrgClrFromPro* me, Exception exc)
        {if(exc is TargetInvocationException)return exc.InnerException;return exc;}
}
