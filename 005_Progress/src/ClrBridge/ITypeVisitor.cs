/*
 * Visitor over a reflected type and its members. Enter and Leave pairs bracket the type itself,
 * constructors, methods, getters, setters, generic and constructed methods, properties and events.
 * Each Enter returns a bool while its matching Leave returns nothing. The parent, interfaces,
 * nested types, fields and parameters each get a single call with no pairing. Event and generic
 * parameters get extra hooks on top of the plain parameter visit.
 */
using System;
using System.Reflection;

namespace Progress.ClrBridge
{
    public interface ITypeVisitor
    {
        /* visitation of the type */
        bool VisitEnter(Type info);
        void VisitLeave(Type info);
        void VisitParent(Type info);
        void VisitInterface(Type info);
        void VisitNested(Type info);

        /* visitation of the members */
        bool VisitEnter(ConstructorInfo info, String typename);
        void VisitLeave(ConstructorInfo info);

        bool VisitEnter(MethodInfo info);
        void VisitLeave(MethodInfo info);

        bool VisitGetterEnter(MethodInfo info);
        void VisitGetterLeave(MethodInfo info);
        bool VisitSetterEnter(MethodInfo info);
        void VisitSetterLeave(MethodInfo info);

        bool VisitGenericEnter(MethodInfo info);
        void VisitGenericLeave(MethodInfo info);
        /// <summary>
        /// A constructed method is visited with an explicit methodname string in addition to its
        /// MethodInfo.
        /// </summary>
        bool VisitConstructedEnter(MethodInfo info, String methodname);
        void VisitConstructedLeave(MethodInfo info);

        bool VisitEnter(PropertyInfo info);
        void VisitLeave(PropertyInfo info);

        bool VisitEnter(EventInfo info);
        void VisitLeave(EventInfo info);

        void Visit(FieldInfo info);
        void Visit(ParameterInfo info);

        /* visit parameter's supplemental attributes */
        void VisitEventParameter(ParameterInfo info);
        void VisitGenericParameter(ParameterInfo info);
    }
}
