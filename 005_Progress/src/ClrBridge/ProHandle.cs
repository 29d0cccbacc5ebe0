/*
 * Wraps an ABL HANDLE in a ulong that is read back only by explicit casts.
 */
using System;

namespace Progress.ClrBridge
{
    /// <summary>An ABL HANDLE value.</summary>
    public struct ProHandle
    {
        private readonly ulong _value;

        public ProHandle(ulong value)
        {
            _value = value;
        }

        public static explicit operator ulong(ProHandle handle)
        {
            return handle._value;
        }

        /// <summary>
        /// Keeps the low 32 bits in an unchecked context.
        /// </summary>
        public static explicit operator int(ProHandle handle)
        {
            return (int)handle._value;
        }
    }
}
