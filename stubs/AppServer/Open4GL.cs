// Stand-in for the Open4GL request handling of the Progress AppServer, which can't be had here.
// Reads a request as Session and the input streamers (002) write it and writes the answer as
// OutputParamReader, ErrorMessageReader and StreamReader (002) read it: tables, each opened by a
// TABLE tag, of rows, each opened by a ROW tag and made of tagged columns (ColumnStreamer).
using System.IO;
using System.Linq;
using System.Text;
using Progress.Open4GL.DynamicAPI;
using StreamReader = Progress.Open4GL.DynamicAPI.StreamReader;

namespace AppServer
{
    public static class Open4GL
    {
        // answer kinds (OutputParamReader): 7 an ABL condition, 8 the outputs
        private const int ERROR_TAG = 7;
        private const int NORMAL_TAG = 8;
        // parameter types the stand-in's procedures use (Parameter)
        private const int CHARACTER = 1;
        private const int INTEGER = 4;
        private const int INPUT = 1;

        /// <summary>Runs one request and gives the bytes of its answer.</summary>
        public static byte[] Run(byte[] request, bool stopped)
        {
            // a request the client stopped or abandoned before its end is not run
            if (stopped)
                return Condition(new AblCondition(AblCondition.STOP, 0, null), null);
            Call call = Read(request);
            try
            {
                Procedures.Run(call);
                return Outputs(call);
            }
            catch (AblCondition condition)
            {
                return Condition(condition, call.ReturnValue);
            }
        }

        // A request is tables, each opened by a TABLE tag and two bytes (InputTableStreamer): the
        // request row, the parameter rows, then (not used by the stand-in's procedures) large
        // parameters, the procedure list, schemas and input tables. A StreamReader reads the
        // rows of a table and, past its last row, the TABLE tag of the next one.
        private static Call Read(byte[] request)
        {
            MemoryStream input = new MemoryStream(request, 3, request.Length - 3);
            Call call = new Call();

            // the request row (RequestMetaData): procedure, flags, persistency mode, procId, numParam, numSchemas, unused
            StreamReader rq = new StreamReader(input);
            rq.GetNextRow();
            call.Procedure = (string)Value(CHARACTER, Column(rq));
            rq.GetNextRow();

            // the parameter rows (ParameterMetaData): type, value, mode
            StreamReader parameters = new StreamReader(input);
            while (parameters.GetNextRow())
            {
                Param p = new Param();
                p.Type = (int)Value(INTEGER, Column(parameters));
                p.Value = Value(p.Type, Column(parameters));
                p.Mode = (int)Value(INTEGER, Column(parameters));
                call.Params.Add(p);
            }
            return call;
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

        // The outputs: a row of flags, a row of step count, the RETURN-VALUE, then one row per parameter.
        private static byte[] Outputs(Call call)
        {
            Answer answer = new Answer(NORMAL_TAG);
            answer.Param(INTEGER, 0);
            answer.Param(INTEGER, 0);
            answer.Param(CHARACTER, call.ReturnValue, call.ReturnValue == null);
            foreach (Param p in call.Params)
                answer.Param(p.Type, p.Mode == INPUT ? null : p.Value);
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

        private class Answer
        {
            private readonly MemoryStream stream = new MemoryStream();

            // the stream version, two unused bytes, the answer kind, then the table is opened
            internal Answer(int kind)
            {
                stream.Write(new byte[] { Versions.STREAM_PROTOCOL_VERSION, 0, 0, (byte)kind, Tag.STREAM_TAG_TABLE, 0, 0 }, 0, 7);
            }

            internal void Row()
            {
                stream.WriteByte(Tag.STREAM_TAG_ROW);
            }

            // a parameter row: its type, its value
            internal void Param(int type, object value, bool noValue = false)
            {
                Row();
                Column(INTEGER, type);
                Column(type, value, noValue);
            }

            // Unknown, no value (RETURN-VALUE not set), empty, or the value's bytes with their length.
            internal void Column(int type, object value, bool noValue = false)
            {
                if (value == null)
                {
                    stream.WriteByte((byte)(noValue ? Tag.STREAM_TAG_RETNOCHNG : Tag.STREAM_TAG_UNKNOWN));
                    return;
                }
                byte[] bytes;
                switch (type)
                {
                    case CHARACTER:
                        bytes = Encoding.UTF8.GetBytes((string)value);
                        break;
                    case INTEGER:
                        // big-endian two's complement in as few bytes as hold the sign; 0 in none
                        int n = (int)value, skip = 0;
                        bytes = new byte[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n };
                        while (skip < 3 && (bytes[skip] == 0 && bytes[skip + 1] < 0x80 || bytes[skip] == 0xFF && bytes[skip + 1] >= 0x80))
                            skip++;
                        bytes = n == 0 ? new byte[0] : bytes.Skip(skip).ToArray();
                        break;
                    default:
                        bytes = (byte[])value;
                        break;
                }
                if (bytes.Length == 0)
                {
                    stream.WriteByte(Tag.STREAM_TAG_0FLD);
                    return;
                }
                stream.WriteByte(Tag.STREAM_TAG_2BYTELEN);
                stream.WriteByte((byte)(bytes.Length >> 8));
                stream.WriteByte((byte)bytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }

            // no closing tag: the end of the answer closes its last table
            internal byte[] End()
            {
                return stream.ToArray();
            }
        }
    }
}
