using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using AppServer;
using Progress.Open4GL;
using Progress.Open4GL.Proxy;
using Xunit;

namespace OpenEdge.Tests.OpenClient
{
    // Session-managed and session-free connections (Connection.SessionModel, SessionPool) and
    // sub-AppObjects, against the stand-in's session/connection.p (the connection's ID, whether it was
    // opened session-free, its persistent procedures).
    public class SessionTests : IClassFixture<AppServerFixture>
    {
        private readonly AppServerFixture server;

        public SessionTests(AppServerFixture server)
        {
            this.server = server;
        }

        private Connection Connection(int sessionModel)
        {
            return new Connection("AppServerDC://localhost:" + server.BrokerPort, "", "", "") { SessionModel = sessionModel };
        }

        private static object[] Info(OpenAppObject app)
        {
            return ProcedureTests.SessionInfo(pa => app.RunProc("session/connection.p", pa));
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void SessionModelConnectsSessionManagedOrSessionFree(int sessionModel, bool sessionFree)
        {
            Connection conn = Connection(sessionModel);
            var app = new OpenAppObject(conn, "selnorix");
            try
            {
                object[] first = Info(app), second = Info(app);
                Assert.Equal(sessionFree, first[1]);
                Assert.Equal(first[0], second[0]);      // the pool's session runs both
                Assert.Equal(1, app.SessionPool.maxBusy());      // one request at a time
            }
            finally
            {
                app.Dispose();
                conn.ReleaseConnection();
            }
        }

        // A sub-AppObject of a session-free pool holds one session for its requests; the pool
        // runs the others' requests on other sessions meanwhile.
        [Fact]
        public void SubAppObjectHoldsOneSessionOfASessionFreePool()
        {
            Connection conn = Connection(1);
            var app = new OpenAppObject(conn, "selnorix");
            SubAppObject sub = app.CreateSubAO();
            try
            {
                Func<object[]> subInfo = () => ProcedureTests.SessionInfo(pa => sub.runProcedure("session/connection.p", pa.ParamSet));
                object[] first = subInfo(), other = Info(app), again = subInfo();
                Assert.Equal(first[0], again[0]);
                Assert.NotEqual(first[0], other[0]);
            }
            finally
            {
                sub.Dispose();
                app.Dispose();
                conn.ReleaseConnection();
            }
        }

        // A persistent procedure of a session-free pool keeps the session it was created on.
        [Fact]
        public void PersistentProcedureOfASessionFreePoolKeepsItsSession()
        {
            Connection conn = Connection(1);
            var app = new OpenAppObject(conn, "selnorix");
            try
            {
                OpenProcObject po = ProcedureTests.Accumulator(app, 1);
                object[] other = Info(app);
                Assert.Equal(0, other[2]);          // not the procedure's session
                Assert.Equal(3, ProcedureTests.Add(po, 2));
                po.Dispose();
            }
            finally
            {
                app.Dispose();
                conn.ReleaseConnection();
            }
        }

        // Session-free AppObjects of one Connection share its pool; session-managed ones have their own.
        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void SessionFreeAppObjectsShareTheConnectionsPool(int sessionModel, bool shared)
        {
            Connection conn = Connection(sessionModel);
            var a = new OpenAppObject(conn, "selnorix");
            var b = new OpenAppObject(conn, "selnorix");
            try
            {
                Assert.Equal(shared, ReferenceEquals(a.SessionPool, b.SessionPool));
            }
            finally
            {
                a.Dispose();
                b.Dispose();
                conn.ReleaseConnection();
            }
        }

        // A session-free pool whose broker fails asks the NameServer again and tries the next broker.
        [Fact]
        public void SessionFreePoolTriesTheNextBrokerWhenOneFails()
        {
            int nameServerPort = AppServerFixture.FreePort();      // a TCP port that is free, for UDP, as the fixtures do
            NameServer.Listen(new[] { IPAddress.Loopback }, nameServerPort,
                new Dictionary<string, int[]> { { "selnorix", new[] { AppServerFixture.FreePort(), server.BrokerPort } } });
            var conn = new Connection("AppServer://localhost:" + nameServerPort + "/selnorix", "", "", "") { SessionModel = 1 };
            var app = new OpenAppObject(conn, "selnorix");
            try
            {
                Assert.Equal(true, Info(app)[1]);
            }
            finally
            {
                app.Dispose();
                conn.ReleaseConnection();
            }
        }
    }

    // Tracing to a file through RunTimeProperties (global: the test assembly runs one class at a time).
    public class TracingTests : IClassFixture<AppServerFixture>
    {
        private readonly AppServerFixture server;

        public TracingTests(AppServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void TracingWritesTheRuntimesTraceLinesToTheLogFile()
        {
            string log = Path.GetTempFileName();
            RunTimeProperties.LogfileName = log;
            RunTimeProperties.EnableTracing = true;
            try
            {
                using (var app = new OpenAppObject("AppServerDC://localhost:" + server.BrokerPort, "", "", "", "selnorix"))
                    ProcedureTests.SessionInfo(pa => app.RunProc("session/connection.p", pa));
            }
            finally
            {
                RunTimeProperties.EnableTracing = false;
                RunTimeProperties.LogfileName = "";
            }
            string trace = File.ReadAllText(log);
            File.Delete(log);
            Assert.Contains(Progress.Open4GL.DynamicAPI.Tracer.O4GLRT_VERSIONID, trace);
            Assert.Contains("CONNECT AppServerDC://localhost:" + server.BrokerPort, trace);
            Assert.Contains("RUN session/connection.p", trace);
        }
    }
}
