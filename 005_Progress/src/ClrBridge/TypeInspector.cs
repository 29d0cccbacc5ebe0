using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.Serialization;


namespace Progress.ClrBridge {

/**
 * This class records with each inspection what types have been
 * inspected, so that a type which has already been inspected is
 * not inspected again.
 */
    public class TypeInspector : ITypeSystem {
        private ITypeSystem _typemanager;
        private ITypeResolutionService _typefinder;

        /**
         * The ObjectIDGenerator provides an id for each type we pass
         * to it, and reports whether the type is seen for the first
         * time.  This gives us an easy way to identify what we have
         * already inspected.
         */
        private ObjectIDGenerator _inspected;

        public bool checkOTM = true;

        public TypeInspector(ITypeSystem typemanager,
                             ITypeResolutionService typefinder) {
            _typemanager = typemanager;
            _typefinder  = typefinder;
            // Creates the generator, so _inspected is never null after construction.
            Clear();
        }

        public void Inspect(string typeName)
        {
            Type t = _typefinder.GetType(typeName, true);
            Inspect(t);
        }

        public void Inspect(Type type) 
        {
            TypeEnumerator typeEnumerator = new TypeEnumerator(type, this);
            // Each enumerated type gets its own new builder and walker, and is marked inspected
            // only after its walk returns.
            foreach (Type t in typeEnumerator) {
                ITypeVisitor visitor = _typemanager.CreateBuilder();
                TypeWalker walker = new TypeWalker(visitor);
                walker.Walk(t);
                SetInspected(t);
            }
        }

        public void Inspect(string typeName, Type[] genericParameters,
                            List<int> ranks) {

            /* The typename we are provided is the typename of the generic
             * type definition.  Since we must create an instance of the 
             * type in order to iterate over it, we must create an instance
             * of the generic type using the parameters merged with the 
             * typename here.
             */
            Type t = GetGenericType(typeName, genericParameters);
            // Ranks wrap the type in order, and an empty list leaves the generic type as is. Rank
            // 1 uses MakeArrayType() to get a vector T[] rather than T[*]. For example, ranks [2,
            // 1] give T[,][].
            foreach (int rank in ranks) {
                if (rank > 1) {
                    t = t.MakeArrayType(rank);
                } else {
                    t = t.MakeArrayType();
                }
            }
            Inspect(t);
        }

        public void Inspect(string typeName, string methodName,
                            int methodToken, Type[] parameters) {
            Type type = _typefinder.GetType(typeName, true);

            // The token is only meaningful within the module that declares the type.
            ModuleHandle handle = type.Module.ModuleHandle;
            RuntimeMethodHandle mHandle = handle.ResolveMethodHandle(methodToken);
            
            // Passing the type handle resolves the method in its declaring type's context, which
            // matters when that type is generic.
            MethodInfo method = (MethodInfo)
                MethodInfo.GetMethodFromHandle(mHandle, type.TypeHandle);

            // MakeGenericMethod throws unless the resolved method is a generic method definition.
            // The constructed method is walked but never recorded in _inspected.
            MethodInfo final  = method.MakeGenericMethod(parameters);
                

            ITypeVisitor visitor = _typemanager.CreateBuilder();
            TypeWalker walker = new TypeWalker(visitor);
            walker.WalkConstructed(final, methodName);
        }

        /**
         * Clear clears out the cached areas and resets the state of
         * the TypeInspector to that which is was when it was first
         * created.
         */
        public void Clear() {
            // A new generator forgets every recorded type, so all types are inspected again
            // afterwards.
            _inspected = new ObjectIDGenerator();
        }

        private bool IsInspected(Type type) {
            bool firstTime;

            // HasId only queries, and GetId below is what registers the type. Both compare by
            // reference.
            _inspected.HasId(type, out firstTime);
            return !firstTime;
        }

        private void SetInspected(Type type) {
            bool firstTime;

            _inspected.GetId(type, out firstTime);
        }

        public bool ContainsType(Type type, bool optimizecall) {
            // Null needs no inspection, so it is reported as already contained.
            if (type == null) return true;
            if (optimizecall && IsInspected(type)) return true;

            // Do not call inspect if the call has already been 
            // determined needed
            if (!checkOTM) {
                // The flag is consumed by one call. The next call consults the type manager again.
                checkOTM = true;
                return false;
            }
            return _typemanager.ContainsType(type, false);
        }

        public ITypeVisitor CreateBuilder() {
            return _typemanager.CreateBuilder();
        }

        public Type GetGenericType(string typeName, Type[] genericParameters) {
            Type t = _typefinder.GetType(typeName, true);
            // Throws if the number of arguments doesn't match the definition's type parameters.
            Type final = t.MakeGenericType(genericParameters);

            return final;
        }
    }
}
