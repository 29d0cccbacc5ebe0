/*
 * Builds, once in the static constructor, the field layouts the dynamic API uses to describe table
 * and dataset parameters: three versions of the per-table layout, one dataset layout and one
 * dataset-relation layout, each kept in a public static field. Fields are numbered from 1, and the
 * count passed to each DataTableMetaData constructor equals the number of setFieldDesc calls that
 * follow it. The table layouts share fields 1 to 4 and the V2 and V4 layouts share fields 1 to 10,
 * so the shorter layouts are prefixes of the longer ones.
 */
using System;

namespace Progress.Open4GL.DynamicAPI
{
    public class TableParamMetaSchema
    {
        /// <summary>
        /// Four fields, matching positions 1 to 4 of TableDataTable.getValue.
        /// </summary>
        static public DataTableMetaData metaData;
        static public DataTableMetaData metaDataV2;
        /// <summary>
        /// Same first ten fields as metaDataV2, without the four trailing schema strings.
        /// </summary>
        static public DataTableMetaData metaDataV4;
		static public DataTableMetaData dsMetaData;
        static public DataTableMetaData dsRelationData;

        /// <summary>
        /// Runs before any of the five fields is first read, so all layouts are ready together. The
        /// last setFieldDesc argument is 4 for each field TableDataTable returns as an int and 1
        /// for each it returns as a string.
        /// </summary>
        static TableParamMetaSchema()
        {
            /* metaschema for 10.0A11 and below */
            metaData = new DataTableMetaData(0, 4, null);
            metaData.setFieldDesc(1, "uniqid", 1, 4);// uniqid - internal use, identifies rec
            metaData.setFieldDesc(2, "paramNum", 1, 4);
            metaData.setFieldDesc(3, "inout", 1, 4);
            metaData.setFieldDesc(4, "numflds", 1, 4);

            /* metaschema for V2 (backwards compatibility) */
            metaDataV2 = new DataTableMetaData(0, 14, null);
            // Fields 2 to 14 follow the argument order of TableDataTable's thirteen-argument
            // constructor.
            metaDataV2.setFieldDesc(1, "uniqid", 1, 4);// uniqid - internal use, identifies rec
            metaDataV2.setFieldDesc(2, "paramNum", 1, 4);
            metaDataV2.setFieldDesc(3, "inout", 1, 4);
            metaDataV2.setFieldDesc(4, "numflds", 1, 4);

            /* new fields for V2 */
            metaDataV2.setFieldDesc(5, "codepage", 1, 1);
            metaDataV2.setFieldDesc(6, "bufferName", 1, 1);
            metaDataV2.setFieldDesc(7, "numIndexes", 1, 4);

            /* SDO fields */
            metaDataV2.setFieldDesc(8, "flag", 1, 4);
            metaDataV2.setFieldDesc(9, "errorString", 1, 1);
            metaDataV2.setFieldDesc(10, "originID", 1, 4);

            /* Schema1 fields */
            metaDataV2.setFieldDesc(11, "multiIxCols", 1, 1);
            metaDataV2.setFieldDesc(12, "sourceStr", 1, 1);
            metaDataV2.setFieldDesc(13, "namespace", 1, 1);
            metaDataV2.setFieldDesc(14, "prefix", 1, 1);

            /* metaschema for V4 (10.1C and 10.2A) */
            metaDataV4 = new DataTableMetaData(0, 10, null);
            metaDataV4.setFieldDesc(1, "uniqid", 1, 4);// uniqid - internal use, identifies rec
            metaDataV4.setFieldDesc(2, "paramNum", 1, 4);
            metaDataV4.setFieldDesc(3, "inout", 1, 4);
            metaDataV4.setFieldDesc(4, "numflds", 1, 4);

            /* new fields for V4 */
            metaDataV4.setFieldDesc(5, "codepage", 1, 1);
            metaDataV4.setFieldDesc(6, "bufferName", 1, 1);
            metaDataV4.setFieldDesc(7, "numIndexes", 1, 4);

            /* SDO fields */
            metaDataV4.setFieldDesc(8, "flag", 1, 4);
            metaDataV4.setFieldDesc(9, "errorString", 1, 1);
            metaDataV4.setFieldDesc(10, "originID", 1, 4);

            /* Dataset Metaschema */
            dsMetaData = new DataTableMetaData(0, 10, null);
            // The dataset layout starts with codepage instead of uniqid, so its positions do not
            // line up with the table layouts: the parameter number is field 3 here rather than 2.
            dsMetaData.setFieldDesc(1, "codepage", 1, 1);
            dsMetaData.setFieldDesc(2, "dataset_name", 1, 1);
            dsMetaData.setFieldDesc(3, "Parmnum", 1, 4);
            dsMetaData.setFieldDesc(4, "inout", 1, 4);
            dsMetaData.setFieldDesc(5, "num_buf_mems", 1, 4);
            dsMetaData.setFieldDesc(6, "numlinks", 1, 4);
            dsMetaData.setFieldDesc(7, "flag", 1, 4);
            dsMetaData.setFieldDesc(8, "namespace", 1, 1);
            dsMetaData.setFieldDesc(9, "prefix", 1, 1);
            dsMetaData.setFieldDesc(10, "extendedprops", 1, 1);

            /* Dataset relation metaschema */
            dsRelationData = new DataTableMetaData(0, 7, null);
            // Seven fields per relation; numpairs comes just before pairslist, which is carried as
            // a string.
            dsRelationData.setFieldDesc(1, "child_ix", 1, 4);
            dsRelationData.setFieldDesc(2, "parent_ix", 1, 4);       // used internally only
            dsRelationData.setFieldDesc(3, "flag", 1, 4);            // used internally only
            dsRelationData.setFieldDesc(4, "numpairs", 1, 4);
            dsRelationData.setFieldDesc(5, "pairslist", 1, 1);
            dsRelationData.setFieldDesc(6, "linkname", 1, 1);
            dsRelationData.setFieldDesc(7, "extendedprops", 1, 1);
        }
    }
}
