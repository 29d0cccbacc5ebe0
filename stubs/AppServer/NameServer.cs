// Stand-in for the Progress NameServer, which can't be had here. Answers the broker lookup
// datagram as NameServerClient and MsgUtil (002) write and read it: the header, the request
// number, the client type, the application service and the number of brokers wanted; the answer
// lists the brokers that serve the application service (the stand-in's TCP or TLS broker), and
// none for the others.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Progress.Common.Extra;
using Progress.NameServer.Util;

namespace AppServer
{
    public static class NameServer
    {
        // The request's message code is 3 (MsgUtil.writeHeader in NameServerClient); the answer's is the next.
        private const int MSG_BROKER_LIST = 4;

        // brokers: the broker ports of each application service, in the answer's order (names compared without case)
        public static void Listen(IPAddress[] addresses, int port, IDictionary<string, int[]> brokers)
        {
            foreach (IPAddress address in addresses.Distinct())
            {
                UdpClient udp = new UdpClient(new IPEndPoint(address, port));
                Broker.Background(() =>
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        byte[] request = udp.Receive(ref from);
                        try
                        {
                            byte[] answer = Answer(request, brokers);
                            udp.Send(answer, answer.Length, from);
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("NameServer request dropped: " + e);
                        }
                    }
                });
            }
        }

        private static byte[] Answer(byte[] request, IDictionary<string, int[]> brokers)
        {
            ProBinaryReader rq = new ProBinaryReader(new MemoryStream(request));
            MsgUtil.Header header = MsgUtil.readHeader(rq);
            int requestNumber = rq.ReadInt32();
            rq.readUTF();                       // client type ("AS")
            string service = rq.readUTF();
            int[] brokerPorts;
            if (!brokers.TryGetValue(service, out brokerPorts))
                brokerPorts = new int[0];

            MemoryStream answer = new MemoryStream();
            ProBinaryWriter rsp = new ProBinaryWriter(answer);
            MsgUtil.writeHeader(rsp, header.Version, MSG_BROKER_LIST);
            rsp.Write(requestNumber);
            rsp.Write(brokerPorts.Length);
            foreach (int brokerPort in brokerPorts)
            {
                rsp.writeUTF(service + "@localhost:" + brokerPort);    // broker UUID
                rsp.writeUTF("localhost");
                rsp.Write(brokerPort);
                rsp.Write(1);                                          // weight
            }
            rsp.Flush();
            return answer.ToArray();
        }
    }
}
