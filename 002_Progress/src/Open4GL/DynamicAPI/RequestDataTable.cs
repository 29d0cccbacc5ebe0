/*
 * Presents the fields of one procedure request as a table with a single row and seven columns,
 * through the DataTableBase reading interface. The constructor and reset both call init. init
 * stores the caller's values, picks the flags value from the server major version and re-arms the
 * row. A reader steps with next(), which yields true once, and then reads columns 1 to 7 by
 * position through getValue. That column order matches the field descriptors built in
 * RequestMetaData. Most of the other getters, and every update, insert and navigation method,
 * throw instead of returning data.
 */
using System;
using System.Data;
namespace Progress.Open4GL.DynamicAPI
{
	using Open4GLException		= Progress.Open4GL.Exceptions.Open4GLException;

	/// <summary>
	/// One instance describes one request. It can be refilled through reset instead of being
	/// rebuilt.
	/// </summary>
	public class RequestDataTable : DataTableBase {
		
		private string procedure;
		private int numParam;
		/// <summary>
		/// Returned as column 3 by getValue.
		/// </summary>
		private int persistencyMode;
		private int procId;
		private int numSchemas;
		private int flags;
		/// <summary>
		/// Always set to 0 by init and returned as column 7.
		/// </summary>
		private int unused;
		/// <summary>
		/// One-shot cursor flag: init sets it true and the first next() clears it.
		/// </summary>
		private bool moreRows;
		/// <summary>
		/// Constructs a new RequestDataTable object
		/// </summary>
		internal RequestDataTable(string p, int n, int m, int id, int numS, int serverMajorVersion)
		{
			init(p, n, m, id, numS, serverMajorVersion);
		}
		/// <summary>
		/// Reinitializes every field exactly as the constructor does, including moreRows, so a
		/// reused instance again yields its single row.
		/// </summary>
		internal void reset(string p, int n, int m, int id, int numS, int serverMajorVersion)
		{
			init(p, n, m, id, numS, serverMajorVersion);
		}
		private void init(string p, int n, int m, int id, int numS, int serverMajorVersion)
		{
			// A server major version of exactly 9 gets flags 8. Every other version, higher or
			// lower, gets 32; for example, version 10 gives 32.
			if(serverMajorVersion == 9)
			{
				flags = 8;
			}
			else
			{
				flags = 32;
			}
			unused = 0;
			procedure = p;
			numParam = n;
			procId = id;
			persistencyMode = m;
			numSchemas = numS;
			moreRows = true;
		}


