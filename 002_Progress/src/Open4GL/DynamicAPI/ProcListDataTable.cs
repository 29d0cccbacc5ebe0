/*
 * Presents a single procedure id as a one-row, one-column table, so it can be passed where a
 * DataTableBase is expected. PersistentProc.delete does this, with ProcListMetaData.metaData, when
 * it asks the session to delete the procedure. The constructor stores the id and sets up two
 * separate one-shot flags: Read and next each return true once and then false, and neither affects
 * the other. Column 1 can be read through getValue. wasNull reports false, GetInt32 returns 0 and
 * GetDateTime returns the current time. The other getters throw Open4GLError or DataException, as
 * do all update, insert and row-movement methods.
 */
using System;
using System.IO;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.DynamicAPI
{
	public class ProcListDataTable : DataTableBase
	{	
	    
		/// <summary>
		/// Held as int. The constructor unboxes its argument as Int64 before narrowing it, so the
		/// argument must be a boxed long, such as updateProcId stores; any other boxed type throws
		/// InvalidCastException.
		/// </summary>
		private int procId;
		/// <summary>
		/// Set by the first Read call, so every later Read returns false.
		/// </summary>
		internal bool endList;
		/// <summary>
		/// Cleared by the first next call; it is independent of endList, so calling next after Read
		/// still yields the row once.
		/// </summary>
		private bool moreRows;
		
	    internal ProcListDataTable(object id)
		{
			// A null id fails here during unboxing with a NullReferenceException.
			this.procId = (int) ((System.Int64) id);
			this.endList = false;
			this.moreRows = true;
		}
		
		public bool Read()
		{
			// The first call reports one row and sets endList; later calls report the end of the
			// data.
			if (endList)
			{
				return false;
			}
			this.endList = true;
			return true;
		}
		
		public override bool next()
		{
			// next gives the same single row as Read but keeps its own flag.
			if (moreRows)
			{
				moreRows = false;
				return true;
			}
			else
				return false;
		}
		
		public bool wasNull()
		{
			// The stored id is never null, so this reports false in every case.
			return false;
		}
		
		public override System.Object getValue(System.Int32 pos)
		{
			int position = pos;
			// Only position 1 is readable, the procId field described in ProcListMetaData; any
			// other position throws Open4GLError.
			if (position == 1)
			{
				return procId;                            
			}
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}

		public int GetInt32(int pos)
		{
			// Returns 0 for any position; the stored id is available only through getValue(1).
			return 0;
		}

		public System.DateTime GetDateTime(int pos)
		{
			// Returns the current local time for any position; nothing about the stored row is
			// used.
			return System.DateTime.Now;
		}

		/// <summary>
		/// This and the typed getters that follow, through getBytes(string), throw Open4GLError for
		/// any argument.
		/// </summary>
		public System.Int16 GetInt16(System.Int32 columnIndex)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public System.Int64 GetInt64(System.Int32 columnIndex)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public byte[] getBytes(System.Int32 columnIndex)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public System.String getString(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public System.Boolean getBoolean(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public short getShort(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public int getInt(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public long getLong(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public float getFloat(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public double getDouble(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public decimal getDecimal(System.String s, System.Int32 i)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}

		public decimal getDecimal(System.Int32 i1, System.Int32 i2)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public System.DateTime getDate(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public System.Data.DataTable GetSchemaTable()
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}

		public System.Object getObject(System.String columnName)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		public byte[] getBytes(System.String s)
		{
			throw new Progress.Open4GL.Exceptions.Open4GLError();
		}
		
		/// <summary>
		/// From here on, every getter and update method throws System.Data.DataException, so the
		/// table can only be read forward and cannot be changed.
		/// </summary>
		public virtual decimal getDecimal(System.Int32 columnIndex)
		{
			throw new System.Data.DataException();
		}

		public virtual decimal getDecimal(System.String columnName)
		{
			throw new System.Data.DataException();
		}

		public virtual bool previous()
		{
			// Moving backwards is not possible; only next or Read advance, and each does so once.
			throw new System.Data.DataException();
		}
		
		public virtual void updateNull(System.Int32 columnIndex)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateBoolean(System.Int32 columnIndex, bool x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateByte(System.Int32 columnIndex, byte x)
		{
			throw new System.Data.DataException();
		}

		public virtual void updateShort(System.Int32 columnIndex, short x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateInt(System.Int32 columnIndex, int x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateLong(System.Int32 columnIndex, long x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateFloat(System.Int32 columnIndex, float x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateDouble(System.Int32 columnIndex, double x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateDecimal(System.Int32 columnIndex, decimal x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateString(System.Int32 columnIndex, System.String x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateDate(System.Int32 columnIndex, System.DateTime x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateAsciiStream(System.Int32 columnIndex, System.IO.Stream x, System.Int32 length)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateBinaryStream(System.Int32 columnIndex, System.IO.Stream x, System.Int32 length)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateCharacterStream(System.Int32 columnIndex, System.IO.StreamReader x, System.Int32 length)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateObject(System.Int32 columnIndex, System.Object x, System.Int32 scale)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateObject(System.Int32 columnIndex, System.Object x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateNull(System.String columnName)
		{
			throw new System.Data.DataException();
		}

		public virtual void updateBoolean(System.String columnName, bool x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateByte(System.String columnName, byte x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateShort(System.String columnName, short x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateInt(System.String columnName, int x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateLong(System.String columnName, long x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateFloat(System.String columnName, float x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateDouble(System.String columnName, double x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateDecimal(System.String columnName, decimal x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateString(System.String columnName, System.String x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateDate(System.String columnName, System.DateTime x)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateAsciiStream(System.String columnName, System.IO.Stream x, System.Int32 length)
		{
			throw new System.Data.DataException();
		}

		public virtual void updateBinaryStream(System.String columnName, System.IO.Stream x, System.Int32 length)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateCharacterStream(System.String columnName, System.IO.StreamReader reader, System.Int32 length)
		{
			throw new System.Data.DataException();
		}
		
		public virtual void updateObject(System.String columnName, System.Object x, System.Int32 scale)
		{
			throw new System.Data.DataException();
		}

		public virtual void updateObject(System.String columnName, System.Object x)
		{
			throw new System.Data.DataException();
		}

		/// <summary>
		/// Row insertion, update, refresh and cancel are refused the same way, since the table
		/// holds a single fixed row.
		/// </summary>
		public virtual void insertRow()
		{
			throw new System.Data.DataException();
		}

		public virtual void updateRow()
		{
			throw new System.Data.DataException();
		}

		public virtual void refreshRow()
		{
			throw new System.Data.DataException();
		}

		public virtual void cancelRowUpdates()
		{
			throw new System.Data.DataException();
		}
		
		public virtual void moveToInsertRow()
		{
			throw new System.Data.DataException();
		}

		public virtual System.Object getObject(int i, Progress.Java.Util.Map map)
		{
			throw new System.Data.DataException();
		}

		/// <summary>
		/// Large-object and calendar-aware getters also throw, because the only column is an
		/// integer id.
		/// </summary>
		public virtual Progress.Common.Extra.Blob getBlob(int i)
		{
			throw new System.Data.DataException();
		}

		public virtual Progress.Common.Extra.Clob getClob(int i)
		{
			throw new System.Data.DataException();
		}
		
		public virtual System.Object getObject(System.String colName, Progress.Java.Util.Map map)
		{
			throw new System.Data.DataException();
		}

		public virtual Progress.Common.Extra.Blob getBlob(System.String colName)
		{
			throw new System.Data.DataException();
		}

		public virtual Progress.Common.Extra.Clob getClob(System.String colName)
		{
			throw new System.Data.DataException();
		}
		
		public virtual System.DateTime getDate(int columnIndex, System.Globalization.Calendar cal)
		{
			throw new System.Data.DataException();
		}
		
		public virtual System.DateTime getDate(System.String columnName, System.Globalization.Calendar cal)
		{
			throw new System.Data.DataException();
		}
	}
}
