/*
 * Describes a method by its name, Index, return DType and parameter types, and IsSameMethod
 * compares it with a reflection MethodInfo.
 */
using System;
using System.Reflection;

namespace Progress.ClrBridge
{
    public interface IMethodInfo
    {
        string Name { get; }
        int Index { get; }
        int ReturnDType { get; }
        Type[] ParameterTypes { get; }
        bool IsSameMethod(MethodInfo method);
    }
}
