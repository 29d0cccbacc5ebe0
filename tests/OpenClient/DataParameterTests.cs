/*
 * Drives OpenAppObject.RunProc against a running AppServer broker whose port comes from the shared
 * AppServerFixture, sending scalar, temp-table and ProDataSet parameters to the procedures under
 * data/ and checking what comes back. Each test fills a ParamArray by position with a mode, runs
 * one procedure, then reads outputs by index through GetOutputParameter and the procedure's RETURN
 * string through ProcReturnString. Scalar and S fold each scalar type's adder, inputs and expected
 * transformation into one untyped record so a single loop can drive every type. Meta and LinesMeta
 * build the temp-table schema a caller declares for a table parameter.
 */
using System;
using System.Data;
using System.Linq;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.Proxy;
using Xunit;

namespace OpenEdge.Tests.OpenClient
{
    // OpenAppObject.RunProc with scalar, temp-table and ProDataSet parameters,
    // against the stand-in's data/*.p procedures.
    public class DataParameterTests : IClassFixture<AppServerFixture>
    {
        /// <summary>
        /// Short names for the ParameterSet mode values passed as the last argument to every Add
        /// call.
        /// </summary>
        private const int IN = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT, OUT = Progress.Open4GL.DynamicAPI.ParameterSet.OUTPUT,
            INOUT = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT_OUTPUT;
        /// <summary>
        /// xUnit creates one fixture per test class and passes it to each test instance, so all
        /// tests here reach the same broker port.
        /// </summary>
        private readonly AppServerFixture server;

