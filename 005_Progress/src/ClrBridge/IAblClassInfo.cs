/*
 * Describes a class's parent, interfaces, methods, properties, fields and events, whether it is
 * hybrid or abstract, and whether it has a given method.
 */
using System.Reflection;

namespace Progress.ClrBridge
{

	public interface IAblClassInfo : IClassInfo
	{

		IClassInfo Parent {
			get;
		}

		System.Type[] Interfaces {
			get;
		}

		IMethodInfo[] Methods {
			get;
		}

		IPropertyInfo[] Properties {
			get;
		}
		
		IFieldInfo[] Fields {
			get;
		}
		
		IEventInfo[] Events {
			get;
		}

		bool IsHybrid {
			get;
		}

		bool IsAbstract {
			get;
		}

		bool HasMethod(MethodInfo method) ;
	}
}
