/*
 * Allocates 64 bytes with @new, runs abx on them with moi and ctx, and returns the result as an
 * IClrFromPro.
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
    internal static unsafe IClrFromPro* CreateClrFromPro(IProFromClr* moi, clrContext* ctx)
    {
        BrgClrFromPro* rv = (BrgClrFromPro*)@new(64);
        bool isComplete = false;
        try
        {
            if (rv != null)
            {
                rv = abx(rv, moi, ctx);
            }
            isComplete = true;
        }
        finally
        {
            // An exception from abx leaves isComplete false, so the 64-byte block is deleted
            // before the exception propagates.
            if (!isComplete)
                delete(rv, 64);
        }
        return (IClrFromPro*)rv;
    }
}
