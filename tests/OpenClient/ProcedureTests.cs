/*
 * Checks persistent-procedure behaviour and ABL condition mapping over a live connection to the
 * broker AppServerFixture supplies. Accumulator starts persist/accumulator.p persistently from a
 * starting value through CreatePO; Add and Total then call its internal procedure and function on
 * the returned OpenProcObject. SessionInfo reads the three outputs of session/connection.p through
 * whatever run callback it is given. Each test opens its connection with Connect inside a using
 * block, so it is disposed even when an assertion fails, and disposes its procedure objects
 * explicitly inside that block.
 */
using System;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.Proxy;
using Xunit;

namespace OpenEdge.Tests.OpenClient
{
    // Persistent procedures (CreatePO, internal procedures, functions, release) and the
    // ABL conditions a procedure raises, against the stand-in's persist/accumulator.p and errors/raise.p.
    public class ProcedureTests : IClassFixture<AppServerFixture>
    {
        private const int IN = Progress.Open4GL.DynamicAPI.ParameterSet.INPUT, OUT = Progress.Open4GL.DynamicAPI.ParameterSet.OUTPUT,
            INTEGER = Parameter.PRO_INTEGER;
        private readonly AppServerFixture server;

        public ProcedureTests(AppServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Returns a new connection each call; the caller owns it and must dispose it.
        /// </summary>
        private OpenAppObject Connect()
        {
            return new OpenAppObject("AppServerDC://localhost:" + server.BrokerPort, "", "", "", "selnorix");
        }

        internal static OpenProcObject Accumulator(OpenAppObject app, int start)
        {
            var pa = new ParamArray(1);
            pa.AddInteger(0, start, IN);
            // The starting value is the only run parameter; the returned object addresses this
            // procedure instance for later calls.
            return app.CreatePO("persist/accumulator.p", pa);
        }

        // internal procedure add (INPUT n, OUTPUT total)
        internal static int Add(OpenProcObject po, int n)
        {
            var pa = new ParamArray(2);
            pa.AddInteger(0, n, IN);
            // The 0 only gives the OUT slot its integer type; the procedure's total replaces it.
            pa.AddInteger(1, 0, OUT);
            po.RunProc("add", pa);
            return (int)pa.GetOutputParameter(1);
        }

        // function total RETURNS INTEGER
        private static object Total(OpenProcObject po)
        {
            var pa = new ParamArray(0);
            // No parameters, only an integer return type, so the function's result is read from
            // ReturnValue rather than an output slot.
            pa.ReturnType = INTEGER;
            po.RunProc("total", pa);
            return pa.ReturnValue;
        }

        // session/connection.p: the connection's ID, whether it is session-free, its persistent procedures
        internal static object[] SessionInfo(Action<ParamArray> run)
        {
            var pa = new ParamArray(3);
            pa.AddCharacter(0, null, OUT);
            pa.AddLogical(1, false, OUT);
            pa.AddInteger(2, 0, OUT);
            // The callback decides which object runs session/connection.p; the tests here pass
            // app.RunProc.
            run(pa);
            // Order is fixed: connection ID, session-free flag, number of persistent procedures;
            // callers index into it, as [2] below.
            return new[] { pa.GetOutputParameter(0), pa.GetOutputParameter(1), pa.GetOutputParameter(2) };
        }

        private static string Raise(OpenAppObject app, string condition, string text)
        {
            var pa = new ParamArray(2);
            pa.AddCharacter(0, condition, IN);
            pa.AddCharacter(1, text, IN);
            app.RunProc("errors/raise.p", pa);
            // Only a run without a condition reaches this line, and the tests read the RETURN text
            // from it.
            return pa.ProcReturnString;
        }

        [Fact]
        public void PersistentProcedureKeepsItsStateUntilReleased()
        {
            using (OpenAppObject app = Connect())
            {
                OpenProcObject po = Accumulator(app, 10);
                // 10 + 5 = 15, then 15 + 7 = 22, so the procedure keeps its running total between
                // calls.
                Assert.Equal(15, Add(po, 5));
                Assert.Equal(22, Add(po, 7));
                Assert.Equal(22, Total(po));
                // While po is alive the session reports one persistent procedure, and after
                // Dispose it reports none.
                Assert.Equal(1, SessionInfo(pa => app.RunProc("session/connection.p", pa))[2]);

                po.Dispose();
                Assert.Equal(0, SessionInfo(pa => app.RunProc("session/connection.p", pa))[2]);
                // A released procedure object can no longer run, and the client raises
                // Open4GLException.
                Assert.Throws<Open4GLException>(() => Add(po, 1));
            }
        }

        [Fact]
        public void ErrorStopAndQuitComeBackAsTheirExceptions()
        {
            using (OpenAppObject app = Connect())
            {
                var error = Assert.Throws<RunTime4GLErrorException>(() => Raise(app, "ERROR", "no credit for 1002"));
                Assert.Contains("no credit for 1002", error.Message);
                // The ERROR text reaches the exception's message and also its ProcReturnString.
                Assert.Equal("no credit for 1002", error.ProcReturnString);
                var stop = Assert.Throws<RunTime4GLStopException>(() => Raise(app, "STOP", "lock wait on 1002"));
                Assert.Contains("lock wait on 1002", stop.Message);
                Assert.Throws<RunTime4GLQuitException>(() => Raise(app, "QUIT", ""));
                // the session runs on after each condition
                Assert.Equal("done", Raise(app, "none", "done"));
            }
        }

        // Each persistent procedure of a session is addressed by its own procId.
        [Fact]
        public void PersistentProceduresOfOneSessionKeepApartStates()
        {
            using (OpenAppObject app = Connect())
            {
                // Separate instances: a starts at 0 and b at 100.
                OpenProcObject a = Accumulator(app, 0), b = Accumulator(app, 100);
                Assert.Equal(1, Add(a, 1));
                Assert.Equal(101, Add(b, 1));
                Assert.Equal(3, Add(a, 2));
                a.Dispose();
                // a gives 1 and then 3, b gives 101 and then 103, and disposing a leaves b's total
                // intact.
                Assert.Equal(103, Add(b, 2));
                b.Dispose();
            }
        }

        // A singleton procedure keeps its state for the session; a single-run one starts afresh on each call.
        [Theory]
        [InlineData(ProcedureType.Singleton, 3, 3)]
        [InlineData(ProcedureType.SingleRun, 2, 0)]
        public void SingletonAndSingleRunProceduresRunWithoutRunPersistent(ProcedureType type, int second, int total)
        {
            using (OpenAppObject app = Connect())
            {
                // No start parameter is passed, so the first Add of 1 returning 1 shows the total
                // begins at 0.
                OpenProcObject po = app.CreatePO("persist/accumulator.p", type);
                Assert.Equal(1, Add(po, 1));
                // A singleton keeps 1 and reaches 1 + 2 = 3; a single-run one starts over and
                // returns 2, and its Total then reads a fresh 0.
                Assert.Equal(second, Add(po, 2));
                Assert.Equal(total, Total(po));
                po.Dispose();
            }
        }

        [Fact]
        public void UnknownInternalProcedureRaisesA4GLErrorAndLeavesTheProcedureUsable()
        {
            using (OpenAppObject app = Connect())
            {
                OpenProcObject po = Accumulator(app, 5);
                // An unknown internal procedure raises an ABL error whose message names it.
                var e = Assert.Throws<RunTime4GLErrorException>(() => po.RunProc("subtract", new ParamArray(0)));
                Assert.Contains("subtract", e.Message);
                // 5 + 1 = 6 shows the failed call left the procedure's state and handle usable.
                Assert.Equal(6, Add(po, 1));
                po.Dispose();
            }
        }
    }
}
