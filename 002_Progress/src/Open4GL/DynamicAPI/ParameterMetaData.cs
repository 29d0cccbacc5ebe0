using System;
using Progress.Open4GL;
using Progress.Java.Lang;
using Progress.Java.Util;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Describes the columns of a parameter data table.
    /// </summary>
    public class ParameterMetaData
    {
        public static DataTableMetaData metaData;

        static ParameterMetaData()
        {
            /*
             * Initialize the MetaData object.
             */
            metaData = new DataTableMetaData(0, 5, null);
            // Field positions 1 to 5 must stay in the order ParameterDataTable.getValue reads
            // them, since both sides address columns by position.
            metaData.setFieldDesc(1, "proType", 1, 4);
            metaData.setFieldDesc(2, "value", 1, 0);
            metaData.setFieldDesc(3, "inOut_mode", 1, 4);
            metaData.setFieldDesc(4, "isExtent", 1, 3);
            metaData.setFieldDesc(5, "extentValue", 1, 4);
        } //static
    } // ParameterMetaData
}
