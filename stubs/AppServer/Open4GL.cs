// Stand-in for the Open4GL request handling of the Progress AppServer, which can't be had here.
// Reads a request as Session and the input streamers (002) write it and writes the answer as
// OutputParamReader, ErrorMessageReader, SchemaFiller and OutputTableStreamer (002) read it:
// tables, each opened by a TABLE tag, of rows, each opened by a ROW tag and made of tagged
// columns (ColumnStreamer). Values are read and written with 002's own O4GLDataTable and ColumnStreamer.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Progress.Open4GL;
using Progress.Open4GL.DynamicAPI;
using StreamReader = Progress.Open4GL.DynamicAPI.StreamReader;

namespace AppServer
{
    public static class Open4GL
    {
        // answer kinds (OutputParamReader): 7 an ABL condition, 8 the outputs
        private const int ERROR_TAG = 7;
        private const int NORMAL_TAG = 8;
        // parameter types the stand-in reads and writes apart (Parameter)
        private const int CHARACTER = Parameter.PRO_CHARACTER;
        private const int INTEGER = Parameter.PRO_INTEGER;
        private const int MEMPTR = Parameter.PRO_MEMPTR;
        private const int TABLE = Parameter.PRO_TEMPTABLE;
        private const int TABLE_HANDLE = Parameter.PRO_TABLEHANDLE;
        private const int DATASET = Parameter.PRO_DATASET;
        private const int DATASET_HANDLE = Parameter.PRO_DATASETHANDLE;
        private const int LONGCHAR = Parameter.PRO_LONGCHAR;
        private const int INPUT = 1;
        private const int OUTPUT = 2;

        /// <summary>Runs one request and gives the bytes of its answer.</summary>
        public static byte[] Run(byte[] request, bool stopped, AgentSession session)
        {
            // a request the client stopped or abandoned before its end is not run
            if (stopped)
                return Condition(new AblCondition(AblCondition.STOP, 0, null), null);
            Call call = Read(request);
            try
            {
                // The procedure runs here as C# code, synchronously and in this process; the
                // AppServer itself runs the ABL procedure in one of its agents.
                session.Run(call);
                return Outputs(call);
            }
            catch (AblCondition condition)
            {
                // Only an AblCondition becomes an error answer here. Any other exception a
                // procedure throws leaves Run with no answer, whereas the AppServer answers an ABL
                // runtime error with an ERROR condition.
                return Condition(condition, call.ReturnValue);
            }
        }

