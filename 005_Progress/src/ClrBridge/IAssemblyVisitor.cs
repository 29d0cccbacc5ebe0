/*
 * Callbacks for walking reflection data, with one hook for an assembly and separate hooks for
 * class and interface types.
 */
using System;
using System.Reflection;

namespace Progress.ClrBridge
{
    public interface IAssemblyVisitor
    {
        void VisitAssembly(Assembly assembly);
        void VisitClass(Type type);
        void VisitInterface(Type type);
    }
}
