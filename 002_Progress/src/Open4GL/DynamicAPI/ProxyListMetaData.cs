/*
 * Builds once, in a static constructor, the shared one-field metadata for proxy id lists.
 */
using System;
using Progress.Open4GL;

namespace Progress.Open4GL.DynamicAPI
{
	internal class ProxyListMetaData
	{
		internal static DataTableMetaData metaData;
		
		static ProxyListMetaData()
		{
			metaData = new DataTableMetaData(0, 1, (string) null);
			metaData.setFieldDesc(1, "proxyId", 1, 4);
		}
	}
}