        // A request is tables, each opened by a TABLE tag and two bytes (InputTableStreamer): the
        // request row, the parameter rows, the bytes of the large input parameters (LONGCHAR, MEMPTR),
        // the procedure list of a delete, one schema triplet per table parameter (and per table of a
        // dataset), then the rows of the input tables. A StreamReader reads the rows of a table and,
        // past its last row, the TABLE tag of the next one.
        private static Call Read(byte[] request)
        {
            MemoryStream input = new MemoryStream(request, 3, request.Length - 3);
            Call call = new Call();

            // the request row (RequestMetaData): procedure, flags, persistency mode, procId, numParam, numSchemas, unused
            StreamReader rq = new StreamReader(input);
            rq.GetNextRow();
            call.Procedure = (string)Value(CHARACTER, Column(rq));
            Column(rq);
            call.Mode = (int)Value(INTEGER, Column(rq));
            call.ProcId = (int)Value(INTEGER, Column(rq));
            rq.GetNextRow();

            // the parameter rows (ParameterMetaData): type, value, mode; an extent row: type, extent, values, mode
            StreamReader reader = new StreamReader(input);
            O4GLDataTable parameters = new O4GLDataTable(ParameterMetaData.metaData, reader);
            while (parameters.Read())
            {
                Param p = new Param();
                bool isExtent = reader.ColumnType == Tag.STREAM_TAG_EXTENT;
                p.Type = (int)parameters.getParamObject(1, INTEGER);
                int values = 1;
                if (isExtent)
                {
                    object[] extent = new object[(int)parameters.getParamObject(2, INTEGER)];
                    for (int i = 0; i < extent.Length; i++)
                        extent[i] = parameters.getParamObject(i + 3, p.Type);
                    p.Value = extent;
                    values = extent.Length + 1;
                }
                else if (!IsTable(p.Type))
                    p.Value = parameters.getParamObject(2, p.Type);
                p.Mode = (int)parameters.getParamObject(values + 2, INTEGER);
                call.Params.Add(p);
            }
            foreach (Param p in call.Params)
                if (p.Mode != OUTPUT && (p.Type == LONGCHAR || p.Type == MEMPTR))
                {
                    object[] extent = p.Value as object[];
                    for (int i = 0; extent != null && i < extent.Length; i++)
                        extent[i] = ReadLarge(input, extent[i]);
                    if (extent == null)
                        p.Value = ReadLarge(input, p.Value);
                }

            // the TABLE tag before the schemas; a delete's procedure list comes first
            input.Position += 3;
            if (Peek(input) == Tag.STREAM_TAG_ROW)
                while (new StreamReader(input).GetNextRow())
                {
                }

            // the schema triplets, then the rows of the input tables, in parameter order
            List<MetaDataBase> schemas = new List<MetaDataBase>();
            foreach (Param p in call.Params)
                schemas.Add(p.Type == TABLE || p.Type == TABLE_HANDLE ? (MetaDataBase)TableSchema(Triplet(input))
                          : p.Type == DATASET || p.Type == DATASET_HANDLE ? DataSetSchema(input) : null);
            for (int i = 0; i < call.Params.Count; i++)
            {
                Stream rows = call.Params[i].Mode == OUTPUT ? new MemoryStream() : input;
                if (schemas[i] is DataTableMetaData)
                    call.Params[i].Value = Fill((DataTableMetaData)schemas[i], rows);
                else if (schemas[i] is DataSetMetaData)
                    call.Params[i].Value = Fill((DataSetMetaData)schemas[i], rows);
            }
            return call;
        }

        private static bool IsTable(int type)
        {
            return type == TABLE || type == TABLE_HANDLE || type == DATASET || type == DATASET_HANDLE;
        }

        private static object[] Elements(Param p)
        {
            return p.Value as object[] ?? new object[] { p.Value };
        }

        private static int Peek(Stream input)
        {
            int b = input.ReadByte();
            if (b >= 0)
                input.Position--;
            return b;
        }

        // A LONGCHAR or MEMPTR value's row holds its length only (the LONGCHAR's in a string of as
        // many characters); its bytes follow the parameter rows.
        private static object ReadLarge(Stream input, object value)
        {
            Memptr memptr = value as Memptr;
            byte[] bytes = memptr != null ? memptr.Bytes : new byte[value == null ? 0 : ((string)value).Length];
            input.Read(bytes, 0, bytes.Length);
            return memptr != null || value == null ? value : Encoding.UTF8.GetString(bytes);
        }

        // One schema triplet (SchemaStreamer): 'R', its length in two bytes, its bytes.
        private static MemoryStream Triplet(Stream input)
        {
            input.ReadByte();
            byte[] triplet = new byte[(input.ReadByte() << 8) | input.ReadByte()];
            input.Read(triplet, 0, triplet.Length);
            MemoryStream stream = new MemoryStream(triplet);
            stream.Position = 3;    // past the TABLE tag: the ROW tag of the header row
            return stream;
        }

        // A table's triplet: its row (TableParamMetaSchema) and one row per field (FieldParamMetaSchema);
        // null for the one-byte triplet of a TABLE-HANDLE without a schema.
        private static DataTableMetaData TableSchema(MemoryStream triplet)
        {
            if (triplet.Length == 1)
                return null;
            O4GLDataTable table = new O4GLDataTable(TableParamMetaSchema.metaDataV2, new StreamReader(triplet));
            table.Read();
            int numFields = (int)table.getParamObject(4, INTEGER);
            DataTableMetaData schema = new DataTableMetaData(0, (string)table.getParamObject(6, CHARACTER), numFields,
                false, 0, null, null, null, null);
            table.Read();
            O4GLDataTable fields = new O4GLDataTable(FieldParamMetaSchema.metaDataV2, new StreamReader(triplet));
            for (int f = 1; f <= numFields && fields.Read(); f++)
            {
                // columns are read in their order: type, extent, name
                int type = (int)fields.getParamObject(1, INTEGER);
                int extent = (int?)fields.getParamObject(2, INTEGER) ?? 0;
                schema.setFieldDesc(f, (string)fields.getParamObject(3, CHARACTER), extent, type);
            }
            return schema;
        }

