/*
 * Answers whether a type is contained and creates an ITypeVisitor used as a builder.
 */
using System;

namespace Progress.ClrBridge
{
    public interface ITypeSystem
    {
        bool ContainsType(Type type, bool optimizecall);
        ITypeVisitor CreateBuilder();
    }
}
