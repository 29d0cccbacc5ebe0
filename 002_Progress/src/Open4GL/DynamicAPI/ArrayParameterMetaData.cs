/*
 * Builds a table description for an array parameter: two fixed columns, then one value column per
 * extent. For example, numExtents 3 gives 5 columns: proType, extentValue, value1, value2 and
 * value3.
 */
using System;
using Progress.Open4GL.DynamicAPI;

namespace Progress.Open4GL.DynamicAPI
{
    public class ArrayParameterMetaData
	{
		internal DataTableMetaData MetaData
		{
			get
			{
				return metaData;
			}
		}

		private DataTableMetaData metaData;
	
		public ArrayParameterMetaData (int numExtents)
		{
			metaData = new DataTableMetaData (0,
				2+numExtents,					// number of columns
				null,							// schema name
				false,							// is table read only
				null,							// table name
				null,							// restrictions
				0,
				0,
				null,
				0,
				null,
				null,
				null,
				null);

			metaData.setFieldDesc (1, "proType", 1, 4);
			metaData.setFieldDesc (2, "extentValue", 1, 4);
			// Field positions are 1-based, so extent i goes in column i+2.
			for (int i=1; i<=numExtents; i++)
			{
				metaData.setFieldDesc (i+2, "value" + i, 1, 0);
			}
		}
	}
}
