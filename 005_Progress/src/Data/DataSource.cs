using System.Data;

namespace Progress.Data
{
    /// <summary>The binding source of one buffer: its rows and what may be done with them.</summary>
    public class DataSource
    {
        internal string _bufferName;
        internal string _tableName;
        private DataTable _table;

        public DataSource(string bufferName, DataTable table)
        {
            _bufferName = bufferName;
            _tableName = table.TableName;
            _table = table;
            AllowEdit = AllowNew = AllowRemove = true;
        }

        public bool AllowEdit { get; set; }
        public bool AllowNew { get; set; }
        public bool AllowRemove { get; set; }

        public int Count
        {
            get { return _table.Rows.Count; }
        }

        /// <summary>The current row.</summary>
        public int Position { get; set; }

        /// <summary>The values of the current row, as being input.</summary>
        public DataRow InputValue
        {
            get { return _table.Rows[Position]; }
        }
    }
}
