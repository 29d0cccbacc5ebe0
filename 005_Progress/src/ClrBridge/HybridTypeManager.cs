/*
 * Resolves hybrid proxy types through a ProxyFactory and creates hybrid objects through IClrToPro,
 * then fills their Component fields with values fetched by attribute-given index, data type and
 * depth. A static flag, exposed as IsDesignTime, is set to true for the duration of these calls
 * and is shared by every instance; constructing a manager resets it to false.
 */
using System;
using System.Reflection;
using System.ComponentModel;


namespace Progress.ClrBridge
{
  
  public class HybridTypeManager
  {
    static private bool _designtime = false;
    private ProxyFactory _factory;
    private IClrToPro _clrtopro;
    
    public HybridTypeManager(ProxyFactory factory, IClrToPro clrtopro)
    {
      _factory = factory;
      _clrtopro = clrtopro;
      _designtime = false;
    }
    
    public Type GetHybridType(string name)
    {
			return GetHybridType(name, true);
		}

    public Type GetHybridType(string name, bool throwOnError)
    {
      Type type = null;
      // Remembers whether an outer call already set the flag, so a nested call does not clear it
      // before the outer one finishes.
      bool previous = false;

      if (_designtime)
      {
        previous = true;
      }
      else
      {
        _designtime = true;
      }

      try
      {
				type = _factory.GetProxyType(name, throwOnError);
      }
      finally
      {
        if (!previous)
        {
          _designtime = false;
        }
      }

      return type;
		}
    
		public object NewHybrid(Type ptype)
    {
      // The interface is found by its simple name; a type without it yields null rather than an
      // exception.
      if ( ptype.GetInterface("IAblProxy") == null)
        return null;

			return NewHybrid(ptype.FullName);
		}

		public object NewHybrid(string name)
    {
      object hybrid = null;

      _designtime = true;
      try
      {
        hybrid = _clrtopro.NewHybrid(name);
        
        // The dispatcher reports failure by returning the exception object, which is thrown here;
        // the finally block still clears the flag.
        if (hybrid is Exception)
          throw (Exception)hybrid;
        
        InitializeControlFields(hybrid);
      }
      finally
      {
        _designtime = false;
      }

      return hybrid;
    }

		public void InitializeControlFields( object hybrid )
		{
			// Walks from the runtime type up through base types while they still implement
			// IAblProxy; DeclaredOnly makes each level yield only its own fields, so no field is
			// visited twice.
			for( Type p = hybrid.GetType(); typeof(Progress.ClrBridge.IAblProxy).IsAssignableFrom(p); p = p.BaseType )
      {
        FieldInfo[] fields = p.GetFields(BindingFlags.DeclaredOnly|
                                        BindingFlags.Instance|BindingFlags.Static|
                                        BindingFlags.Public|BindingFlags.NonPublic);

        foreach( FieldInfo field in fields )
        {
          InitializeControlField( (Progress.ClrBridge.IAblProxy)hybrid, field );
        }
      }
		}

		public void InitializeControlField( IAblProxy hybrid, FieldInfo field )
		{
      // Initialize only if of type Component.
      if (!typeof(Component).IsAssignableFrom(field.FieldType))
      {
        return;
      }

      // Get the object references necessary to initialize the underlying widget.
      object[] attr = field.GetCustomAttributes(typeof(FieldIndexAttribute), false);
      object[] dt   = field.GetCustomAttributes(typeof(FieldDTypeAttribute), false);
      object[] depth = field.GetCustomAttributes(typeof(FieldDepthAttribute), false);

      // Control object field must have the attribute
      if ( attr.Length == 0 )
        return;

      // Control object field must have the attribute
      if ( dt.Length == 0 )
        return;

      // Control object field must have the attribute
      if ( depth.Length == 0 )
        return;

      // Reached only for Component-typed fields carrying all three attributes; the value is looked
      // up by the proxy's opaque id and the three attribute values.
      ulong id = hybrid.PHH.OpaqueId;
      int index = ((FieldIndexAttribute)attr[0]).Index;
      int dtype = ((FieldDTypeAttribute)dt[0]).DType;
      int d = ((FieldDepthAttribute)depth[0]).Depth;
      object obj = this._clrtopro.GetField( id, index, dtype, d );

      // A null result is stored as is; a non-null value whose type does not fit the field raises
      // OutOfDateException instead of failing in SetValue.
      if (obj != null)
      {
        Type fieldType = field.FieldType;
	      Type runtimeType = obj.GetType();
        if (!(fieldType.IsAssignableFrom(runtimeType)))
        {
          throw new OutOfDateException(hybrid, field, obj);
        }
      }

      field.SetValue( hybrid, obj );
		}

    public static bool IsDesignTime
    {
      get
      {
        return _designtime;
      }
    }
  } 
}