		/// <summary>
		/// Yields exactly one row per init. The first call returns true, and every later call
		/// returns false until reset is called.
		/// </summary>
		public override bool next()
		{
			if(moreRows) 
			{
				moreRows = false;
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Reports false for any column, even when procedure was passed in as null.
		/// </summary>
		public override bool wasNull()
		{
			return false;
		}
		/// <summary>
		/// Positions are 1-based and follow the RequestMetaData field order. Integer fields come
		/// back boxed. The method does not check moreRows, so values can be read before or after
		/// next(). Any position outside 1 to 7, such as 0 or 8, throws Open4GLError.
		/// </summary>
		public override object getValue(int pos)
		{
			switch (pos)
			{
				case 1:
				return procedure;
				case 2:
				return flags;
				case 3:
				return persistencyMode;
				case 4:
				return procId;
				case 5:
				return numParam;
				case 6:
				return numSchemas;
				case 7:
				return unused;
			}
			throw new Exceptions.Open4GLError();
		}
		/// <summary>
		/// The typed getters in this group do not read the stored fields; the request values are
		/// reachable only through getValue.
		/// </summary>
		public override string getString(int pos)
		{
			return null;
		}
		public int getInt32(int pos)
		{
			return 0;
		}
		/// <summary>
		/// Delegates to getInt32, so it returns 0 for every position.
		/// </summary>
		public override int getInt(int pos)
		{
			return getInt32(pos);
		}
		public override double getDouble(int pos)
		{
			return 0;
		}
		public override bool getBoolean(int pos)
		{
			return false;
		}
		public DateTime getDateTime(int pos)
		{
			return DateTime.Now;
		}
		/// <summary>
		/// Closing goes through the base class's Dispose(true).
		/// </summary>
		public void close()
		{
			Dispose(true);
		}
		/// <summary>
		/// From here through getBytes(string), the getters by index or by column name throw
		/// Open4GLError.
		/// </summary>
		public short getInt16(int columnIndex)
		{
			throw new Exceptions.Open4GLError();
		}
		public long getInt64(int columnIndex)
		{
			throw new Exceptions.Open4GLError();
		}
		public float getFloat(int columnIndex)
		{
			throw new Exceptions.Open4GLError();
		}
		public byte[] getBytes(int columnIndex)
		{
			throw new Exceptions.Open4GLError();
		}
		public string getString(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		public bool getBoolean(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		public short getShort(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		public int getInt(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		public long getLong(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		public float getFloat(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		public double getDouble(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		public decimal getDecimal(String s, int i)
		{
			throw new Exceptions.Open4GLError();
		}
		public decimal getDecimal(int i1, int i2)
		{
			throw new Exceptions.Open4GLError();
		}
		public DateTime getDate(String columnName)
		{
			throw new Exceptions.Open4GLError();
		}
		
		public DataTable GetSchemaTable()
		{
			throw new Exceptions.Open4GLError();
		}
		public object getObject(string columnName) { throw new Exceptions.Open4GLError(); }
		public byte[] getBytes(string s) { throw new Exceptions.Open4GLError(); }
		
		/// <summary>
		/// From here to the end, the virtual decimal, navigation, update, insert and LOB members
		/// throw System.Data.DataException rather than Open4GLError. A subclass can override them.
		/// </summary>
		public virtual decimal getDecimal(int columnIndex)
		{
			throw new DataException();
		}
		
		public virtual decimal getDecimal(System.String columnName)
		{
			throw new DataException();
		}
		
		public virtual bool previous()
		{
			throw new DataException();
		}
		
		public virtual void  updateNull(int columnIndex)
		{
			throw new DataException();
		}
		
		public virtual void  updateBoolean(int columnIndex, bool x)
		{
			throw new DataException();
		}
		
		public virtual void  updateByte(int columnIndex, byte x)
		{
			throw new DataException();
		}
		
		public virtual void  updateShort(int columnIndex, short x)
		{
			throw new DataException();
		}
		
		public virtual void  updateInt(int columnIndex, int x)
		{
			throw new DataException();
		}
		
		public virtual void  updateLong(int columnIndex, long x)
		{
			throw new DataException();
		}
		
		public virtual void  updateFloat(int columnIndex, float x)
		{
			throw new DataException();
		}
		
		public virtual void  updateDouble(int columnIndex, double x)
		{
			throw new DataException();
		}
		
		public virtual void  updateDecimal(int columnIndex, System.Decimal x)
		{
			throw new DataException();
		}
		
		public virtual void  updateString(int columnIndex, System.String x)
		{
			throw new DataException();
		}
		
		public virtual void  updateDate(int columnIndex, System.DateTime x)
		{
			throw new DataException();
		}
		
		public virtual void  updateAsciiStream(int columnIndex, System.IO.Stream x, int length)
		{
			throw new DataException();
		}
		
		public virtual void  updateBinaryStream(int columnIndex, System.IO.Stream x, int length)
		{
			throw new DataException();
		}
		
		public virtual void  updateCharacterStream(int columnIndex, System.IO.StreamReader x, int length)
		{
			throw new DataException();
		}
		
		public virtual void  updateObject(int columnIndex, System.Object x, int scale)
		{
			throw new DataException();
		}
		
		public virtual void  updateObject(int columnIndex, System.Object x)
		{
			throw new DataException();
		}
		
		public virtual void  updateNull(System.String columnName)
		{
			throw new DataException();
		}
		
		public virtual void  updateBoolean(System.String columnName, bool x)
		{
			throw new DataException();
		}
		
		public virtual void  updateByte(System.String columnName, byte x)
		{
			throw new DataException();
		}
		
		public virtual void  updateShort(System.String columnName, short x)
		{
			throw new DataException();
		}
		
		public virtual void  updateInt(System.String columnName, int x)
		{
			throw new DataException();
		}
		
		public virtual void  updateLong(System.String columnName, long x)
		{
			throw new DataException();
		}
		
		public virtual void  updateFloat(System.String columnName, float x)
		{
			throw new DataException();
		}
		
		public virtual void  updateDouble(System.String columnName, double x)
		{
			throw new DataException();
		}
		
		public virtual void  updateDecimal(System.String columnName, System.Decimal x)
		{
			throw new DataException();
		}
		
		public virtual void  updateString(System.String columnName, System.String x)
		{
			throw new DataException();
		}
		
		public virtual void  updateDate(System.String columnName, System.DateTime x)
		{
			throw new DataException();
		}
		
		public virtual void  updateAsciiStream(System.String columnName, System.IO.Stream x, int length)
		{
			throw new DataException();
		}
		
		public virtual void  updateBinaryStream(System.String columnName, System.IO.Stream x, int length)
		{
			throw new DataException();
		}
		
		public virtual void  updateCharacterStream(System.String columnName, System.IO.StreamReader reader, int length)
		{
			throw new DataException();
		}
		
		public virtual void  updateObject(System.String columnName, System.Object x, int scale)
		{
			throw new DataException();
		}
		
		public virtual void  updateObject(System.String columnName, System.Object x)
		{
			throw new DataException();
		}
		
		/// <summary>
		/// Row changes are not possible on this table; insert, update, refresh, cancel and
		/// move-to-insert all throw.
		/// </summary>
		public virtual void  insertRow()
		{
			throw new DataException();
		}
		
		public virtual void  updateRow()
		{
			throw new DataException();
		}
		
		public virtual void  refreshRow()
		{
			throw new DataException();
		}
		
		public virtual void  cancelRowUpdates()
		{
			throw new DataException();
		}
		
		public virtual void  moveToInsertRow()
		{
			throw new DataException();
		}
		
		public virtual System.Object getObject(int i, Progress.Java.Util.Map map)
		{
			throw new DataException();
		}
		
		public virtual Progress.Common.Extra.Blob getBlob(int i)
		{
			throw new DataException();
		}
		
		public virtual Progress.Common.Extra.Clob getClob(int i)
		{
			throw new DataException();
		}
		
		public virtual System.Object getObject(System.String colName, Progress.Java.Util.Map map)
		{
			throw new DataException();
		}
		
		public virtual Progress.Common.Extra.Blob getBlob(System.String colName)
		{
			throw new DataException();
		}
		
		public virtual Progress.Common.Extra.Clob getClob(System.String colName)
		{
			throw new DataException();
		}
		
		/// <summary>
		/// Calendar-aware date reads throw as well, whether by index or by name.
		/// </summary>
		public virtual System.DateTime getDate(int columnIndex, System.Globalization.Calendar cal)
		{
			throw new DataException();
		}
		
		public virtual System.DateTime getDate(System.String columnName, System.Globalization.Calendar cal)
		{
			throw new DataException();
		}
	}
}
