/*
 * Tallies members of reflected types as an ITypeVisitor: public and protected methods and fields,
 * properties and events (counted as public), constructors and implemented interfaces. Counting
 * happens inside the visitor callbacks, and the totals are read through the four properties
 * afterwards. The counters are never reset, so one instance accumulates over every type it is
 * driven through.
 */
using System;
using System.Reflection;

namespace Progress.ClrBridge
{

	public class CountingVisitor : ITypeVisitor
	{
    /// <summary>
    /// Incremented by public methods and fields, and also by every property and event whatever
    /// their accessibility.
    /// </summary>
    private int npublic;
    private int nprotected;
    private int nconstructors;
    private int ninterfaces;

    public CountingVisitor()
		{
		}

    #region ITypeVisitor Members

    public bool VisitEnter(Type type)
    {
      return true;
    }

    public void VisitLeave(Type type)
    {
    }

    public void VisitParent(Type parent)
    {
    }

    public void VisitInterface(Type type)
    {
      ninterfaces++;
    }

    public void VisitNested(Type nested)
    {
    }

    public bool VisitEnter(ConstructorInfo constructor, string typename)
    {
      // Constructors are counted here at enter time regardless of accessibility; the false result
      // is passed back to whatever drives the visit.
      ++nconstructors;
      return false;
    }

    public void VisitLeave(ConstructorInfo constructor)
    {
    }

    public bool VisitEnter(MethodInfo method)
    {
      //ignore methods like property getters and setters
      return false;
    }

    public void VisitLeave(MethodInfo method)
    {
			// Methods are counted on leave rather than enter. A method has a single accessibility,
			// so at most one of these three tests holds; family and family-or-assembly both count
			// as protected, while assembly-only and private methods count nowhere.
			if (method.IsPublic) ++npublic;
      if (method.IsFamily) ++nprotected;
      if (method.IsFamilyOrAssembly) ++nprotected;
		}

    public bool VisitGenericEnter(MethodInfo method)
    {
      return false;
    }

    public void VisitGenericLeave(MethodInfo method)
    {
      // Generic methods are counted by the same rules as plain ones.
      VisitLeave(method);
    }
    public bool VisitEnter(PropertyInfo info)
    {
      return true;
    }

    public void VisitLeave(PropertyInfo info)
    {
      // Every property visited adds one to the public count, without checking the accessibility of
      // its accessors.
      npublic++;
    }

    public bool VisitGetterEnter(MethodInfo getter)
    {
      return false;
    }

    public void VisitGetterLeave(MethodInfo getter)
    {
    }

    public bool VisitSetterEnter(MethodInfo setter)
    {
      return false;
    }

    public void VisitSetterLeave(MethodInfo setter)
    {
    }

    public void Visit(FieldInfo field)
    {
      if (field.IsPublic) ++npublic;
      if (field.IsFamily) ++nprotected;
      if (field.IsFamilyOrAssembly) ++nprotected;
    }

    public bool VisitEnter(EventInfo info)
    {
      npublic++;
      return true;
    }

    public void VisitLeave(EventInfo info)
    {
    }

    public void Visit(ParameterInfo info)
    {
    }

    public void VisitEventParameter(ParameterInfo info)
    {
    }

    public void VisitGenericParameter(ParameterInfo info)
    {
    }

    public bool VisitConstructedEnter(MethodInfo info, string methodname)
    {
      return false;
    }
    
    public void VisitConstructedLeave(MethodInfo info)
    {
      // not necessary to increment any counters.  This does not verify
      // that the method is public, rather that the constructed type is public.
    }


    #endregion


    public int  PublicCount
    {
      get { return npublic; }
    }

    public int ProtectedCount 
    {
      get { return nprotected; }
    }

    public int ConstructorCount 
    {
      get { return nconstructors; }
    }

    public int InterfaceCount 
    {
      get { return ninterfaces; }
    }


  }
}
