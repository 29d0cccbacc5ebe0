using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.Proxy;
using Xunit;

namespace OpenEdge.Tests.OpenClient
{
    // The stand-in with its TLS broker (application service "secure" through its NameServer) and
    // its AIA on http and on https, presenting a certificate for localhost; a second one presents
    // a certificate for another host on its TLS ports. The certificates are made fresh by
    // stubs/AppServer/make-certs.sh; their root is trusted for the user (Mono's cert-sync --user)
    // while the tests run.
    public class SecureAppServerFixture : AppServerFixture
    {
        /// <summary>
        /// Options reads these ports while the base constructor runs, so they must be set by
        /// initializers, not in this constructor.
        /// </summary>
        public readonly int SslPort = FreePort(), HttpPort = FreePort(), HttpsPort = FreePort(), OtherSslPort = FreePort(), OtherHttpsPort = FreePort();
        // field initializers run before the base constructor starts the stand-in
        private readonly string certificates = MakeCertificates();
        private readonly string[] trusted;
        private readonly Process other;

        public SecureAppServerFixture()
        {
            // Listing the user's store before and after cert-sync finds the files it added.
            // Dispose deletes only those.
            string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono");
            string[] before = Files(store);
            Run("cert-sync", "--quiet --user \"" + Path.Combine(certificates, "ca.crt") + "\"");
            trusted = Files(store).Except(before).ToArray();
            int port = FreePort();      // its broker's TCP port, and the same UDP port for its NameServer
            // This second server gets its own broker and NameServer port, and TLS ports whose
            // certificate names another host.
            other = Start(port + " " + port + " --ssl " + OtherSslPort + " --https " + OtherHttpsPort
                + " --cert \"" + Path.Combine(certificates, "otherhost.pfx") + "\"");
        }

        protected override string Options => " --ssl " + SslPort + " --ssl-service secure --http " + HttpPort + " --https " + HttpsPort
            + " --cert \"" + Path.Combine(certificates, "localhost.pfx") + "\"";

        private static string MakeCertificates()
        {
            // The GUID keeps each run's certificates apart. Dispose deletes the folder.
            string folder = Path.Combine(Path.GetTempPath(), "appserver-certs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Run("sh", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "make-certs.sh") + "\" \"" + folder + "\"");
            return folder;
        }

        private static void Run(string program, string arguments)
        {
            // Output is read to the end before WaitForExit, so the child never blocks on a full
            // pipe.
            using (var p = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // A failing tool aborts the fixture before any test runs.
                if (p.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + arguments + " failed");
            }
        }

        private static string[] Files(string folder)
        {
            // A missing store counts as empty, since cert-sync may be what creates it.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
        }

        /// <summary>
        /// The second server stops and the trust entries go first. The base then finalizes
        /// connections and stops the main server.
        /// </summary>
        public override void Dispose()
        {
            if (!other.HasExited)
                other.Kill();
            other.WaitForExit();
            other.Dispose();
            foreach (string file in trusted)
                File.Delete(file);
            Directory.Delete(certificates, true);
            base.Dispose();
        }
    }

    // The selnorix proxy over http:// and https:// through the AIA, and over SSL
    // by AppServerDCS:// and AppServerS:// (through the NameServer).
    public class SecureAndHttpTests : IClassFixture<SecureAppServerFixture>
    {
        private readonly SecureAppServerFixture server;

        public SecureAndHttpTests(SecureAppServerFixture server)
        {
            this.server = server;
        }

        private static string FirstName(string url, bool noHostVerify = false)
        {
            var o = new string[9];
            // NoHostVerify skips only the host name check, not the certificate chain.
            var connection = new Connection(url, "op1", "secret", "") { NoHostVerify = noHostVerify };
            var app = new selnorix(connection);
            // The proxy is already built on the connection, so the test's own hold is dropped at
            // once; the call below still succeeds.
            connection.ReleaseConnection();
            try
            {
                app.pGetcaritapatient("op1", "secret", "1002", out o[0], out o[1], out o[2], out o[3], out o[4], out o[5], out o[6], out o[7], out o[8]);
            }
            finally
            {
                app.Dispose();
            }
            return o[0];
        }

        [Theory]
        [InlineData("http://localhost:{0}/aia/Aia?AppService=selnorix")]
        [InlineData("AppServerDCS://localhost:{1}")]
        [InlineData("AppServerS://localhost:{2}/secure")]
        [InlineData("https://localhost:{3}/aia/Aia?AppService=selnorix")]
        public void ReadsThePatient(string url)
        {
            // {0} to {3} are, in order, the http, SSL, NameServer and https ports.
            Assert.Equal("Bruno", FirstName(string.Format(url, server.HttpPort, server.SslPort, server.NameServerPort, server.HttpsPort)));
        }

        [Fact]
        public void WrongAdapterPathRaisesAConnectException()
        {
            // Connect failures come wrapped in the pool's exception. The AIA's 404 status shows in
            // its text.
            var e = Assert.Throws<SessionPool.NoAvailableSessionsException>(
                () => FirstName("http://localhost:" + server.HttpPort + "/aia/Nosuch?AppService=selnorix"));
            Assert.IsAssignableFrom<ConnectException>(e.InnerException);
            Assert.Contains("(404)", e.ToString());
        }

        // over SSL (ProSslClient) and https (HTTPConnection), each checking the host name its own way
        [Fact]
        public void CertificateOfAnotherHostIsRefusedUnlessNoHostVerify()
        {
            // Both URLs reach the second server, whose certificate names another host.
            foreach (string url in new[] { "AppServerDCS://localhost:" + server.OtherSslPort, "https://localhost:" + server.OtherHttpsPort + "/aia/Aia?AppService=selnorix" })
            {
                var e = Assert.Throws<SessionPool.NoAvailableSessionsException>(() => FirstName(url));
                Assert.IsAssignableFrom<ConnectException>(e.InnerException);
                // The same URL succeeds with NoHostVerify, so the refusal above came from the host
                // name check.
                Assert.Equal("Bruno", FirstName(url, true));
            }
        }
    }
}
