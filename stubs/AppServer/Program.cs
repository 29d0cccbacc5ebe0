// Stand-in for the Progress AppServer, its NameServer and its Internet Adapter (AIA), which can't
// be had here. One console program, on localhost only, its ports taken from the command line: a
// TCP broker port that speaks the AppServer messages (CONNECT, request data, response data, STOP,
// DISCONNECT, keep-alive), a UDP NameServer port that answers the broker lookup and, if asked
// for, a TLS broker port (AppServerDCS://, and AppServerS:// through the NameServer for the
// application service --ssl-service), an AIA port for http:// and one for https:// (see Aia.cs);
// the TLS ports present the certificate of --cert (see make-certs.sh).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        private static readonly string[] OPTIONS = { "--ssl", "--ssl-service", "--http", "--https", "--cert" };

        public static int Main(string[] args)
        {
            List<string> services = new List<string>();
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i].StartsWith("--") && i + 1 < args.Length)
                    options[args[i]] = args[++i];
                else
                    services.Add(args[i]);
            }
            int brokerPort, nameServerPort, sslPort = 0, httpPort = 0, httpsPort = 0;
            if (args.Length < 2 || !int.TryParse(args[0], out brokerPort) || !int.TryParse(args[1], out nameServerPort)
                || !options.Keys.All(OPTIONS.Contains) || !Port(options, "--ssl", ref sslPort)
                || !Port(options, "--http", ref httpPort) || !Port(options, "--https", ref httpsPort)
                || (sslPort != 0 || httpsPort != 0) && !options.ContainsKey("--cert"))
            {
                Console.Error.WriteLine("usage: AppServer.exe <broker port> <NameServer port> [application service ...]"
                    + " [--ssl <TLS broker port> [--ssl-service <application service>]] [--http <AIA port>] [--https <AIA port>]"
                    + " [--cert <certificate.pfx>]");
                return 1;
            }
            if (services.Count == 0)
                services.Add("selnorix");
            string[] served = services.ToArray();
            Dictionary<string, int[]> brokers = served.Distinct(StringComparer.OrdinalIgnoreCase)
                .ToDictionary(s => s, s => new[] { brokerPort }, StringComparer.OrdinalIgnoreCase);
            string more = "";

            IPAddress[] loopback = Dns.GetHostAddresses("localhost");
            Broker.Listen(loopback, brokerPort);
            if (options.ContainsKey("--cert"))
                Tls.Certificate = new X509Certificate2(options["--cert"], "");
            if (sslPort != 0)
            {
                Broker.Listen(loopback, sslPort, Tls.Accept);
                string sslService;
                if (options.TryGetValue("--ssl-service", out sslService))
                    brokers[sslService] = new[] { sslPort };
                more += ", TLS broker on localhost:" + sslPort + (sslService != null ? " (application service " + sslService + ")" : "");
            }
            if (httpPort != 0)
            {
                Aia.Listen(loopback, httpPort, brokerPort, served);
                more += ", AIA on http://localhost:" + httpPort + Aia.PATH;
            }
            if (httpsPort != 0)
            {
                Aia.Listen(loopback, httpsPort, brokerPort, served, Tls.Accept);
                more += ", AIA on https://localhost:" + httpsPort + Aia.PATH;
            }
            NameServer.Listen(loopback, nameServerPort, brokers);
            Console.WriteLine("AppServer stand-in: broker on localhost:" + brokerPort + ", NameServer on localhost:"
                + nameServerPort + ", application services: " + string.Join(", ", served) + more);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        // an optional port: absent, or a number
        private static bool Port(Dictionary<string, string> options, string name, ref int port)
        {
            string value;
            return !options.TryGetValue(name, out value) || int.TryParse(value, out port);
        }
    }
}
