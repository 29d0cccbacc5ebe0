using System.Data;
using Progress.Java.SQL;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Base of the row sources the streamers read (requests, parameters,
    /// schema rows) and of the meta data classes that describe them: a
    /// forward-only row cursor (next/getValue) and the column description.
    /// Members a subclass does not support throw.
    /// </summary>
    public abstract class DataTableBase : IDataTableMetaData
    {
        public virtual bool next() { throw new DataException(); }
        public virtual bool wasNull() { throw new DataException(); }
        public virtual object getValue(int pos) { throw new DataException(); }
        public virtual string getString(int pos) { throw new DataException(); }
        public virtual int getInt(int pos) { throw new DataException(); }
        public virtual double getDouble(int pos) { throw new DataException(); }
        public virtual bool getBoolean(int pos) { throw new DataException(); }
        public virtual DataTableMetaData getMetaData() { throw new DataException(); }

        public virtual int getColumnCount() { throw new DataException(); }
        public virtual bool isCaseSensitive(int column) { throw new DataException(); }
        public virtual bool isSearchable(int column) { throw new DataException(); }
        public virtual bool isCurrency(int column) { throw new DataException(); }
        public virtual string getColumnName(int column) { throw new DataException(); }
        public virtual string getTableName(int column) { throw new DataException(); }
        public virtual int getColumnType(int column) { throw new DataException(); }
        public virtual string getColumnTypeName(int column) { throw new DataException(); }

        protected virtual void Dispose(bool disposing) { }
    }
}
