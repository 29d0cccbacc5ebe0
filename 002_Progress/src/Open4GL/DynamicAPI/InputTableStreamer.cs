using System.Collections;
using System.Data;
using System.IO;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Writes tables onto the request stream in the framing the stream
    /// readers read: a table is a TABLE tag with two bytes, followed by its
    /// rows; a row is a ROW tag followed by one tagged value per column
    /// (see ColumnStreamer).
    /// </summary>
    public class InputTableStreamer
    {
        internal Stream stream;
        protected internal ColumnStreamer streamer;
        private bool stopped;

        public InputTableStreamer(Stream s)
        {
            stream = s;
            streamer = new ColumnStreamer(s);
        }

        /// <summary>Stops streaming after the current row.</summary>
        public virtual void stop()
        {
            stopped = true;
        }

        /// <summary>Streams a table whose TABLE tag carries no version.</summary>
        internal void streamOut(DataTableBase rs, DataTableMetaData metaData)
        {
            streamTable(rs, metaData, 0, 0);
        }

        /// <summary>Streams a schema table; the TABLE tag carries 1 and the schema version.</summary>
        internal void streamResultSet(DataTableBase rs, DataTableMetaData metaData, int serverMajorVersion, int schemaVer)
        {
            streamTable(rs, metaData, 1, schemaVer);
        }

        /// <summary>Streams a schema table for servers before V10 (schema version 0).</summary>
        internal void streamSchemaResultSet(DataTableBase rs, DataTableMetaData metaData, int serverMajorVersion, int schemaVer)
        {
            streamTable(rs, metaData, 1, schemaVer);
        }

        /// <summary>Starts a block that is not a table (large parameters, schema triplets): a TABLE tag and 0, 0.</summary>
        internal void streamTableTag()
        {
            write(Tag.STREAM_TAG_TABLE, 0, 0);
        }

        private void streamTable(DataTableBase rs, DataTableMetaData metaData, int b1, int b2)
        {
            write(Tag.STREAM_TAG_TABLE, b1, b2);
            for (int row = 1; !stopped && rs.next(); row++)
                streamRow(rs, metaData, false, row);
        }

        /// <summary>Streams one row: ROW tag, then each column.</summary>
        protected internal virtual void streamRow(DataTableBase rs, DataTableMetaData metaData, bool unUsed, int rowNum)
        {
            write(Tag.STREAM_TAG_ROW);
            for (int i = 1; i <= metaData.numColumns; i++)
                streamer.streamColumn(rs.getValue(i), metaData.getProColumnType(i));
        }

        /// <summary>
        /// Streams the rows of every INPUT and INPUT-OUTPUT DataTable, and of
        /// every table of each such DataSet, in parameter order, one table
        /// after the other, with the column types of its schema.
        /// </summary>
        internal void streamOut(ParameterSet parms, ArrayList schemas, int serverMajorVersion)
        {
            int schemaIdx = 0;
            for (int i = 1; i <= parms.NumParams && !stopped; i++)
            {
                if (!parms.isDataTable(i) && !parms.isDataSet(i))
                    continue;
                MetaDataIndicator mdi = (MetaDataIndicator)schemas[schemaIdx++];
                if (!parms.isInput(i))
                    continue;
                if (parms.isDataTable(i))
                    streamDataTable((DataTable)parms.getValue(i), (DataTableMetaData)mdi.GetMetaData());
                else
                {
                    DataSet ds = (DataSet)parms.getValue(i);
                    DataSetMetaData dsmd = (DataSetMetaData)mdi.GetMetaData();
                    for (int t = 0; dsmd != null && t < dsmd.TableCount; t++)
                        streamDataTable(ds == null ? null : ds.Tables[t], (DataTableMetaData)dsmd.dtmdi[t].GetMetaData());
                }
            }
        }

        /// <summary>Streams the rows of a DataTable: deleted rows are left out, DBNull is unknown.</summary>
        private void streamDataTable(DataTable dt, DataTableMetaData metaData)
        {
            write(Tag.STREAM_TAG_TABLE, 0, 0);
            if (dt == null || metaData == null)
                return;
            foreach (DataRow row in dt.Rows)
            {
                if (stopped)
                    return;
                if (row.RowState == DataRowState.Deleted)
                    continue;
                write(Tag.STREAM_TAG_ROW);
                for (int c = 1; c <= metaData.numColumns; c++)
                    streamer.streamColumn(row[c - 1], metaData.getProColumnType(c));
            }
        }
    
        private void write(params int[] bytes)
        {
            try
            {
                foreach (int b in bytes)
                    stream.WriteByte((byte)b);
            }
            catch (IOException e)
            {
                ExceptionConverter.convertIOException(e);
            }
        }
    }
}
