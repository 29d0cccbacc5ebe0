/*
 * Exposes a parameter set as a forward-only, read-only table with one row per parameter and five
 * columns per row. A cursor starts before the first row. Read or next moves it one step, and
 * getValue then fetches a column of that row from the parameter set by the 1-based row number. The
 * parameter count is taken once when the table is built or reset, so the row count stays fixed
 * until the next reset. Typed column getters return fixed values or throw, and every update,
 * insert and backward-navigation member throws DataException.
 */
using System;
using System.IO;
using System.Data;
using System.Globalization;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
using Progress.Java.Lang;
using Progress.Java.Util;
using Progress.Java.IO;
using BigDecimal = System.Decimal;
using Blob = Progress.Common.Extra.Blob;
using Clob = Progress.Common.Extra.Clob;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Presents the parameters of a parameter set as the rows of a
    /// read-only data table.
    /// </summary>
    public class ParameterDataTable : DataTableBase, IDataTable
    {
        /// <summary>
        /// Source of every column value; getValue queries it with currentRow as the parameter
        /// index.
        /// </summary>
        private ParameterSet parms;
        /// <summary>
        /// Row count cached from parms.NumParams by init; Read compares against this snapshot, not
        /// the live count.
        /// </summary>
        private int numParam;
        /// <summary>
        /// A 1-based cursor: 0 means before the first row, 1 to numParam are valid rows, and values
        /// above numParam mean the end was passed.
        /// </summary>
        private int currentRow;
        /// <summary>
        /// Set true by init and cleared by next when it reaches a row.
        /// </summary>
        private Boolean moreRows;

        /// <summary>
        /// Creates a table over the given parameter set.
        /// </summary>
        /// <param name="p"></param>
        
        internal ParameterDataTable(ParameterSet p)
        {
            // All setup goes through init, so construction and reset leave the same starting
            // state.
            init(p);
        }

        /// <summary>
        /// Used to spawn off new ParameterDataTable objects.
        /// </summary>
        /// <param name="p"></param>
        
        internal void reset(ParameterSet p)
        {
            // Reuses this object for another parameter set: the cursor returns to before the first
            // row and the row count is taken from the new set.
            init(p);
        } // reset

        private void init(ParameterSet p)
        {
            this.parms = p;
            // Reading NumParams dereferences parms, so a null parameter set fails here rather than
            // on the first read.
            this.numParam = parms.NumParams;
            // Starting at 0 means the first Read lands on row 1.
            currentRow = 0;
            moreRows = true;
        }

        /// <summary>
        /// Retrieve the next row of the result set.
        /// </summary>
        /// <returns>True if another record is present; false if not.</returns>

        public Boolean Read()
        {
            // The cursor advances even after the end has been passed, so each further call moves
            // it further past numParam and keeps returning false.
            currentRow++;

            // Example: with numParam 3, the first three calls give rows 1, 2 and 3 and return
            // true; the fourth gives 4 and returns false. With numParam 0 the first call already
            // returns false.
            if (currentRow > numParam)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Retrieve the next row of the result set.
        /// </summary>
        /// <returns>True if successful; false if not.</returns>

        public override Boolean next()
        {
            // Shares the cursor with Read, so interleaving the two still advances exactly one row
            // per call of either.
            if (Read())
            {
                // Cleared on every successful advance, not only at the end of the rows.
                moreRows = false;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Indicates whether the column that was most recently read
        /// contained a null value.
        /// </summary>
        /// <returns>Always false.</returns>

        public Boolean wasNull()
        {
            // No column is reported as null, whatever value getValue returned.
            return false;
        }

        /// <summary>
        /// Retrieve the value of a field in the current record.
        /// </summary>
        /// <param name="pos">Column position in the record where needed value resides.</param>
        /// <returns>An object that will need to be cast to the desired type.</returns>

        public override Object getValue(int pos)
        {
            // Positions 1 to 5 follow the field order set in ParameterMetaData: proType, value,
            // inOut_mode, isExtent, extentValue. Each is fetched from the parameter set at the
            // current row; before the first Read that index is 0.
            if (pos == 1)
                return parms.getProType(currentRow);
            if (pos == 2)
                return parms.getValue(currentRow);
            if (pos == 3)
                return parms.getMode(currentRow);
            if (pos == 4)
                return parms.getIsExtent(currentRow);
            if (pos == 5)
                return parms.getExtentValue(currentRow);
            // Positions outside 1 to 5, including 0 and negative values, throw Open4GLError.
            throw new Open4GLError();
        }

        /// <summary>
        /// Returns null for every position and row; the row's data is reachable only through
        /// getValue.
        /// </summary>
        public override string getString(int pos)
        {
            return null;
        }

        /// <summary>
        /// Like the other index-based typed getters next to it, this returns a fixed default
        /// without consulting the current row or the parameter set.
        /// </summary>
        public Int32 GetInt32(int pos)
        {
            return 0;
        }

        public override double getDouble(int pos)
        {
            return 0;
        }

        public DateTime GetDateTime(int pos)
        {
            return DateTime.MinValue;
        }

        /// <summary>
        /// Int16, Int64 and byte-array reads by index are refused with Open4GLError.
        /// </summary>
        public Int16 GetInt16(int columnIndex)
        {
            throw new Open4GLError();
        }

        public Int64 GetInt64(int columnIndex)
        {
            throw new Open4GLError();
        }

        public Byte[] getBytes(int columnIndex)
        {
            throw new Open4GLError();
        }

        /// <summary>
        /// Column-name access is refused throughout, with Open4GLError in this group and
        /// DataException further down, so callers must address columns by position.
        /// </summary>
        public String getString(String columnName)
        {
            throw new Open4GLError();
        }

        public Boolean getBoolean(String columnName)
        {
            throw new Open4GLError();
        }

        public Int16 getShort(String columnName)
        {
            throw new Open4GLError();
        }

        public Int32 getInt(String columnName)
        {
            throw new Open4GLError();
        }

        public Int64 getLong(String columnName)
        {
            throw new Open4GLError();
        }

        public Single getFloat(String columnName)
        {
            throw new Open4GLError();
        }

        public Double getDouble(String columnName)
        {
            throw new Open4GLError();
        }

        /// <summary>
        /// Both decimal overloads here throw Open4GLError, whatever the argument values.
        /// </summary>
        public Decimal getDecimal(String s, Int32 i)
        {
            throw new Open4GLError();
        }

        public Decimal getDecimal(Int32 i1, Int32 i2)
        {
            throw new Open4GLError();
        }

        public DateTime getDate(String columnName)
        {
            throw new Open4GLError();
        }

        /// <summary>
        /// Throws instead of building a schema table; the column descriptions are set up in
        /// ParameterMetaData.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            throw new Open4GLError();
        }

        public Object getObject(String columnName)
        {
            throw new Open4GLError();
        }
        public Byte[] getBytes(String s)
        {
            throw new Open4GLError();
        }
        /// <summary>
        /// From here on, members throw DataException rather than Open4GLError, which matters to
        /// callers that catch only one of the two types.
        /// </summary>
        public virtual decimal getDecimal(int columnIndex)
        {
            throw new DataException();
        }

        public virtual decimal getDecimal(System.String columnName)
        {
            throw new DataException();
        }

        /// <summary>
        /// The cursor only moves forward; to go back, call reset and read again from the first row.
        /// </summary>
        public virtual bool previous()
        {
            throw new DataException();
        }

        /// <summary>
        /// The update members, by index and by name, all throw, so the parameter set is never
        /// changed through this table.
        /// </summary>
        public virtual void updateNull(int columnIndex)
        {
            throw new DataException();
        }

        public virtual void updateBoolean(int columnIndex, bool x)
        {
            throw new DataException();
        }

        public virtual void updateByte(int columnIndex, byte x)
        {
            throw new DataException();
        }

        public virtual void updateShort(int columnIndex, short x)
        {
            throw new DataException();
        }

        public virtual void updateInt(int columnIndex, int x)
        {
            throw new DataException();
        }

        public virtual void updateLong(int columnIndex, long x)
        {
            throw new DataException();
        }

        public virtual void updateFloat(int columnIndex, float x)
        {
            throw new DataException();
        }

        public virtual void updateDouble(int columnIndex, Double x)
        {
            throw new DataException();
        }

        public virtual void updateDecimal(int columnIndex, decimal x)
        {
            throw new DataException();
        }

        public virtual void updateString(int columnIndex, System.String x)
        {
            throw new DataException();
        }

        public virtual void updateDate(int columnIndex, System.DateTime x)
        {
            throw new DataException();
        }

        public virtual void updateAsciiStream(int columnIndex, System.IO.Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateBinaryStream(int columnIndex, System.IO.Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateCharacterStream(int columnIndex, System.IO.StreamReader x, int length)
        {
            throw new DataException();
        }

        public virtual void updateObject(int columnIndex, System.Object x, int scale)
        {
            throw new DataException();
        }

        public virtual void updateObject(int columnIndex, System.Object x)
        {
            throw new DataException();
        }

        public virtual void updateNull(System.String columnName)
        {
            throw new DataException();
        }

        public virtual void updateBoolean(System.String columnName, bool x)
        {
            throw new DataException();
        }

        public virtual void updateByte(System.String columnName, byte x)
        {
            throw new DataException();
        }

        public virtual void updateShort(System.String columnName, short x)
        {
            throw new DataException();
        }

        public virtual void updateInt(System.String columnName, int x)
        {
            throw new DataException();
        }

        public virtual void updateLong(System.String columnName, long x)
        {
            throw new DataException();
        }

        public virtual void updateFloat(System.String columnName, float x)
        {
            throw new DataException();
        }

        public virtual void updateDouble(System.String columnName, Double x)
        {
            throw new DataException();
        }

        public virtual void updateDecimal(System.String columnName, decimal x)
        {
            throw new DataException();
        }

        public virtual void updateString(System.String columnName, System.String x)
        {
            throw new DataException();
        }

        public virtual void updateDate(System.String columnName, System.DateTime x)
        {
            throw new DataException();
        }

        public virtual void updateAsciiStream(System.String columnName, System.IO.Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateBinaryStream(System.String columnName, System.IO.Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateCharacterStream(System.String columnName, System.IO.StreamReader reader, int length)
        {
            throw new DataException();
        }

        public virtual void updateObject(System.String columnName, System.Object x, int scale)
        {
            throw new DataException();
        }

        public virtual void updateObject(System.String columnName, System.Object x)
        {
            throw new DataException();
        }

        /// <summary>
        /// Row insertion, row updates, refresh and cancel also throw DataException.
        /// </summary>
        public virtual void insertRow()
        {
            throw new DataException();
        }

        public virtual void updateRow()
        {
            throw new DataException();
        }

        public virtual void refreshRow()
        {
            throw new DataException();
        }

        public virtual void cancelRowUpdates()
        {
            throw new DataException();
        }

        public virtual void moveToInsertRow()
        {
            throw new DataException();
        }

        /// <summary>
        /// Map-based, large-object and calendar-aware reads throw DataException as well.
        /// </summary>
        public virtual System.Object getObject(int i, Map map)
        {
            throw new DataException();
        }

        public virtual Blob getBlob(int i)
        {
            throw new DataException();
        }

        public virtual Clob getClob(int i)
        {
            throw new DataException();
        }

        public virtual System.Object getObject(System.String colName, Map map)
        {
            throw new DataException();
        }

        public virtual Blob getBlob(System.String colName)
        {
            throw new DataException();
        }

        public virtual Clob getClob(System.String colName)
        {
            throw new DataException();
        }

        /// <summary>
        /// The calendar argument is never used, since the call throws before any conversion.
        /// </summary>
        public virtual System.DateTime getDate(int columnIndex, System.Globalization.Calendar cal)
        {
            throw new DataException();
        }

        public virtual System.DateTime getDate(System.String columnName, System.Globalization.Calendar cal)
        {
            throw new DataException();
        }
    } // ParameterDataTable
}
