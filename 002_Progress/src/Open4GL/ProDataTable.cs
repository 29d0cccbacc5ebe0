using System;
using System.Data;
using Progress.Message;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL
{
    /// <summary>
    /// This class is a wrapper for the .NET DataTable class. Use this class when you need to
    /// use DataTable as a TEMP-TABLE parameter without using .NET libraries
    /// directly. Operations for the DataTable object are actually handled by calling the
    /// .NET DataTable functions.
    /// </summary>
    public class ProDataTable : DataTable
    {
        public ProDataTable() : base() { }

        public ProDataTable(string tableName) : base(tableName) { }

        public ProDataTable(string tableName, string tableNamespace) : base(tableName, tableNamespace) { }

        protected ProDataTable(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        #region ======== ADO.NET-specific methods ========

        /// <summary>
        /// Returns null for a null collection, a missing key or a failed lookup. Every getter below
        /// treats null and the empty string as "not set".
        /// </summary>
        private static object getExtendedProp(System.Data.PropertyCollection extendProp, string key)
        {
            object obj = null;
            if (extendProp == null)
            {
                return obj;
            }
            try
            {
                obj = extendProp[key];
            }
            catch (System.Exception) { }

            return obj;
        }

        /// <summary>
        /// Assigns through the indexer when the key exists, because Hashtable.Add would throw on a
        /// duplicate key. Exceptions are not caught here; each caller decides whether to swallow
        /// them.
        /// </summary>
        private static void setExtendedProp(System.Data.PropertyCollection extendProp, string key, object value)
        {
            if (extendProp == null)
            {
                return;
            }
            if (extendProp.ContainsKey(key))
            {
                extendProp[key] = value;
            }
            else
            {
                extendProp.Add(key, value);
            }
        }

        /// <summary>
        /// A missing key is a no-op.
        /// </summary>
        private static void removeExtendedProp(System.Data.PropertyCollection extendProp, string key)
        {
            if (extendProp == null)
            {
                return;
            }
            if (extendProp.ContainsKey(key))
            {
                extendProp.Remove(key);
            }
        }

        /// <summary>
        /// Used to determine the user order for a table field
        /// </summary>
        /// <param name="dc"> The column for which the userOrder is needed</param>
        public static int GetUserOrder(DataColumn dc)
        {
            // -1 stands for a null column, a missing or empty value, or text that is not an
            // integer. SetUserOrder(dc, 3) stores "3", which reads back as 3.
            if (dc == null)
            {
                return -1;
            }
            int val = -1;
            try
            {
                string strOrder = (string)getExtendedProp(dc.ExtendedProperties, "PROGRESS.user_order");
                if (strOrder != null && !strOrder.Equals(String.Empty))
                {
                    val = System.Convert.ToInt32(strOrder);
                }
            }
            catch (System.Exception) { }

            return val;
        }

        /// <summary>
        /// Used to set user order for columns.  This is not to be confused with column ordinal,
        /// the actualy order/position of the column in the DataTable
        /// </summary>
        /// <param name="dc"> The data column object</param>
        /// <param name="userOrder"> The column ordinal value set on the client by the user</param>
        public static void SetUserOrder(DataColumn dc, int userOrder)
        {
            if (dc == null)
            {
                return;
            }
            try
            {
                // Stored as text so that GetUserOrder can parse it back with Convert.ToInt32.
                setExtendedProp(dc.ExtendedProperties, "PROGRESS.user_order", userOrder.ToString());
            }
            catch (System.Exception) { }
        }


        /// <summary>
        /// Used to get the caption for a temp-table field before the client defined the caption
        /// </summary>
        /// <param name="dc"> Column object</param>
        /// <returns> Returns a String object.</returns>
        public static String GetBaseCaption(DataColumn dc)
        {
            if (dc == null)
            {
                return null;
            }
            String strVal = null;
            try
            {
                strVal = (string)getExtendedProp(dc.ExtendedProperties, "PROGRESS.base_caption");
                // An empty caption is turned into null, so callers see a single "no caption"
                // value.
                if (strVal != null && strVal.Equals(String.Empty))
                {
                    strVal = null;
                }
            }
            catch (System.Exception) { }

            return strVal;
        }

        /// <summary>
        /// Used to set the caption value for the column/table field from the 
        /// backend passed in before the client
        /// defined the caption for the field
        /// </summary>
        /// <param name="dc">Data column for the - temp-table field</param>
        /// <param name="captionValue"> Caption value on the backend to send across</param>
        public static void SetBaseCaption(DataColumn dc, string captionValue)
        {
            if (dc == null)
            {
                return;
            }
            try
            {
                // A null caption is stored under the key, and GetBaseCaption then returns null.
                setExtendedProp(dc.ExtendedProperties, "PROGRESS.base_caption", captionValue);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Used to set initial value from the backend to the client
        /// </summary>
        /// <param name="dc"> DataColumn for the - temp-table field</param>
        /// <param name="initValue"> Init Value of the column/table field</param>
        public static void SetInitialValue(DataColumn dc, string initValue)
        {
            if (dc == null)
            {
                return;
            }
            try
            {
                setExtendedProp(dc.ExtendedProperties, "PROGRESS.init_value", initValue);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Used to get the initial value to be default value for the field, for
        /// the server
        /// </summary>
        /// <param name="dc"> datatable field for which the initial value is requested</param>
        public static string GetInitialValue(DataColumn dc)
        {
            if (dc == null)
            {
                return null;
            }
            String strVal = null;
            try
            {
                string initVal = (string)getExtendedProp(dc.ExtendedProperties, "PROGRESS.init_value");
                if (initVal != null)
                {
                    // An empty initial value is kept only for CHARACTER and LONGCHAR columns. For
                    // every other type, including a column with no stored type, the result is
                    // null. If the stored type is not numeric, GetColumnProType throws, and the
                    // outer catch also gives null.
                    if (initVal.Equals(String.Empty))
                    {
                        // only character and longchar can be set to '', all the other types have to be null/NULL. insure the supplied data matches one of those types.
                        int proType = ProDataTable.GetColumnProType(dc);
                        if (proType == Parameter.PRO_CHARACTER || proType == Parameter.PRO_LONGCHAR)
                        {
                            strVal = initVal;
                        }
                    }
                    else
                    {
                        strVal = initVal;
                    }
                }
            }
            catch (System.Exception) { }

            return strVal;
        }

        /// <summary>
        /// Used to get the position of the column. This is not the same as the ordinal value.
        /// The position is set on the ABL and used to get the column position for the ABL dataset.
        /// The name orders this attribute comes from that language.
        /// </summary>
        /// <param name="dc"> Datacolumn</param>
        public static int GetPosition(DataColumn dc)
        {
            if (dc == null)
            {
                return -1;
            }
            int val = -1;
            try
            {
                // Follows the same rules as GetUserOrder: -1 when unset or unparsable. A position
                // is stored separately from DataColumn.Ordinal and does not change when columns
                // are moved.
                string strOrd = (string)getExtendedProp(dc.ExtendedProperties, "PROGRESS.position");
                if (strOrd != null && !strOrd.Equals(String.Empty))
                {
                    val = System.Convert.ToInt32(strOrd);
                }
            }
            catch (System.Exception) { }

            return val;
        }

        /// <summary>
        /// Used to set position of the column.  This is not the same as the ordinal,
        /// The position is used by the ABL to keep track when serializing the column order.
        /// </summary>
        /// <param name="dc"> The data column</param>
        /// <param name="position"> The position of the column in the datatable</param>
        public static void SetPosition(DataColumn dc, int position)
        {
            if (dc == null)
            {
                return;
            }
            try
            {
                setExtendedProp(dc.ExtendedProperties, "PROGRESS.position", position.ToString());
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Used to get bTableSerialize for a ProDataTable. Serializations on a temp-table
        /// is no longer configurable on the server so this information is not serialized
        /// anymore
        /// </summary>
        public static bool GetBImageFlag(DataTable dt)
        {
            if (dt == null)
            {
                return false;
            }
            bool bval = false;
            try
            {
                // bool.ToString writes "True" or "False", and Convert.ToBoolean reads them back
                // without regard to case. Any other text gives false.
                string strBool = (string)getExtendedProp(dt.ExtendedProperties, "PROGRESS.bimage_flag");
                if (strBool != null && !strBool.Equals(String.Empty))
                {
                    bval = System.Convert.ToBoolean(strBool);
                }
            }
            catch (System.Exception) { }

            return bval;
        }

        /// <summary>
        /// Used to set bTableSerialize indicator for the table.
        /// </summary>
        /// <param name="dt"> DataTable object</param>
        /// <param name="flag"> Boolean to indicate the value of the flag</param>
        public static void SetBImageFlag(DataTable dt, bool flag)
        {
            if (dt == null)
            {
                return;
            }
            try
            {
                // Writes "True" or "False", the form the getter parses.
                setExtendedProp(dt.ExtendedProperties, "PROGRESS.bimage_flag", flag.ToString());
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// GetNoSchemaMarshal. gets no-schema-marshal attribute
        /// </summary>
        public static bool GetNoSchemaMarshal(DataTable dt)
        {
            if (dt == null)
            {
                return false;
            }
            bool bval = false;
            try
            {
                string strBool = (string)getExtendedProp(dt.ExtendedProperties, "PROGRESS.bNoSchemaMarshal");
                if (strBool != null && !strBool.Equals(String.Empty))
                {
                    bval = System.Convert.ToBoolean(strBool);
                }
            }
            catch (System.Exception) { }

            return bval;
        }

        /// <summary>
        /// SetNoSchemaMarshal. sets no-schema-marshal attribute
        /// </summary>
        public static void SetNoSchemaMarshal(DataTable dt, bool flag)
        {
            if (dt == null)
            {
                return;
            }
            try
            {
                setExtendedProp(dt.ExtendedProperties, "PROGRESS.bNoSchemaMarshal", flag.ToString());
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Used to get the error string for a ProDataTable.
        /// </summary>
        /// <param name="dt"> The DataTable object for which the error string is requested</param>
        /// <returns> String with the error message</returns>
        public static string GetErrorString(DataTable dt)
        {
            String strOrd = null;
            if (dt == null)
            {
                return strOrd;
            }

            // Unlike the other getters, there is no try block here. A value that is not a string
            // throws InvalidCastException to the caller. A missing key gives null.
            strOrd = (string)getExtendedProp(dt.ExtendedProperties, "PROGRESS.errorString");

            return strOrd;
        }

        /// <summary>
        /// Used to set the error string for a ProDataTable.  This can be cleared to 
        /// an empty string also by passing in null or an empty string.
        /// </summary>
        /// <param name="dt"> The datatable object</param>
        /// <param name="newValue"> The string with the error message inside of it</param>
        public static void SetErrorString(DataTable dt, string newValue)
        {
            if (dt == null)
            {
                return;
            }
            else
            {
                // Passing null stores null under the key, so GetErrorString returns null
                // afterwards.
                setExtendedProp(dt.ExtendedProperties, "PROGRESS.errorString", newValue);
            }
        }

        /// <summary>
        /// Used to set the ABL datatype number on the client for a datatable column
        /// </summary>
        /// <param name="dc"> The datacolumn</param>
        /// <param name="proType"> The type of the column - one of the OE,KEY data types</param>
        public static void SetColumnProType(DataColumn dc, int proType)
        {
            if (dc == null)
            {
                string msg = "Unexpected 'null' DataColumn reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }

            // The type is validated before anything is written, so a rejected type leaves any
            // earlier value in place. proToName may return null for an unmapped number, and that
            // null is then the message argument.
            if (!DynamicAPI.DotNETDataType.isValidProTypeForColumn(proType))
            {
                string proName = Parameter.proToName(proType);
                throw new SchemaValidationException(JCMsg.jcMSG172, new object[] { proName });
            }
            // Stored as decimal text, which GetColumnProType parses back.
            setExtendedProp(dc.ExtendedProperties, "PROGRESS.progressType", proType.ToString());
        }

        /// <summary>
        /// Used to set the abl datatype for a temp table column on the client
        /// </summary>
        /// <param name="dt"> The datatable to set the column on</param>
        /// <param name="colName"> The column name for which to set the datatype</param>
        /// <param name="proType"> The datatype value - one of OE,Key types</param>
        public static void SetColumnProType(DataTable dt, string colName, int proType)
        {
            if (dt == null)
            {
                string msg = "Unexpected 'null' DataTable reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }

            DataColumn dc = null;
            try
            {
                // For a name that is not in the table, the DataColumnCollection string indexer
                // returns null rather than throwing. In that case the error comes from the
                // null-column check in SetColumnProType, not from the catch below.
                dc = dt.Columns[colName];
            }
            catch (System.Exception e)
            {
                string msg = "Cannot find DataColumn: " + colName;
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, e, true);
            }
            SetColumnProType(dc, proType);
        }

        /// <summary>
        /// Used to get the abl data type for the column on the client side
        /// </summary>
        /// <param name="dc"> The datacolumn</param>
        /// <returns> The abl data type of the column</returns>
        public static int GetColumnProType(DataColumn dc)
        {
            if (dc == null)
            {
                string msg = "Unexpected 'null' DataColumn reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }

            // 0 is PRO_UNSPECIFIED, returned when no type has been set. Non-numeric stored text
            // throws FormatException to the caller, because nothing here catches it.
            int proVal = 0;
            String strVal = null;
            strVal = (string)getExtendedProp(dc.ExtendedProperties, "PROGRESS.progressType");
            if (strVal != null && strVal != String.Empty)
            {
                proVal = System.Convert.ToInt32(strVal);
            }
            return proVal;
        }

        /// <summary>
        /// Used to get the abl data type for a temp table column
        /// </summary>
        /// <param name="dt"> The datatable</param>
        /// <param name="colName"> The column name</param>
        public static int GetColumnProType(DataTable dt, string colName)
        {
            if (dt == null)
            {
                string msg = "Unexpected 'null' DataTable reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }
            // There is no try block here. An unknown name gives a null column, which raises the
            // null-column exception.
            DataColumn dc = dt.Columns[colName];
            return GetColumnProType(dc);
        }

        /// <summary>
        /// Used to set the extent columns for an array to be able to organize how 
        /// the columns are handled on the client/server
        /// </summary>
        /// <param name="dt"> DataTable object</param>
        /// <param name="fieldName"> corresponding abl tt field name</param>
        /// <param name="colName"> the starting column name</param>
        /// <param name="numFields"> the number of columns for this array</param>
        public static void SetExtentColumns(DataTable dt, string fieldName, string colName, int numFields)
        {
            if (dt == null)
            {
                string msg = "Unexpected 'null' DataTable reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }

            // This is a linear search using exact string equality on ColumnName. Its result is the
            // index of the first column of the array.
            int startIdx = -1;
            for (int idx = 0; idx < dt.Columns.Count; idx++)
            {
                if (dt.Columns[idx].ColumnName == colName)
                {
                    startIdx = idx;
                    break;
                }
            }
            if (startIdx == -1)
            {
                string msg = "Cannot find DataColumn: " + colName;
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }

            // The array must fit in the columns from startIdx onward. With 4 columns and colName
            // at index 1, numFields 3 passes (1 + 3 = 4), and numFields 4 is rejected (1 + 4 = 5).
            if (startIdx + numFields > dt.Columns.Count)
            {
                string msg = "ArrayField size exceed the number of remaining columns in the DataTable.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }

            // Every column must match the first column in both its .NET DataType and its stored
            // OpenEdge type. Columns with no stored type compare as 0 and therefore match one
            // another.
            for (int idx = 1; idx < numFields; idx++)
            {
                if ((dt.Columns[startIdx].DataType != dt.Columns[startIdx + idx].DataType) ||
                    (ProDataTable.GetColumnProType(dt.Columns[startIdx]) !=
                    ProDataTable.GetColumnProType(dt.Columns[startIdx + idx])))
                {
                    String msg = "Column types are not equal.  All columns in a array field must be of identical types.";
                    throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
                }
            }

            // A missing field name defaults to the name of the first column.
            if (fieldName == null || fieldName == String.Empty)
                fieldName = dt.Columns[startIdx].ColumnName;
            // Tags are written only after all checks pass, so a call that throws leaves no columns
            // partly tagged. Indexes are 0-based: three columns get "0", "1" and "2". A numFields
            // of zero or less tags nothing.
            for (int idx = 0; idx < numFields; idx++)
            {
                DataColumn dc = dt.Columns[startIdx + idx];
                setExtendedProp(dc.ExtendedProperties, "PROGRESS.arrayFieldName", fieldName);
                setExtendedProp(dc.ExtendedProperties, "PROGRESS.arrayFieldIndex", idx.ToString());
            }
        }

        /// <summary>
        /// Used to get the array field name for the temp table column. The column names are
        /// changed internally to handle array fields - this returns you the original column name
        /// </summary>
        /// <param name="dc"> The data column for an extent column</param>
        public static string GetArrayFieldName(DataColumn dc)
        {
            string strOrd = null;
            if (dc == null)
            {
                string msg = "Unexpected 'null' DataColumn reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }

            // Returns null for a column that SetExtentColumns never tagged.
            strOrd = (string)getExtendedProp(dc.ExtendedProperties, "PROGRESS.arrayFieldName");

            return strOrd;
        }

        /// <summary>
        /// Used to get the array field name for a given temp table column
        /// </summary>
        /// <param name="dt"> The datatable for which the field name is needed </param>
        /// <param name="colName"> The column name for the array field</param>
        public static string GetArrayFieldName(DataTable dt, string colName)
        {
            if (dt == null)
            {
                string msg = "Unexpected 'null' DataTable reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }
            string strVal = null;
            DataColumn dc = null;
            try
            {
                dc = dt.Columns[colName];
            }
            catch (System.Exception e)
            {
                string msg = "Cannot find DataColumn: " + colName;
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, e, true);
            }
            strVal = GetArrayFieldName(dc);
            return strVal;
        }

        /// <summary>
        /// Used to find out if a column is an extent field column.
        /// </summary>
        /// <param name="dc"> Datacolumn </param>
        /// <returns> True if the column is extent, false if not</returns>
        public static bool IsExtentColumn(DataColumn dc)
        {
            bool bval = false;
            if (dc == null)
            {
                string msg = "Unexpected 'null' DataColumn reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }
            String strVal = ProDataTable.GetArrayFieldName(dc);
            // A column counts as an extent column only when it carries a non-empty array field
            // name.
            if (strVal != null && strVal != String.Empty)
            {
                bval = true;
            }
            return bval;
        }

        /// <summary>
        /// Checks to see if a given temp table column is an extent column
        /// </summary>
        /// <param name="dt"> The datatable</param>
        /// <param name="colName"> The column name to check</param>
        /// <returns> True if the column is an extent column, false if not.</returns>
        public static bool IsExtentColumn(DataTable dt, string colName)
        {
            bool bval = false;
            if (dt == null)
            {
                string msg = "Unexpected 'null' DataTable reference.";
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, true);
            }
            DataColumn dc = null;
            try
            {
                dc = dt.Columns[colName];
            }
            catch (System.Exception e)
            {
                string msg = "Cannot find DataColumn: " + colName;
                throw new Open4GLException(JCMsg.jcMSG038, new object[] { msg }, e, true);
            }

            bval = IsExtentColumn(dc);
            return bval;
        }

        /// <summary>
        /// When calling a ProDataset method on the client, outgoing DataTable buffers have a
        /// boolean, bDataSourceModified, to indicate if any attached data-sources have been modified.
        /// This method gets the bDataSourceModified value for any DataTable buffer passed from the client.
        /// </summary>
        /// <param name="dt">DataTable buffer passed from the client</param>
        /// <returns>Value of bDataSourceModified for the DataTable buffer</returns>
        public static bool GetDataSourceModified(DataTable dt)
        {
            if (dt == null)
            {
                return false;
            }
            bool bval = false;
            try
            {
                // This is the same flag and the same parsing as ProDataSet.GetDataSourceModified,
                // read here from the table's own properties.
                string strBool = (string)getExtendedProp(dt.ExtendedProperties, "PROGRESS.bdata_source_mod");
                if (strBool != null && !strBool.Equals(String.Empty))
                {
                    bval = System.Convert.ToBoolean(strBool);
                }
            }
            catch (System.Exception) { }

            return bval;
        }

        /// <summary>
        /// Used to determine how to tag a ProDataTable when serializing it
        /// when passed to ProDataTable app params
        /// </summary>
        public static bool GetRejected(DataTable dt)
        {
            if (dt == null)
            {
                return false;
            }
            bool bval = false;
            try
            {
                // Only text that Convert.ToBoolean reads as true yields true. A missing, empty or
                // malformed value yields false.
                string strBool = (string)getExtendedProp(dt.ExtendedProperties, "PROGRESS.brejected");
                if (strBool != null && !strBool.Equals(String.Empty))
                {
                    bval = System.Convert.ToBoolean(strBool);
                }
            }
            catch (System.Exception) { }

            return bval;
        }

        /// <summary>
        /// When passing a TT to the server's PROCEDURE UndoTable, when marshalling each row,
        /// the DataRow's OriginalRow is used when calling TEMP-TABLE-HANDLE:TRACKING CHANGES(), 
        /// which assumes special values in the PROGRESS_RECORD_ID and PROGRESS_RECORD_STATUS columns.
        /// This method gets the bUndo flag which determines whether this specialized behavior is employed.
        /// </summary>
        /// <param name="dt">DataTable parameter</param>
        /// <returns>true if the DataTable parameter is to be passed to the server's UndoTable() method</returns>
        public static bool GetUndo(DataTable dt)
        {
            if (dt == null)
            {
                return false;
            }
            bool bval = false;
            try
            {
                // The flag is read as text. If it is not set or cannot be parsed, the result is
                // false and the special UndoTable handling is not used.
                string strBool = (string)getExtendedProp(dt.ExtendedProperties, "PROGRESS.bundo");
                if (strBool != null && !strBool.Equals(String.Empty))
                {
                    bval = System.Convert.ToBoolean(strBool);
                }
            }
            catch (System.Exception) { }

            return bval;
        }

        #endregion
    }
}
