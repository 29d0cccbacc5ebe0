/*
 * Presents the description of one table parameter as a single-row, read-only result for the
 * dynamic API. A constructor stores the parameter number, direction and field count and, in the
 * longer forms, the code page, buffer name, index count, flag, error string, origin id and schema
 * strings. next (through Read) then yields that one row exactly once, and getValue hands the
 * stored values back by position, in the order the TableParamMetaSchema layouts list their fields.
 * The typed getters other than GetInt32 and GetDateTime, and every update, cursor-movement and LOB
 * method, throw instead of returning data.
 */
using System.Data;
using Progress.Java.Util;
using System;
using Progress.Open4GL.Exceptions;
using Progress.Common.Extra;
using System.IO;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Callers reach the stored values only through getValue; the typed accessors below are not
    /// backed by the fields.
    /// </summary>
    public class TableDataTable : DataTableBase
    {
        /// <summary>
        /// Returned at getValue(2), the paramNum field of the metaschema layouts.
        /// </summary>
        private int paramNum;
        /// <summary>
        /// Returned at getValue(3), the inout field.
        /// </summary>
        private int inout;
        /// <summary>
        /// Returned at getValue(4), the numflds field.
        /// </summary>
        private int numflds;
        /// <summary>
        /// Flipped to true by the first Read and never reset, so each instance hands out its row
        /// only once.
        /// </summary>
        private bool endList = false;

        /// <summary>
        /// Positions 5 to 7 of getValue: codepage, bufferName and numIndexes in the V2 and V4
        /// layouts.
        /// </summary>
        private string m_codePage;
        private string m_bufferName;
        private int m_numIndexes;

        /// <summary>
        /// Positions 8 and 9 of getValue: flag and errorString.
        /// </summary>
        private int m_flag;
        private string m_errorString;

        /// <summary>
        /// Positions 10 and 11 of getValue; the metaschema names position 11 multiIxCols.
        /// </summary>
        private int m_originID;
        private string m_prime_ix_cols = null;

        /// <summary>
        /// Positions 12 to 14 of getValue: sourceStr, namespace and prefix, which only the
        /// metaDataV2 layout lists.
        /// </summary>
        private string m_sourceStr = null;
        private string m_namespaceStr = null;
        private string m_prefixStr = null;

        /// <summary>
        /// Set to true by every constructor and cleared by next once the row has been delivered.
        /// </summary>
        private bool moreRows;

        /// <summary>
        /// Fills only positions 2 to 4 of getValue, the fields of the oldest metaData layout; the
        /// code page, buffer name and strings stay null and the numbers stay 0, so getValue(5)
        /// onward returns null or 0.
        /// </summary>
        internal TableDataTable(int pnum, int io, int n)
            : base()
        {
            paramNum = pnum;
            inout = io;
            numflds = n;

            moreRows = true;
            m_codePage = null;
            m_bufferName = null;
            m_numIndexes = 0;

            m_flag = 0;
            m_errorString = null;
            m_originID = 0;
            m_prime_ix_cols = null;

            m_sourceStr = null;
            m_namespaceStr = null;
            m_prefixStr = null;
        }

        /// <summary>
        /// Full form: the arguments line up, in order, with positions 2 to 14 of getValue and with
        /// fields 2 to 14 of metaDataV2.
        /// </summary>
        internal TableDataTable(int pnum, int io, int n, string codePage, string bufferName, int numIndexes, 
                    int flag, string errorString, int originID,
                    string prime_ix_cols, string sourceStr, string namespaceStr, string prefixStr)
            : base()
        {
            paramNum = pnum;
            inout = io;
            numflds = n;

            moreRows = true;
            m_codePage = codePage;
            m_bufferName = bufferName;
            m_numIndexes = numIndexes;

            m_flag = flag;
            m_errorString = errorString;
            m_originID = originID;
            m_prime_ix_cols = prime_ix_cols;
            m_sourceStr = sourceStr;
            m_namespaceStr = namespaceStr;
            m_prefixStr = prefixStr;
        }
        /// <summary>
        /// Nine-argument form covering positions up to 10, the ten fields of metaDataV4;
        /// m_prime_ix_cols, m_sourceStr, m_namespaceStr and m_prefixStr keep their null
        /// initializers.
        /// </summary>
        internal TableDataTable(int pnum, int io, int n,
            string codePage, string bufferName, int numIndexes,
            int flag, string errorString, int originID)
            : base()
        {
            paramNum = pnum;
            inout = io;
            numflds = n;

            moreRows = true;
            m_codePage = codePage;
            m_bufferName = bufferName;
            m_numIndexes = numIndexes;

            m_flag = flag;
            m_errorString = errorString;
            m_originID = originID;
        }

        /// <summary>
        /// Single-shot cursor over one row: Read() returns true and sets endList, and every later
        /// call returns false. Calling Read directly uses up the row, after which next returns
        /// false.
        /// </summary>
        public bool Read()
        {
            if (endList) return false;

            endList = true;
            return true;
        }

        /// <summary>
        /// Advances through Read, so the first call returns true and clears moreRows, and any later
        /// call returns false without touching moreRows.
        /// </summary>
        public override bool next()
        {
            if (Read())
            {
                moreRows = false;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reports false for every column, including when a string field such as m_codePage holds
        /// null.
        /// </summary>
        public bool wasNull()
        {
            return false;
        }

        /// <summary>
        /// Position 1 is the uniqid slot and yields 0; positions 2 to 14 return the stored fields
        /// in metaschema order, for example getValue(6) gives the buffer name and getValue(10) the
        /// origin id. Position 0, negatives and anything above 14 throw Open4GLError. Integer
        /// fields come back boxed as int, the others as string, possibly null.
        /// </summary>
        public override Object getValue(int pos)
        {
            switch (pos)
            {
                case 1: return 0;
                case 2: return paramNum;
                case 3: return inout;
                case 4: return numflds;
                case 5: return m_codePage;
                case 6: return m_bufferName;
                case 7: return m_numIndexes;
                case 8: return m_flag;
                case 9: return m_errorString;
                case 10: return m_originID;
                case 11: return m_prime_ix_cols;
                case 12: return m_sourceStr;
                case 13: return m_namespaceStr;
                case 14: return m_prefixStr;
                default: throw new Open4GLError();
            }
        }
        /// <summary>
        /// Returns 0 whatever position is asked for; the stored numbers are only reachable through
        /// getValue.
        /// </summary>
        public int GetInt32(int pos)
        {
            return 0;
        }
        /// <summary>
        /// Returns DateTime.MinValue for every position, as the row holds no date field.
        /// </summary>
        public DateTime GetDateTime(int pos)
        {
            return DateTime.MinValue;
        }
        /// <summary>
        /// This and the typed getters down to getBytes(String) throw instead of converting a value:
        /// Open4GLError in most cases, DataException for the two single-argument getDecimal
        /// overloads.
        /// </summary>
        public short GetInt16(int columnIndex)
        {
            throw new Open4GLError();
        }

        public long GetInt64(int columnIndex)
        {
            throw new Open4GLError();
        }

        public virtual decimal getDecimal(int columnIndex)
        {
            throw new DataException();
        }

        public virtual decimal getDecimal(String columnName)
        {
            throw new DataException();
        }

        public byte[] getBytes(int columnIndex)
        {
            throw new Open4GLError();
        }

        public String getString(String columnName)
        {
            throw new Open4GLError();
        }

        public bool getBoolean(String columnName)
        {
            throw new Open4GLError();
        }

        public short getShort(String columnName)
        {
            throw new Open4GLError();
        }

        public int getInt(String columnName)
        {
            throw new Open4GLError();
        }

        public long getLong(String columnName)
        {
            throw new Open4GLError();
        }

        public float getFloat(String columnName)
        {
            throw new Open4GLError();
        }

        public double getDouble(String columnName)
        {
            throw new Open4GLError();
        }

        public decimal getDecimal(String s, int i)
        {
            throw new Open4GLError();
        }

        public decimal getDecimal(int i1, int i2)
        {
            throw new Open4GLError();
        }

        public DateTime getDate(String columnName)
        {
            throw new Open4GLError();
        }

        /// <summary>
        /// No schema table is built here; the column layout is described by the DataTableMetaData
        /// objects in TableParamMetaSchema.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            throw new Open4GLError();
        }

        public Object getObject(String columnName)
        {
            throw new Open4GLError();
        }

        public byte[] getBytes(String s)
        {
            throw new Open4GLError();
        }

        /// <summary>
        /// There is no way back to the single row once next has consumed it; this throws
        /// DataException.
        /// </summary>
        public virtual bool previous()
        {
            throw new DataException();
        }

        /// <summary>
        /// Every update method, by index or by column name, throws DataException, so the values
        /// fixed at construction cannot be changed through this type.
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

        public virtual void updateDouble(int columnIndex, double x)
        {
            throw new DataException();
        }

        public virtual void updateDecimal(int columnIndex, decimal x)
        {
            throw new DataException();
        }

        public virtual void updateString(int columnIndex, String x)
        {
            throw new DataException();
        }

        public virtual void updateDate(int columnIndex, DateTime x)
        {
            throw new DataException();
        }

        public virtual void updateAsciiStream(int columnIndex, Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateBinaryStream(int columnIndex, Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateCharacterStream(int columnIndex, System.IO.StreamReader x, int length)
        {
            throw new DataException();
        }

        public virtual void updateObject(int columnIndex, Object x, int scale)
        {
            throw new DataException();
        }

        public virtual void updateObject(int columnIndex, Object x)
        {
            throw new DataException();
        }

        public virtual void updateNull(String columnName)
        {
            throw new DataException();
        }

        public virtual void updateBoolean(String columnName, bool x)
        {
            throw new DataException();
        }

        public virtual void updateByte(String columnName, byte x)
        {
            throw new DataException();
        }

        public virtual void updateShort(String columnName, short x)
        {
            throw new DataException();
        }

        public virtual void updateInt(String columnName, int x)
        {
            throw new DataException();
        }

        public virtual void updateLong(String columnName, long x)
        {
            throw new DataException();
        }

        public virtual void updateFloat(String columnName, float x)
        {
            throw new DataException();
        }

        public virtual void updateDouble(String columnName, double x)
        {
            throw new DataException();
        }

        public virtual void updateDecimal(String columnName, decimal x)
        {
            throw new DataException();
        }

        public virtual void updateString(String columnName, String x)
        {
            throw new DataException();
        }

        public virtual void updateDate(String columnName, DateTime x)
        {
            throw new DataException();
        }

        public virtual void updateAsciiStream(String columnName, Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateBinaryStream(String columnName, Stream x, int length)
        {
            throw new DataException();
        }

        public virtual void updateCharacterStream(String columnName, System.IO.StreamReader reader, int length)
        {
            throw new DataException();
        }

        public virtual void updateObject(String columnName, Object x, int scale)
        {
            throw new DataException();
        }

        public virtual void updateObject(String columnName, Object x)
        {
            throw new DataException();
        }

        /// <summary>
        /// Row-level editing (insert, update, refresh, cancel, move to insert row) throws
        /// DataException as well.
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
        /// Map-based object access and Blob and Clob access throw DataException; the row carries
        /// only the int and string values returned by getValue.
        /// </summary>
        public virtual Object getObject(int i, Map map)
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

        public virtual Object getObject(String colName, Map map)
        {
            throw new DataException();
        }

        public virtual Blob getBlob(String colName)
        {
            throw new DataException();
        }

        public virtual Clob getClob(String colName)
        {
            throw new DataException();
        }

        /// <summary>
        /// Calendar-aware date getters throw DataException too.
        /// </summary>
        public virtual DateTime getDate(int columnIndex, System.Globalization.Calendar cal)
        {
            throw new DataException();
        }

        public virtual DateTime getDate(String columnName, System.Globalization.Calendar cal)
        {
            throw new DataException();
        }
    }
}
