/*
 * Walks one type's declared constructors, methods, properties, events and fields and reports each
 * to an ITypeVisitor, after first reporting its base type, its interfaces and its public nested
 * types. Members are kept when they are public, protected or protected internal. Each member is
 * wrapped in an enter/leave pair. When an enter call returns false, the walker skips what lies
 * inside, but it still makes the matching leave call. WalkConstructed is a separate entry point
 * for a single method and runs its own enter/walk/leave pair outside Walk.
 */
using System;
using System.Reflection;

namespace Progress.ClrBridge
{
    /// <summary>
    /// Walks the public and protected members a type declares and drives an ITypeVisitor.
    /// Each VisitEnter answers whether to walk the member's parameters (or, for the type,
    /// its members); the matching VisitLeave is called either way.
    /// </summary>
    public class TypeWalker
    {
        /// <summary>
        /// DeclaredOnly stops inherited members from being reported again for every subclass.
        /// NonPublic is needed to find protected members at all, and IsVisible then drops the
        /// private and internal ones.
        /// </summary>
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance |
                                              BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        private ITypeVisitor _visitor;

        public TypeWalker(ITypeVisitor visitor)
        {
            _visitor = visitor;
        }

        /// <summary>
        /// If the visitor declines the type, nothing inside it is visited, but VisitLeave(type)
        /// still runs at the end.
        /// </summary>
        public void Walk(Type type)
        {
            if (_visitor.VisitEnter(type))
            {
                // BaseType is null for System.Object and for interfaces, so no parent is reported
                // for them.
                if (type.BaseType != null)
                    _visitor.VisitParent(type.BaseType);
                // GetInterfaces also returns interfaces inherited from base types, unlike the
                // DeclaredOnly member queries below.
                foreach (Type iface in type.GetInterfaces())
                    _visitor.VisitInterface(iface);
                // GetNestedTypes() without flags returns only public nested types, and these are
                // only reported, not walked.
                foreach (Type nested in type.GetNestedTypes())
                    _visitor.VisitNested(nested);

                foreach (ConstructorInfo ctor in type.GetConstructors(Declared))
                {
                    if (!IsVisible(ctor))
                        continue;
                    // The type's name is passed because a ConstructorInfo's own Name is ".ctor".
                    if (_visitor.VisitEnter(ctor, type.Name))
                        WalkParameters(ctor);
                    _visitor.VisitLeave(ctor);
                }

                foreach (MethodInfo method in type.GetMethods(Declared))
                {
                    // getters, setters and event accessors are walked with their member
                    if (!IsVisible(method) || method.IsSpecialName)
                        continue;
                    // Open generic methods get their own enter/leave pair. Closed ones reach the
                    // visitor only through WalkConstructed.
                    if (method.IsGenericMethodDefinition)
                    {
                        if (_visitor.VisitGenericEnter(method))
                            WalkParameters(method);
                        _visitor.VisitGenericLeave(method);
                    }
                    else
                    {
                        if (_visitor.VisitEnter(method))
                            WalkParameters(method);
                        _visitor.VisitLeave(method);
                    }
                }

                foreach (PropertyInfo property in type.GetProperties(Declared))
                {
                    // With nonPublic true both accessors are found whatever their access. A
                    // missing accessor is null, which IsVisible treats as not visible.
                    MethodInfo getter = property.GetGetMethod(true);
                    MethodInfo setter = property.GetSetMethod(true);
                    // A property counts as visible if either accessor is visible. For example, a
                    // public getter with a private setter enters the property and walks the getter
                    // only.
                    if (!IsVisible(getter) && !IsVisible(setter))
                        continue;
                    if (_visitor.VisitEnter(property))
                    {
                        if (IsVisible(getter))
                        {
                            // For an indexer the getter's parameters are the index parameters. The
                            // setter's parameters are the index parameters plus the value.
                            if (_visitor.VisitGetterEnter(getter))
                                WalkParameters(getter);
                            _visitor.VisitGetterLeave(getter);
                        }
                        if (IsVisible(setter))
                        {
                            if (_visitor.VisitSetterEnter(setter))
                                WalkParameters(setter);
                            _visitor.VisitSetterLeave(setter);
                        }
                    }
                    _visitor.VisitLeave(property);
                }

                foreach (EventInfo evt in type.GetEvents(Declared))
                {
                    // An event's visibility is judged by its add accessor alone.
                    if (!IsVisible(evt.GetAddMethod(true)))
                        continue;
                    if (_visitor.VisitEnter(evt))
                    {
                        // Parameters come from the handler delegate's Invoke signature, so
                        // EventHandler yields sender and e. They bypass WalkParameters, so no
                        // VisitGenericParameter is made for them.
                        foreach (ParameterInfo parameter in evt.EventHandlerType.GetMethod("Invoke").GetParameters())
                            _visitor.VisitEventParameter(parameter);
                    }
                    _visitor.VisitLeave(evt);
                }

                foreach (FieldInfo field in type.GetFields(Declared))
                {
                    // Fields get a single Visit with no enter/leave pair. The IsSpecialName test
                    // drops fields such as an enum's value__.
                    if ((field.IsPublic || field.IsFamily || field.IsFamilyOrAssembly) && !field.IsSpecialName)
                        _visitor.Visit(field);
                }
            }
            _visitor.VisitLeave(type);
        }

        public void WalkConstructed(MethodInfo method, string methodName)
        {
            if (_visitor.VisitConstructedEnter(method, methodName))
                WalkParameters(method);
            _visitor.VisitConstructedLeave(method);
        }

        /// <summary>
        /// Each parameter is visited. If its type involves an open generic parameter, such as T or
        /// List&lt;T&gt;, it is also reported through VisitGenericParameter.
        /// </summary>
        private void WalkParameters(MethodBase method)
        {
            foreach (ParameterInfo parameter in method.GetParameters())
            {
                _visitor.Visit(parameter);
                if (parameter.ParameterType.ContainsGenericParameters)
                    _visitor.VisitGenericParameter(parameter);
            }
        }

        private static bool IsVisible(MethodBase method)
        {
            // IsFamily is protected and IsFamilyOrAssembly is protected internal. Internal and
            // private protected members fail this test.
            return method != null && (method.IsPublic || method.IsFamily || method.IsFamilyOrAssembly);
        }
    }
}
