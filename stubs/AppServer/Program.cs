// Stand-in for the Progress AppServer and its NameServer, which can't be had here.
// One console program: a TCP broker port that speaks the AppServer messages (CONNECT, request
// data, response data, STOP, DISCONNECT, keep-alive) and a UDP NameServer port that answers
// the broker lookup, both on localhost only, both ports taken from the command line.
using System;
using System.Net;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int brokerPort, nameServerPort;
            if (args.Length < 2 || !int.TryParse(args[0], out brokerPort) || !int.TryParse(args[1], out nameServerPort))
            {
                Console.Error.WriteLine("usage: AppServer.exe <broker port> <NameServer port> [application service ...]");
                return 1;
            }
            string[] services = args.Length > 2 ? new string[args.Length - 2] : new string[] { "selnorix" };
            Array.Copy(args, 2, services, 0, args.Length - 2);

            IPAddress[] loopback = Dns.GetHostAddresses("localhost");
            Broker.Listen(loopback, brokerPort);
            NameServer.Listen(loopback, nameServerPort, brokerPort, services);
            Console.WriteLine("AppServer stand-in: broker on localhost:" + brokerPort + ", NameServer on localhost:"
                + nameServerPort + ", application services: " + string.Join(", ", services));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
