using System;
using System.Globalization;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
using Progress.Message;

namespace Progress.Open4GL.DynamicAPI
{


/// <summary>
/// Contains the static methods needed to support the built-in data types, 
/// which are integer, character, logical, decimal, and date.
/// </summary>
public class DotNETDataType
{
	/// <summary>
	/// Returns the default Progress datatype to use on the wire for the given type.
	/// Unknown types map to 0.
	/// </summary>
	/// <param name="type">Type of parameter</param>
	public static int defaultType(int type) 
	{
		// Every listed code maps to itself except 10 and 14, which both go out as 7. Any code not
		// listed, including negative ones, yields 0, so a caller cannot tell an unlisted code from
		// 0 itself.
		switch (type) 
		{
			case 0: 
				return (0);
			case 1: 
				return (1);
			case 2: 
				return (2);
			case 3: 
				return (3);
			case 4: 
				return (4);
			case 41:
				return (41);
			case 5: 
				return (5);
			case 7: 
				return (7);
			case 8: 
				return (8);
			case 10: 
				return (7);
			case 11: 
				return (11);
			case 13: 
				return (13);
			case 14: 
				return (7);
			case 15:
				return 15;
			case 16:
				return 16;
			case 17:
				return 17;
			case 36:
				return 36;
			case 37:
				return 37;
			case 34:
				return 34;
			case 40:
				return 40;
			case 39:
				return 39;
			case 19:
				return 19;
			case 18:
				return 18;

			default:
				return (0);
		}
	}

		/*
	 * Method: validateInputValue()
	 * Purpose: Determine the default progress data type for the object
	 * Arguments: Object
	 * Returns: Progress Type
	 */

		internal static int validateInputValue(Object obj)
		{
				// Only an unrecognised runtime type gives -1. A null object gives 16 and passes
				// through without an exception.
				int proType = getProType(obj);

				if (proType == -1) {
						// obj cannot be null here, because null maps to 16 and never to -1.
						Type cl = obj.GetType();
						throw new ClientException(3,
																			JCMsg.jcMSG013, // Object type not supported 
																			new Object[] { cl.ToString() }); 
				}

				return proType;
		}

		/*
	 * Method: validateInputValue()
	 * Purpose: Determine if I can convert based on the schema type
	 * Arguments: Object, integer representation of Progress type
	 * Returns: Progress Type
	 */