        // A dataset's triplet (its row and its relation rows), then one triplet per table.
        private static DataSetMetaData DataSetSchema(Stream input)
        {
            MemoryStream triplet = Triplet(input);
            if (triplet.Length == 1)
                return null;
            O4GLDataTable header = new O4GLDataTable(TableParamMetaSchema.dsMetaData, new StreamReader(triplet));
            header.Read();
            DataSetMetaData schema = new DataSetMetaData(0, (string)header.getParamObject(2, CHARACTER), 0, 0, null);
            int tables = (int)header.getParamObject(5, INTEGER);
            header.Read();
            O4GLDataTable relations = new O4GLDataTable(TableParamMetaSchema.dsRelationData, new StreamReader(triplet));
            while (relations.Read())
                schema.addDataRelation(new DataRelationMetaData((int)relations.getParamObject(1, INTEGER),
                    (int)relations.getParamObject(2, INTEGER), (int?)relations.getParamObject(3, INTEGER) ?? 0,
                    (int)relations.getParamObject(4, INTEGER), (string)relations.getParamObject(5, CHARACTER),
                    (string)relations.getParamObject(6, CHARACTER), null));
            for (int t = 0; t < tables; t++)
                schema.addDataTable(TableSchema(Triplet(input)));
            return schema;
        }

        // An input table's rows, read into a DataTable as the client reads an output table.
        private static DataTable Fill(DataTableMetaData schema, Stream rows)
        {
            if (Peek(rows) == Tag.STREAM_TAG_TABLE)
                rows.Position += 3;
            O4GLDataTable table = new O4GLDataTable(schema, new StreamReader(rows));
            table.FillColumns();
            table.FillMetaData(schema, false);
            table.FillSelf();
            return table.DataTable;
        }

        private static DataSet Fill(DataSetMetaData schema, Stream rows)
        {
            DataSet ds = new DataSet(schema.DataSetName);
            foreach (DataTableMetaDataIndicator table in schema.dtmdi)
                ds.Tables.Add(Fill((DataTableMetaData)table.GetMetaData(), rows));
            foreach (DataRelationMetaData r in schema.drmd)
            {
                DataTable parent = ds.Tables[r.ParentIx - 1], child = ds.Tables[r.ChildIx - 1];
                DataColumn[] parentColumns = new DataColumn[r.NumPairs], childColumns = new DataColumn[r.NumPairs];
                for (int i = 0; i < r.NumPairs; i++)
                {
                    parentColumns[i] = parent.Columns[r.GetPair(i + 1, 1)];
                    childColumns[i] = child.Columns[r.GetPair(i + 1, 2)];
                }
                ds.Relations.Add(r.Linkname, parentColumns, childColumns, false).Nested = r.Nested;
            }
            return ds;
        }

        // The next column's bytes; null for the unknown value.
        private static byte[] Column(StreamReader reader)
        {
            reader.GetNextColumn();
            if (reader.ColumnType == Tag.STREAM_TAG_UNKNOWN || reader.ColumnType == Tag.STREAM_TAG_RETNOCHNG)
                return null;
            byte[] bytes = new byte[reader.ColumnLength];
            reader.readColumn(bytes, 0, bytes.Length);
            return bytes;
        }

        private static object Value(int type, byte[] bytes)
        {
            if (bytes == null)
                return null;
            switch (type)
            {
                case CHARACTER:
                    return Encoding.UTF8.GetString(bytes);
                case INTEGER:
                    long n = bytes.Length == 0 ? 0 : (sbyte)bytes[0];
                    for (int i = 1; i < bytes.Length; i++)
                        n = (n << 8) | bytes[i];
                    return (int)n;
                default:
                    return bytes;
            }
        }