        public DataParameterTests(AppServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Each call opens a fresh connection; the finally disposes it even when RunProc throws, so
        /// a failing test does not leave a connection open.
        /// </summary>
        private void Run(string procedure, ParamArray parameters)
        {
            var app = new OpenAppObject("AppServerDC://localhost:" + server.BrokerPort, "", "", "", "selnorix");
            try
            {
                app.RunProc(procedure, parameters);
            }
            finally
            {
                app.Dispose();
            }
        }

        // One scalar type: how to add it, an INPUT value, an INPUT-OUTPUT value, and f (data/echo-scalars.p).
        private class Scalar
        {
            public int Type;
            /// <summary>
            /// Called with (parameters, position, value, mode); the value is untyped and cast back
            /// inside the wrapper S builds.
            /// </summary>
            public Action<ParamArray, int, object, int> Add;
            public object In, InOut;
            /// <summary>
            /// The change data/echo-scalars.p is expected to apply to an INPUT or INPUT-OUTPUT
            /// value, used to compute the expected output.
            /// </summary>
            public Func<object, object> F;
            /// <summary>
            /// Turns a value into something Assert.Equal compares by content, such as a hex string
            /// of bytes or a handle's Long; identity by default.
            /// </summary>
            public Func<object, object> Show = v => v;
        }

        /// <summary>
        /// Wraps typed lambdas as object lambdas by casting. For S&lt;int&gt;(4, …, −70000, 127, v
        /// =&gt; v + 1) the expected OUTPUT is −69999 and the INPUT-OUTPUT result is 128. A given
        /// show is guarded so a null output stays null instead of failing the cast.
        /// </summary>
        private static Scalar S<T>(int type, Action<ParamArray, int, T, int> add, T input, T inOut, Func<T, object> f, Func<T, object> show = null)
        {
            return new Scalar { Type = type, Add = (pa, i, v, m) => add(pa, i, (T)v, m), In = input, InOut = inOut,
                F = v => f((T)v), Show = show == null ? (Func<object, object>)(v => v) : v => v == null ? null : show((T)v) };
        }

        [Fact]
        public void RunProcStreamsEveryScalarTypeInOutAndInOut()
        {
            var when = new DateTime(2024, 2, 28, 13, 45, 30, 250);
            // BitConverter renders bytes as hyphen-separated hex, so { 1, 2, 3 } becomes
            // "01-02-03".
            Func<byte[], object> bytes = b => BitConverter.ToString(b);
            // The first argument of each entry is the type code expected back in ProcReturnString;
            // the integer-array entry shares 4 with the plain integer.
            Scalar[] scalars =
            {
                S<string>(1, (pa, i, v, m) => pa.AddCharacter(i, v, m), "abc", "Zürich", v => v.ToUpperInvariant()),
                S<int>(4, (pa, i, v, m) => pa.AddInteger(i, v, m), -70000, 127, v => v + 1),
                S<long>(41, (pa, i, v, m) => pa.AddInt64(i, v, m), 1L << 40, -5, v => v + 1),
                S<decimal>(5, (pa, i, v, m) => pa.AddDecimal(i, v, m), 12.345m, -0.5m, v => v * 2),
                S<bool>(3, (pa, i, v, m) => pa.AddLogical(i, v, m), true, false, v => !v),
                S<DateTime>(2, (pa, i, v, m) => pa.AddDate(i, v, m), when.Date, new DateTime(1950, 5, 2), v => v.AddDays(1)),
                S<DateTime>(34, (pa, i, v, m) => pa.AddDatetime(i, v, m), when, when.AddYears(-80), v => v.AddHours(1)),
                S<DateTime>(40, (pa, i, v, m) => pa.AddDatetimeTZ(i, v, m), when, when.AddMonths(5), v => v.AddHours(1)),
                S<string>(39, (pa, i, v, m) => pa.AddLongChar(i, v, m), new string('x', 9000) + "é", "long", v => new string(v.Reverse().ToArray())),
                S<Memptr>(11, (pa, i, v, m) => pa.AddMemptr(i, v, m), new Memptr(new byte[] { 1, 2, 3 }), new Memptr(new byte[] { 9, 8 }),
                    v => new Memptr(v.Bytes.Reverse().ToArray()), v => bytes(v.Bytes)),
                S<byte[]>(8, (pa, i, v, m) => pa.AddRaw(i, v, m), new byte[] { 0, 255 }, new byte[] { 7 }, v => v.Reverse().ToArray(), v => bytes(v)),
                S<Rowid>(13, (pa, i, v, m) => pa.AddRowid(i, v, m), new Rowid(new byte[] { 0, 0, 1, 2 }), new Rowid(new byte[] { 5, 6 }),
                    v => new Rowid(v.Bytes.Reverse().ToArray()), v => bytes(v.Bytes)),
                S<long>(7, (pa, i, v, m) => pa.AddRecid(i, v, m), 4711, 0, v => v + 1),
                S<Handle>(10, (pa, i, v, m) => pa.AddHandle(i, v, m), new Handle(1000), new Handle(-3), v => new Handle(v.Long + 1), v => v.Long),
                S<COMHandle>(14, (pa, i, v, m) => pa.AddCOMHandle(i, v, m), new COMHandle(77), new COMHandle(1L << 33), v => new COMHandle(v.Long + 1), v => v.Long),
                S<int[]>(4, (pa, i, v, m) => pa.AddIntegerArray(i, v, m, 3), new[] { 1, -2, 300 }, new[] { 0, 0, 9 }, v => v.Select(x => x + 1).ToArray()),
            };
            // Three slots per scalar: IN at 3s, OUT at 3s + 1, INOUT at 3s + 2; sixteen scalars
            // give 48 parameters.
            var parameters = new ParamArray(scalars.Length * 3);
            for (int s = 0; s < scalars.Length; s++)
            {
                scalars[s].Add(parameters, 3 * s, scalars[s].In, IN);
                // Value types get their input as a typed placeholder because unboxing null inside
                // the wrapper's (T) cast would throw; reference types get null.
                scalars[s].Add(parameters, 3 * s + 1, scalars[s].In is ValueType ? scalars[s].In : null, OUT);
                scalars[s].Add(parameters, 3 * s + 2, scalars[s].InOut, INOUT);
            }

            // expected before the run: the client hands an INPUT-OUTPUT MEMPTR's bytes over to the request
            var expected = scalars.SelectMany(x => new[] { x.Show(x.F(x.In)), x.Show(x.F(x.InOut)) }).ToArray();

            Run("data/echo-scalars.p", parameters);

            for (int s = 0; s < scalars.Length; s++)
            {
                // The OUT slot must hold F of the INPUT value, for example "abc" coming back as
                // "ABC".
                Assert.Equal(expected[2 * s], scalars[s].Show(parameters.GetOutputParameter(3 * s + 1)));
                // The INOUT slot must hold F of its own sent value, for example false coming back
                // as true.
                Assert.Equal(expected[2 * s + 1], scalars[s].Show(parameters.GetOutputParameter(3 * s + 2)));
            }
            // The RETURN string lists type:mode for every slot in order, with suffixes 1, 2 and 4
            // for the IN, OUT and INOUT slots, so it begins "1:1,1:2,1:4,4:1".
            Assert.Equal(string.Join(",", scalars.SelectMany(x => new[] { x.Type + ":1", x.Type + ":2", x.Type + ":4" })), parameters.ProcReturnString);
        }

        // A temp-table's metadata as a generated proxy declares it: (name, ABL type) per field.
        private static TempTableMetaData Meta(string table, params object[] fields)
        {
            // The field count is half the argument count, since each field takes a name and a type
            // code.
            var meta = new TempTableMetaData(table, null, fields.Length / 2, false, 0, null, null, null);
            for (int f = 0; f < fields.Length; f += 2)
                meta.MetaData.setFieldDesc(f / 2 + 1, (string)fields[f], 0, (int)fields[f + 1]);
            return meta;
        }

        /// <summary>
        /// Two orders with two lines each. Grouped by item, apple sums to qty 5 and amount 2 × 1.5
        /// + 3 × 1.5 = 7.5, and pear to 1 and 3; plum has qty 0 and does not appear in the results
        /// the tests expect.
        /// </summary>
        private static ProDataTable Lines()
        {
            var lines = new ProDataTable("ttLine");
            lines.Columns.Add("onum", typeof(int));
            lines.Columns.Add("item", typeof(string));
            lines.Columns.Add("qty", typeof(int));
            lines.Columns.Add("price", typeof(decimal));
            lines.Rows.Add(1, "apple", 2, 1.5m);
            lines.Rows.Add(1, "pear", 1, 3m);
            lines.Rows.Add(2, "apple", 3, 1.5m);
            lines.Rows.Add(2, "plum", 0, 9m);
            return lines;
        }

        private static TempTableMetaData LinesMeta()
        {
            // Uses the same codes the scalar test pairs with AddInteger, AddCharacter and
            // AddDecimal, matching the int, string, int and decimal columns of Lines.
            return Meta("ttLine", "onum", 4, "item", 1, "qty", 4, "price", 5);
        }

        [Fact]
        public void TempTableGoesInAndAComputedTableComesBackWithItsSchema()
        {
            var parameters = new ParamArray(2);
            parameters.AddTable(0, Lines(), IN, LinesMeta());
            // A table handle with null metadata declares no schema, so the returned table carries
            // whatever the procedure defines.
            parameters.AddTableHandle(1, null, OUT, null);

            Run("data/sum-lines.p", parameters);

            var totals = (DataTable)parameters.GetOutputParameter(1);
            Assert.Equal("ttTotal", totals.TableName);
            // Names and CLR types of the columns come from the server's schema, none of them
            // declared by the caller.
            Assert.Equal(new[] { "item:String", "qty:Int32", "amount:Decimal" },
                totals.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + c.DataType.Name));
            Assert.Equal(new[] { "apple 5 7.5", "pear 1 3" },
                totals.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + ((decimal)r[2]).ToString("0.##")));
            Assert.Equal("4", parameters.ProcReturnString);
        }

