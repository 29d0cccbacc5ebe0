/*
 * Describes a field by its name, type name, Index and DType code, along with its reflection
 * FieldAttributes access flags.
 */
using System;
using System.Reflection;

namespace Progress.ClrBridge
{
    public interface IFieldInfo
    {
        string Name { get; }
        string FieldTypeName { get; }
        int Index { get; }
        int DType { get; }
        FieldAttributes Access { get; }
    }
}
