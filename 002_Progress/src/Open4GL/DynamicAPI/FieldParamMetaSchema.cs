using System;

namespace Progress.Open4GL.DynamicAPI
{
/// <summary> Represents the underlying metadata schema for any field-parameter.
/// Format of a field is as a two-dimensional array, where the second
/// dimension describes the columns of the field's corresponding array
/// are as follows:
///   dtype    		type of element	    (int)
///   extent           number of elements  (int)
///   name     		string name         (char *)
/// </summary>

/// <seealso cref="Field">
/// </seealso>
/// <seealso cref="Table">
/// </seealso>
/// <seealso cref="BaseSchema">
/// </seealso>
public class FieldParamMetaSchema
{
	/// <summary> This is the over the wire metadata schema.</summary>
	public static DataTableMetaData metaData;

	/// <summary> This is the over the wire metadata schema with Field Properties.</summary>
	public static DataTableMetaData metaDataV2;

	static FieldParamMetaSchema()
	{
		// The second argument is the field count, 3 here. It must match the number of setFieldDesc
		// calls, whose positions come from the ProDataSetSchema constants.
		metaData = new DataTableMetaData(0, 3, null);
		metaData.setFieldDesc(ProDataSetSchema.COL_DT_TYPE,	"dtype",		1,  4);
		metaData.setFieldDesc(ProDataSetSchema.COL_DIMS,	"extent",		1,  4);
		metaData.setFieldDesc(ProDataSetSchema.COL_NAME,	"name",			1,  1);
		
		// The first three columns are the same as in metaData, and eight property columns follow
		// them to make 11.
		metaDataV2 = new DataTableMetaData(0, 11, null);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_DT_TYPE,	"dtype",		1,  4);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_DIMS,	"extent",		1,  4);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_NAME,	"name",			1,  1);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_POSITION,	"position",		1,  4);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_USER_ORDER,	"userOrder",	1,  4);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_FLAG,	"flag",			1,  4);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_INITIAL_VALUE,	"initialValue",	1,  1);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_CAPTION,	"caption",		1,  1);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_XMLMAPPING,	"XMLMapping",	1,  4);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_EXTENDED_PROPS, "extendedProps", 1, 1);
		metaDataV2.setFieldDesc(ProDataSetSchema.COL_HELP_STR, "helpStr", 1, 1);
	}
}
}
