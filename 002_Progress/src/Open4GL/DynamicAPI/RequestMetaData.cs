/*
 * Builds the shared seven-field descriptor once in a static constructor; its order matches the
 * positions that RequestDataTable.getValue returns.
 */
using System;
namespace Progress.Open4GL.DynamicAPI
{
	public class RequestMetaData
	{
		public static DataTableMetaData metaData;
		static RequestMetaData() {
			metaData = new DataTableMetaData(0, 7, null);
			metaData.setFieldDesc(1, "procedure", 1, 1);
			metaData.setFieldDesc(2, "flags", 1, 4);
			metaData.setFieldDesc(3, "persistency_mode", 1, 4);
			metaData.setFieldDesc(4, "procId", 1, 4);
			metaData.setFieldDesc(5, "numParam", 1, 4);
			metaData.setFieldDesc(6, "numSchemas", 1, 4);
			metaData.setFieldDesc(7, "unused", 1, 4);
		}
		
	}
}
