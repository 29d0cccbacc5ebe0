/*
 * Describes a property by its name, type, Index and DType. Getter and setter flags are kept apart
 * for public, protected and package-protected access. It also carries an optional string default
 * value and a localizable flag.
 */
using System;

namespace Progress.ClrBridge
{
    public interface IPropertyInfo
    {
        string Name { get; }
        Type PropertyType { get; }
        int Index { get; }
        int DType { get; }
        bool IsFromDotNet { get; }
        bool HasPublicGetter { get; }
        bool HasPublicSetter { get; }
        bool HasProtectedGetter { get; }
        bool HasProtectedSetter { get; }
        bool HasPkgProtectedGetter { get; }
        bool HasPkgProtectedSetter { get; }
        bool HasDefaultValue { get; }
        string DefaultValue { get; }
        bool IsLocalizable { get; }
    }
}