        // The outputs: a row of flags, a row of step count, a function's value, the RETURN-VALUE, one row per
        // parameter, then the bytes of the large outputs, the output tables (SchemaFiller, OutputTableStreamer)
        // and the procedure-id list.
        private static byte[] Outputs(Call call)
        {
            Answer answer = new Answer(NORMAL_TAG);
            answer.Param(INTEGER, 0);
            answer.Param(INTEGER, 0);
            if (call.Function != null)
                answer.Param(call.Function.Type, call.Function.Value);
            answer.Param(CHARACTER, call.ReturnValue, call.ReturnValue == null);
            bool large = false, tables = false;
            foreach (Param p in call.Params)
            {
                // an INPUT extent's row is an extent row too; the client keeps INPUT values as they were
                object value = p.Mode == INPUT && !(p.Value is object[]) || IsTable(p.Type) ? null : p.Value;
                if (value is object[])
                    answer.Extent(p.Type, (object[])value);
                else
                    answer.Param(p.Type, value);
                large |= p.Mode != INPUT && (p.Type == LONGCHAR || p.Type == MEMPTR);
                tables |= p.Mode != INPUT && IsTable(p.Type);
            }
            if (large)
            {
                answer.Tag(Tag.STREAM_TAG_TABLE, 0, 0);
                foreach (Param p in call.Params)
                    if (p.Mode != INPUT && (p.Type == LONGCHAR || p.Type == MEMPTR))
                        foreach (object value in Elements(p))
                            answer.Large(value);
            }
            if (tables)
            {
                // the schema header, each output table's schema, then each one's rows
                answer.Tag('R', 0, 0, Tag.STREAM_TAG_TABLE, 1, 0);
                for (int i = 0; i < call.Params.Count; i++)
                    if (call.Params[i].Mode != INPUT && IsTable(call.Params[i].Type))
                        answer.Schema(call.Params[i].Value, i + 1, call.Params[i].Mode);
                foreach (Param p in call.Params)
                    if (p.Mode != INPUT && IsTable(p.Type))
                        answer.Rows(p.Value);
            }
            else
                answer.Tag(Tag.STREAM_TAG_TABLE, 0, 0);   // the end of the parameters, or the TABLE tag after the large outputs
            // the procedure-id list (ProxyListReader): a RUN PERSISTENT's new procedure
            if (call.NewProcId != 0)
            {
                answer.Row();
                answer.Column(INTEGER, call.NewProcId);
            }
            return answer.End();
        }

        // An ABL condition: one row of ErrorMetaData (condition, error number, flags, unused, message, return string).
        private static byte[] Condition(AblCondition condition, string returnValue)
        {
            Answer answer = new Answer(ERROR_TAG);
            answer.Row();
            answer.Column(INTEGER, condition.Condition);
            answer.Column(INTEGER, condition.Number);
            answer.Column(INTEGER, 0);
            answer.Column(INTEGER, 0);
            answer.Column(CHARACTER, condition.Message);
            answer.Column(CHARACTER, returnValue, returnValue == null);
            return answer.End();
        }

        // The answer's stream, its columns written by 002's ColumnStreamer.
        private class Answer : InputTableStreamer
        {
            private readonly MemoryStream stream;

            // the stream version, two unused bytes, the answer kind, then the table is opened
            internal Answer(int kind) : this(new MemoryStream())
            {
                Tag(Versions.STREAM_PROTOCOL_VERSION, 0, 0, kind, Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_TABLE, 0, 0);
            }

            private Answer(MemoryStream stream) : base(stream)
            {
                this.stream = stream;
            }

            internal void Tag(params int[] bytes)
            {
                foreach (int b in bytes)
                    stream.WriteByte((byte)b);
            }

            internal void Row()
            {
                Tag(Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_ROW);
            }

