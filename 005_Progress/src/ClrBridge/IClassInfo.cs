/*
 * A minimal read-only view of a class that exposes only its name.
 */
using System;

namespace Progress.ClrBridge
{
    public interface IClassInfo
    {
        string Name { get; }
    }
}
