/*
 * Contract for copying a .NET type's reflection metadata into a separate type entry.
 * CreateTypeEntry takes the type along with the counts npublic, nprotect, nconst and niface.
 * Constructors, events, fields, methods, parameters, properties, accessors, interfaces and the
 * base class are each registered through their own call. FinalizeMethod and FinalizeTypeEntry are
 * separate closing steps.
 */
using System;
using System.Reflection;

namespace Progress.ClrBridge
{
    public interface IClrTypeBuilder
    {
        bool TypeEntryExists(string name);
        void CreateTypeEntry(Type type, int npublic, int nprotect, int nconst, int niface);
        void FinalizeMethod();
        void FinalizeTypeEntry();
        /// <summary>
        /// Constructors, events, methods and accessors each pass an nparms value alongside their
        /// reflection object.
        /// </summary>
        void RegisterConstructor(ConstructorInfo info, int nparms);
        void RegisterEvent(EventInfo info, int nparms);
        void RegisterField(FieldInfo info);
        void RegisterMethod(MethodInfo info, int nparms);
		void RegisterParameter(ParameterInfo info);
		void RegisterProperty(PropertyInfo info);
		void RegisterGetMethod(MethodInfo info, int nparms);
		void RegisterSetMethod(MethodInfo info, int nparms);
		void RegisterInterface(Type info);
        void RegisterBaseClass(Type info);
    }
}