        [Fact]
        public void ProDataSetGoesInWithItsRelationAndComesBackComputed()
        {
            var orders = new ProDataSet("dsOrder");
            DataTable order = orders.Tables.Add("ttOrder");
            order.Columns.Add("onum", typeof(int));
            order.Columns.Add("total", typeof(decimal));
            order.Rows.Add(1, 0m);
            order.Rows.Add(2, 0m);
            DataTable lines = Lines();
            orders.Tables.Add(lines);
            // The relation joins ttOrder.onum to ttLine.onum and is nested, which the result is
            // expected to keep.
            orders.Relations.Add("OrderLine", order.Columns["onum"], lines.Columns["onum"]).Nested = true;
            var meta = new ProDataSetMetaData("dsOrder", null);
            meta.AddDataTable(Meta("ttOrder", "onum", 4, "total", 5));
            meta.AddDataTable(LinesMeta());
            // Names the relation and its key pair "onum,onum", matching the DataRelation above.
            meta.AddDataRelation(new ProDataRelationMetaData("OrderLine", 0, 1, 1, "onum,onum"));
            var parameters = new ParamArray(2);
            parameters.AddDataset(0, orders, IN, meta);
            // As with the table handle, the output dataset is declared without metadata and takes
            // its shape from the reply.
            parameters.AddDatasetHandle(1, null, OUT, null);

            Run("data/order-totals.p", parameters);

            var result = (DataSet)parameters.GetOutputParameter(1);
            Assert.Equal("dsOrder", result.DataSetName);
            DataRelation relation = result.Relations["OrderLine"];
            Assert.Equal("ttOrder", relation.ParentTable.TableName);
            Assert.Equal("ttLine", relation.ChildTable.TableName);
            Assert.True(relation.Nested);
            // Totals: order 1 is 2 × 1.5 + 1 × 3 = 6 with apple and pear, order 2 is 3 × 1.5 + 0 ×
            // 9 = 4.5 with only apple, since the zero-quantity plum line is not among the returned
            // child rows.
            Assert.Equal(new[] { "1:6:apple,pear", "2:4.5:apple" }, relation.ParentTable.Rows.Cast<DataRow>().Select(r =>
                r["onum"] + ":" + ((decimal)r["total"]).ToString("0.##") + ":" + string.Join(",", r.GetChildRows(relation).Select(l => l["item"]))));
            Assert.Equal("2", parameters.ProcReturnString);
        }