		internal static int validateInputValue(Object obj, int schemaProType)
		{

				// DBNull is checked before getProType because it is not a recognised type and
				// would otherwise raise jcMSG013.
				if (obj == System.DBNull.Value)
                        return schemaProType;

				int proType = getProType(obj);

				if (proType == -1) {
						System.Type cl = obj.GetType();
						throw new ClientException(3,
																			JCMsg.jcMSG013, // Object type not supported 
																			new Object[] { cl.ToString() });
				}

				// 16 comes only from a null object, which takes the schema type without any
				// conversion check.
				if (proType == 16) 
						return schemaProType;

				// For example, an Int64 (7) against schema type 4 is rejected, because 7 only
				// fills 7, 10, 14 or 41.
				if (!legalConversion(schemaProType, proType)) {
						System.Type cl = obj.GetType();
						String classDesc = null;
						String name = cl.FullName;
						if (cl.IsArray) {
								if (name[1] == 'B')
										classDesc = "byte ";
								else
										classDesc = "object ";
								classDesc = classDesc + "array";
						}
						else
								classDesc = name;

						throw new ClientException(3,
																			JCMsg.jcMSG014, // Object class can't be converted to 4GL type
																			new Object[] { classDesc,
																			Parameter.proToName(schemaProType) });
				}
				return proType;
		}
		/// <summary>
		/// Checks that the object's runtime type suits the given wire type and returns the object
		/// unchanged; nothing is converted. DBNull and null pass for any type, and every other
		/// mismatch raises Open4GLError 12.
		/// </summary>
		static internal Object convertInputObject(Object o, int defaultType)
		{
			if (o == System.DBNull.Value)
				return o;
			if (o == null)
				return null;

			// Illegal object and ProType combinations.
			if (o is int || o is IntHolder)
			{
				switch (defaultType)
				{
					case 4:
						return o;
					default:
						throw new Open4GLError(12, null);
				}
						
			}
			else if (o is String)
			{
				switch (defaultType)
				{
					case 1:
					case 19:
					case 39:
						return o;
					default:
						throw new Open4GLError(12, null);
				}
			}
			else if (o is bool)
			{
				switch (defaultType)
				{
					case 3:
						return o;
					default:
						throw new Open4GLError(12, null);
				}
			}
			else if (o is decimal)
			{
				switch (defaultType)
				{
					case 5:
						return o;
					default:
						throw new Open4GLError(12, null);
				}
			}
			else if (o is System.DateTime || o is System.Globalization.GregorianCalendar)
			{
				switch (defaultType)
				{
					case 2:
					case 34:
					case 40:
						return o;
					default:
						throw new Open4GLError(12, null);
				}
			}
			else if (o is Int64)
			{
				switch (defaultType)
				{
					case 7:
					case 41:
						return o;
					default:
						throw new Open4GLError(12, null);
				}
			}
						else if(o is byte[])
			{
				switch(defaultType)
				{
					case 8:
					case 13:
					case 18:
						return o;
					default:
												throw new Open4GLError(12, null);
				}
			}
			else
				throw new Open4GLError(12, null);
		}
	/*
	* Method: legalConversion()
	* Purpose:
	*	Determine whether conversion from object type to Progress type is legal
	* Arguments:
	*	schemaProType - Progress type of the schema
	*	defaultProType - default Progress type of the object
	* Returns:
	*	true if conversion type is legal, false otherwise
	*/
	private static bool legalConversion(int schemaProType, int defaultProType)
	{
		// Switches on the object's own type and lists the schema types it may fill. An inner match
		// returns true and anything else falls through to false. 6 is listed but accepts no schema
		// type.
		switch (defaultProType)
		{			
			case 4:
					switch(schemaProType)
					{
						case 4:
						case 7:
						case 10:
						case 14:
							return true;
						default:
							break;
					}
				break;
			case 41:
					switch(schemaProType)
					{
						case 7:
						case 10:
						case 14:
						case 41:
							return true;
						default:
							break;
					}
				break;
			case 1:
					switch(schemaProType)
					{
						case 1:
						case 19:
						case 39:
							return true;
						default:
							break;
					}
				break;
			case 3:
					if (schemaProType == 3)
						return true;
				break;
			case 5:
					if (schemaProType == 5)
						return true;
				break;
			case 2:
					switch (schemaProType)
					{
						case 2:
						case 34:
						case 40:
							return true;
						default:
							break;
					}
				break;
			case 7: 
					switch (schemaProType) 
					{
						case 7:
						case 10:
						case 14:
						case 41:
							return true;
						default:
							break;
					}
				break;
			case 8:
					switch(schemaProType)
					{
						case 8:
						case 13:
						case 18:
							return true;
					}
						break;
			case 6:
				break;
		}

		return false;
	}
	/*
	 * Method:			getProType()
	 * Purpose:		Determine the Progress type for the given Type.
	 * Arguments:	Type
	 * Returns:		Progress type
	 */
	public static int getProType(Type t)
	{	
		if (t == null) 
			return 16;
		else if (t == System.Type.GetType("System.Int32")) 
			return 4;
		else if (t == System.Type.GetType("Progress.Open4GL.IntHolder")) 
			return 4;
		else if (t == System.Type.GetType("System.String")) 
		    return 1;
		else if (t == System.Type.GetType("System.Boolean")) 
		    return 3;
		else if (t == System.Type.GetType("System.Decimal")) 
		    return 5;
		else if (t == System.Type.GetType("System.DateTime"))
		    return 2;
		else if (t == System.Type.GetType("System.Globalization.GregorianCalendar"))
		    return 2;
		else if (t == System.Type.GetType("System.Int64")) 
		    return 7;
				else if (t == System.Type.GetType("System.byte[]"))	
						return 8;
				else if (t == System.Type.GetType("System.Byte[]"))	
						return 13;
		else
		    return -1;
	}
	
	/// <summary>
	/// The checks run in order and stop at the first match. Unlike the Type overload, a byte[]
	/// always yields 8 here, never 13.
	/// </summary>
	public static int getProType(Object o)
	{
		if (o == null) 
			return 16;
		else if (o is int) 
			return 4;
		else if (o is IntHolder) 
			return 4;
		else if (o is String) 
		    return 1;
		else if (o is bool) 
		    return 3;
		else if (o is decimal) 
		    return 5;
		else if (o is DateTime) 
		    return 2;
		else if (o is GregorianCalendar) 
		    return 2;
		else if (o is Int64) 
		    return 7;
				else if (o is byte[])	
						return 8;
		else
		    return -1;
	}
	
	// This method is added to identify the valid datatypes that could be part of a DataSet.
	public static bool isValidProTypeForColumn(int proType)
	{
		// Only these codes may back a DataSet column. 0, 16 and every unlisted code are rejected.
		switch(proType)
		{				  				  
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 7:
				case 8:
				case 10:
				case 13:
				case 14:
				case 18:
				case 19:
				case 34:
				case 40:
				case 41:
					return true;
				default:
					return false;
		}
	}
}
}