            // a parameter row: its type, its value
            internal void Param(int type, object value, bool noValue = false)
            {
                Row();
                Column(INTEGER, type);
                Column(type, value, noValue);
            }

            // an extent parameter row: its type, its extent, its values
            internal void Extent(int type, object[] values)
            {
                Tag(Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_EXTENT);
                Column(INTEGER, type);
                Column(INTEGER, values.Length);
                foreach (object value in values)
                    Column(type, value);
            }

            // Unknown, no value (RETURN-VALUE not set), or the value as ColumnStreamer tags it.
            internal void Column(int type, object value, bool noValue = false)
            {
                if (value == null || value == System.DBNull.Value)
                    Tag(noValue ? Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_RETNOCHNG : Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_UNKNOWN);
                else
                    streamer.streamColumn(value, type);
            }

            // the bytes of a LONGCHAR or MEMPTR output, after the parameter rows
            internal void Large(object value)
            {
                byte[] bytes = value is string ? Encoding.UTF8.GetBytes((string)value) : value is Memptr ? ((Memptr)value).Bytes : new byte[0];
                stream.Write(bytes, 0, bytes.Length);
            }

            // a DataTable's or DataSet's schema as SchemaFiller reads it
            internal void Schema(object value, int paramNum, int mode)
            {
                DataSet ds = value as DataSet;
                if (ds == null)
                {
                    Schema(value as DataTable, paramNum, mode);
                    return;
                }
                DataSetMetaData schema = DataSetMetaData.getDataSetMetaData(ds, paramNum, mode, null);
                Row();
                foreach (object column in new object[] { "utf-8", ds.DataSetName, paramNum, mode, schema.TableCount, schema.NumRelations, 0, null, null, null })
                    Column(column is int ? INTEGER : CHARACTER, column);
                Tag(Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_TABLE, 0, 0);
                foreach (DataRelationMetaData r in schema.drmd)
                {
                    Row();
                    foreach (object column in new object[] { r.ChildIx, r.ParentIx, r.Flag, r.NumPairs, r.PairsList, r.Linkname, null })
                        Column(column is int ? INTEGER : CHARACTER, column);
                }
                if (schema.NumRelations > 0)
                    Tag(Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_TABLE, 0, 0);
                foreach (DataTable dt in ds.Tables)
                    Schema(dt, paramNum, mode);
            }

            private void Schema(DataTable dt, int paramNum, int mode)
            {
                DataTableMetaData schema = DataTableMetaData.getDataTableMetaData(dt, paramNum, mode, null);
                Row();
                foreach (object column in new object[] { 0, paramNum, mode, schema.FieldCount, "utf-8", dt.TableName, 0, 0, null, 0, null, null, null, null })
                    Column(column is int ? INTEGER : CHARACTER, column);
                Tag(Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_TABLE, 1, 2);
                for (int f = 1; f <= schema.FieldCount; f++)
                {
                    Row();
                    foreach (object column in new object[] { schema.getFieldProType(f), schema.getFieldExtent(f), schema.getFieldName(f), f + 1, f - 1, 0, null, null, 0, null, null })
                        Column(column is int ? INTEGER : CHARACTER, column);
                }
                Tag(Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_TABLE, 1, 2);
            }

            // the rows of a DataTable, or of each table of a DataSet, each table closed by a TABLE tag
            internal void Rows(object value)
            {
                DataSet ds = value as DataSet;
                foreach (DataTable dt in ds != null ? (IEnumerable<DataTable>)ds.Tables.Cast<DataTable>() : new[] { (DataTable)value })
                {
                    DataTableMetaData schema = DataTableMetaData.getDataTableMetaData(dt, 0, 0, null);
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                            continue;
                        Row();
                        for (int c = 1; c <= schema.getColumnCount(); c++)
                            Column(schema.getProColumnType(c), row[c - 1]);
                    }
                    Tag(Progress.Open4GL.DynamicAPI.Tag.STREAM_TAG_TABLE, 0, 0);
                }
            }

            // no closing tag: the end of the answer closes its last table
            internal byte[] End()
            {
                return stream.ToArray();
            }
        }
    }
}
