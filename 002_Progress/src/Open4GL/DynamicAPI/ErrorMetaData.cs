using System;

namespace Progress.Open4GL.DynamicAPI
{
/// <summary> Describes a resultset containing error and return info for an ERROR/NOERROR response.</summary>
internal class ErrorMetaData
{
	static ErrorMetaData()
	{
		// Six fields numbered 1 to 6. ErrorMessageReader reads them by these positions, so the
		// order must stay in step with it.
		metaData = new DataTableMetaData(0, 6, null);
		metaData.setFieldDesc(1, "condition",	1,	4);
		metaData.setFieldDesc(2, "errorNum",	1,	4);
		metaData.setFieldDesc(3, "flags",		1,	4);
		metaData.setFieldDesc(4, "unused",		1,	4);
		metaData.setFieldDesc(5, "errorString",	1,	1);
		metaData.setFieldDesc(6, "returnString",1,	1);
	}	
	/// <summary> Field description for the result set containing structured error info and return value</summary>
	internal static DataTableMetaData metaData;
}	
}
