/*
 * Builds once, in a static constructor, the shared one-field metadata for procedure id lists.
 */
using System;
using Progress.Open4GL;

namespace Progress.Open4GL.DynamicAPI
{
	internal class ProcListMetaData
	{
		internal static DataTableMetaData metaData;
		
		static ProcListMetaData()
		{
			metaData = new DataTableMetaData(0, 1, (string) null);
			metaData.setFieldDesc(1, "procId", 1, 4);
		}
	}
}
