using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.Proxy;
using Xunit;

// The stand-ins take free ports and RunTimeProperties is global: one test class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OpenEdge.Tests.OpenClient
{
    // The stand-in AppServer (stubs/AppServer) on free loopback ports, as a child process under mono.
    public class AppServerFixture : IDisposable
    {
        public readonly int BrokerPort, NameServerPort;
        private readonly Process process;

        public AppServerFixture()
        {
            BrokerPort = FreePort();
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                NameServerPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            // Options is a virtual call from this constructor, so an override sees only fields its
            // class set by initializers, not by its own constructor body.
            process = Start(BrokerPort + " " + NameServerPort + Options);
        }

        // more of the stand-in's options (its other ports, its certificate), for a fixture that adds them
        protected virtual string Options => "";

        public static Process Start(string arguments)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe") + "\" "
                + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            var process = Process.Start(psi);
            process.StandardOutput.ReadLine();      // it says so once it listens
            return process;
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free port, which is read and then released, so it
        /// is only likely to stay free until someone binds it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public virtual void Dispose()
        {
            // connections the tests left to their finalizers disconnect while the stand-in still answers
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // WaitForExit ensures the process has ended, whether killed here or already gone,
            // before its handle is released.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }

    // The selnorix proxy runs pat/p-getcaritapatient.p on the stand-in,
    // directly and through its NameServer.
    public class SelnorixTests : IClassFixture<AppServerFixture>
    {
        private readonly AppServerFixture server;

        public SelnorixTests(AppServerFixture server)
        {
            this.server = server;
        }

        private string[] GetPatient(string url, string persNr)
        {
            var o = new string[9];
            var app = new selnorix(url, "op1", "secret", "");
            try
            {
                app.pGetcaritapatient("op1", "secret", persNr, out o[0], out o[1], out o[2], out o[3], out o[4], out o[5], out o[6], out o[7], out o[8]);
            }
            finally
            {
                app.Dispose();
            }
            return o;
        }

        [Theory]
        [InlineData("AppServerDC://localhost:{0}")]
        [InlineData("AppServer://localhost:{1}/selnorix")]
        public void ReadsThePatient(string url)
        {
            string[] o = GetPatient(string.Format(url, server.BrokerPort, server.NameServerPort), "1002");
            Assert.Equal(new[] { "Bruno", "Beispiel", "Rue du Lac 3", "1003", "Lausanne", "021 987 65 43", "", "bruno.beispiel@example.ch", "" }, o);
        }

        [Fact]
        public void UnknownPatientLeavesTheOutputsEmptyWithAnErrorText()
        {
            string[] o = GetPatient("AppServerDC://localhost:" + server.BrokerPort, "9999");
            // For person number 9999 the first eight outputs stay empty and only the ninth carries
            // the error text.
            Assert.Equal(new[] { "", "", "", "", "", "", "", "" }, new ArraySegment<string>(o, 0, 8));
            Assert.Contains("9999", o[8]);
        }

        [Fact]
        public void UnknownProcedureRaisesA4GLError()
        {
            var app = new OpenAppObject("AppServerDC://localhost:" + server.BrokerPort, "", "", "", "selnorix");
            try
            {
                var e = Assert.Throws<RunTime4GLErrorException>(() => app.RunProc("pat/p-nosuch.p", new ParamArray(0)));
                Assert.Contains("pat/p-nosuch.p", e.Message);
            }
            finally
            {
                app.Dispose();
            }
        }

        [Fact]
        public void RefusedConnectionRaisesAConnectException()
        {
            // A fresh free port has no listener, so the connection is refused; the pool reports
            // that as NoAvailableSessionsException with the ConnectException inside.
            var e = Assert.Throws<SessionPool.NoAvailableSessionsException>(
                () => GetPatient("AppServerDC://localhost:" + AppServerFixture.FreePort(), "1001"));
            Assert.IsAssignableFrom<ConnectException>(e.InnerException);
        }

        [Fact]
        public void BadUrlRaisesABadURLException()
        {
            Assert.Throws<BadURLException>(() => GetPatient("AppServerDC://localhost:notaport", "1001"));
        }
    }
}
