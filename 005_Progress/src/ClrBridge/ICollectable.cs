/*
 * Lets a tracked object report whether it is still alive and expose an opaque numeric id.
 */
using System;

namespace Progress.ClrBridge
{
    public interface ICollectable
    {
        bool IsAlive { get; }
        ulong OpaqueId { get; }
    }
}
