using System;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.DynamicAPI;

namespace Progress.Open4GL.DynamicAPI
{
	
	// Class for RPC parameter values.
	
	internal class Param
	{
		// The value for this parameter. 
		internal System.Object aValue;
		// The mode of this parameter (OUTPUT, INPUT, INPUT-OUTPUT). 
		internal int mode;
		// The Progress/4GL data type of this parameter. 
		internal int proDataType;
		// Indicate main parameter or a field or an element of a Table or TT Parameter. 
		internal bool isExtent;
		// Record number of the array if the parameter is an element of array type. 
		internal int extentValue;
		// An UnknownType instance if this is an unknown parameter value. 
		internal UnknownType unknown;
		// Strong TypeName(CLR Type names) of this parameter
		internal string strongTypeName;
	}
}
