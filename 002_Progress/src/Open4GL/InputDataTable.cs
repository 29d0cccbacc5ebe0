/*
 * Defines an abstract table type on top of DataTableBase whose reader-style getters, column-name
 * accessors, row navigation, update methods and row operations all throw System.Data.DataException
 * without touching any state. Nothing here reads or writes data, so any working behaviour has to
 * come from a derived class that overrides the virtual members. Only some members are virtual. The
 * non-virtual ones, such as wasNull, the GetInt16/GetInt32/GetInt64 family and the column-name
 * getters, cannot be overridden and can at most be hidden with new, so a call made through an
 * InputDataTable reference still reaches the throwing version. Being abstract, the class cannot be
 * created with new directly.
 */
using System;
using System.Data;
using System.IO;
using System.Globalization;
using Progress.Common.Extra;
using Progress.Open4GL.DynamicAPI;
using Progress.Java.Util;

namespace Progress.Open4GL
{
   /// <summary>
   ///  Contains table of data
   ///  
   /// Note: declared as abstract to deter "new" instantiation of this class.
   /// </summary>
   public abstract class InputDataTable : DataTableBase
   {
      /// @see Open4GL.DynamicAPI.DataTableBase#Next()
      public virtual bool Read()
      {
         // Read is virtual and throws on its first call, so a loop such as while (Read()) fails
         // with an exception rather than ending quietly on an empty table; a derived class must
         // override it to yield rows.
         throw new DataException();
      }
      /// <summary>
      /// DataReader WasNull Method
      /// </summary>
      public bool wasNull()
      {
         // wasNull is not virtual, so a derived class cannot replace this throw for calls made
         // through the base type; the same holds for every accessor that follows up to and
         // including getObject(String).
         throw new DataException();
      }
      /// <summary>
      /// DataReader GetInt16 Method
      /// </summary>
      public short GetInt16(int columnIndex)
      {
         // Each index-based getter throws the parameterless DataException whatever the index is,
         // so negative, out-of-range and valid indexes all give the same exception and message.
         throw new DataException();
      }
      /// <summary>
      /// DataReader GetInt32 Method
      /// </summary>
      public int GetInt32(int columnIndex)
      {
         throw new DataException();
      }
      /// <summary>
      /// DataReader GetInt64 Method
      /// </summary>
      public long GetInt64(int columnIndex)
      {
         throw new DataException();
      }
      /// <summary>
      /// DataReader GetDecimal Method
      /// </summary>
      public Decimal getDecimal(int columnIndex, int scale)
      {
         // This overload takes a scale alongside the index but throws before using either one; it
         // is separate from the virtual getDecimal(int) further down, which is the one a subclass
         // can override.
         throw new DataException();
      }
      /// <summary>
      /// DataReader GetBytes Method
      /// </summary>
      public byte[] getBytes(int columnIndex)
      {
         throw new DataException();
      }
      /// <summary>
      /// DataReader GetDateTime Method
      /// </summary>
      public DateTime GetDateTime(int columnIndex)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public string getString(String columnName)
      {
         // The name-based accessors throw before looking at the name, so a null, empty or unknown
         // column name produces the same DataException as a valid one.
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public bool getBoolean(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public short getShort(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public int getInt(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public long getLong(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public float getFloat(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public double getDouble(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public decimal getDecimal(String columnName, int scale)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public byte[] getBytes(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public DateTime getDate(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// Schema table accessor (not supported)
      /// </summary>
      public DataTable GetSchemaTable()
      {
         // Callers that inspect column metadata through this method receive the exception instead
         // of an empty DataTable.
         throw new DataException();
      }
      /// <summary>
      /// Field accessor by column name (not supported)
      /// </summary>
      public Object getObject(String columnName)
      {
         throw new DataException();
      }
      ///<summary>
      /// DataReader GetDecimal Method
      ///</summary>
      public virtual Decimal getDecimal(int columnIndex)
      {
         // Unlike the scale-taking overload above, this getDecimal and its string-keyed twin below
         // are virtual, so these are the decimal accessors a derived class can actually supply.
         throw new DataException();
      }
      /// <summary>
      /// DataReader GetDecimal Method
      /// </summary>
      public virtual Decimal getDecimal(String columnName)
      {
         throw new DataException();
      }
      /// <summary>
      /// DataReader Previous Method
      /// </summary>
      public virtual bool previous()
      {
         // Backward movement stays unavailable unless a subclass overrides this virtual method.
         throw new DataException();
      }
      /// <summary>
      /// The update methods from here on are all virtual and all throw, keyed by column index and
      /// then, further down, by column name; none of them changes a row, so the table cannot be
      /// modified through this type unless a subclass overrides them.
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
      /// <summary>
      /// The stream-based updates take a length, but the stream is neither read nor closed here, so
      /// the caller keeps ownership of it.
      /// </summary>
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
      /// <summary>
      /// There are two updateObject overloads for each key type, with and without a scale;
      /// overriding one does not cover the other, so a subclass that supports object updates has to
      /// override both.
      /// </summary>
      public virtual void updateObject(int columnIndex, Object x, int scale)
      {
         throw new DataException();
      }
      public virtual void updateObject(int columnIndex, Object x)
      {
         throw new DataException();
      }
      /// <summary>
      /// These are the name-keyed counterparts of the index-based update methods above, with the
      /// same throwing behaviour and the same ability to be overridden.
      /// </summary>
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
      /// In the row-level operations no insert, update, refresh, cancel or move to an insert row
      /// takes place, so callers that rely on them must handle DataException.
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
      /// The Map, Blob and Clob accessors, by index and by name, throw without consulting the map
      /// or the column.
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
      /// The Calendar-taking getDate overloads are virtual, whereas getDate(String) above is not,
      /// so only these two can be given a real implementation in a subclass.
      /// </summary>
      public virtual DateTime getDate(int columnIndex, System.Globalization.Calendar cal)
      {
         throw new DataException();
      }
      public virtual DateTime getDate(String columnName, System.Globalization.Calendar cal)
      {
         throw new DataException();
      }

   } // class
} // namespace