        // An output that disagrees with what the caller declared raises its exception; the rest of
        // the answer is dropped and the connection runs the next request.
        [Fact]
        public void OutputDisagreeingWithItsDeclarationRaisesAndTheConnectionGoesOn()
        {
            // One connection is kept open here, since the point is that it still serves a request
            // after two failed ones.
            var app = new OpenAppObject("AppServerDC://localhost:" + server.BrokerPort, "", "", "", "selnorix");
            try
            {
                var table = new ParamArray(2);
                table.AddTable(0, Lines(), IN, LinesMeta());
                // The declared qty uses the decimal code while the procedure returns qty as an
                // integer column, so the schema check fails.
                table.AddTable(1, null, OUT, Meta("ttTotal", "item", 1, "qty", 5, "amount", 5));
                var e = Assert.Throws<SchemaValidationException>(() => app.RunProc("data/sum-lines.p", table));
                Assert.Contains("data/sum-lines.p", e.Message);

                var extent = new ParamArray(2);
                extent.AddIntegerArray(0, new[] { 1, 2, 3 }, IN, 3);
                // The output is declared with extent 2 while the input carries three elements, and
                // this mismatch raises a SystemErrorException.
                extent.AddIntegerArray(1, (int[])null, OUT, 2);
                Assert.Throws<SystemErrorException>(() => app.RunProc("data/echo-scalars.p", extent));

                var next = new ParamArray(2);
                next.AddCharacter(0, "still", IN);
                next.AddCharacter(1, null, OUT);
                // The third request on the same connection succeeds, and the procedure upper-cases
                // "still" as in the scalar test.
                app.RunProc("data/echo-scalars.p", next);
                Assert.Equal("STILL", next.GetOutputParameter(1));
            }
            finally
            {
                app.Dispose();
            }
        }

        // The unknown value goes in (a Nullable, an empty holder, an extent element) and comes back unknown.
        [Fact]
        public void UnknownValuesGoInAndComeBackUnknown()
        {
            var parameters = new ParamArray(6);
            // A null Nullable is sent as the unknown value.
            parameters.AddInteger(0, (int?)null, IN);
            parameters.AddInteger(1, (int?)null, OUT);
            // An empty DateHolder is sent as an unknown date.
            parameters.AddDate(2, new DateHolder(), IN);
            parameters.AddDate(3, new DateHolder(), OUT);
            parameters.AddDecimalArray(4, new decimal?[] { 1.5m, null }, IN, 2);
            parameters.AddDecimalArray(5, new decimal?[2], OUT, 2);

            Run("data/echo-scalars.p", parameters);

            Assert.Null(parameters.GetOutputParameter(1));
            Assert.Null(parameters.GetOutputParameter(3));
            // 1.5 is doubled to 3, while the unknown element stays null.
            Assert.Equal(new decimal?[] { 3m, null }, (decimal?[])parameters.GetOutputParameter(5));
        }
    }
}
