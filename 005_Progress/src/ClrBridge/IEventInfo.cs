/*
 * Describes an event: its handler type, its parameter types, and its return type both as a DType
 * code and as a .NET Type, plus flags for origin and access.
 */
using System;

namespace Progress.ClrBridge
{
    public interface IEventInfo
    {
        string Name { get; }
        /// <summary>
        /// EventHandlerType is the only member here that can be set.
        /// </summary>
        Type EventHandlerType {get; set; }
        Type[] ParameterTypes { get; }
        int ReturnDType { get; }
        Type ReturnDotNetType { get; }
        bool IsFromDotNet { get; }
        bool IsFromDotNetInterface { get; }
        bool IsFromDotNetAbstract { get; }
        bool IsPublic { get; }
        bool IsProtected { get; }
        bool HasDotNetSignature { get; }
    }
}
