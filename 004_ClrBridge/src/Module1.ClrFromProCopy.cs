/*
 * Copying through this reads nothing from other and hands back me, whose contents stay as they
 * were.
 */
using g;
using Progress;
using Progress.ClrBridge;
using System.Runtime;
using ATL;
using Progress.Messages;
using g.Win32;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Runtime.CompilerServices;

partial class Module1
{
    internal static unsafe IClrFromPro* ClrFromProCopy(IClrFromPro* me, IClrFromPro* other)
        {return me;}
}
