// Stand-in for the Progress NameServer, which can't be had here. Answers the broker lookup
// datagram as NameServerClient and MsgUtil (002) write and read it: the header, the request
// number, the client type, the application service and the number of brokers wanted; the answer
// lists the stand-in's broker that serves the application service (its TCP or its TLS broker), and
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

        // brokers: the broker port of each application service (names compared without case)
        public static void Listen(IPAddress[] addresses, int port, IDictionary<string, int> brokers)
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

        private static byte[] Answer(byte[] request, IDictionary<string, int> brokers)
        {
            ProBinaryReader rq = new ProBinaryReader(new MemoryStream(request));
            MsgUtil.Header header = MsgUtil.readHeader(rq);
            int requestNumber = rq.ReadInt32();
            rq.readUTF();                       // client type ("AS")
            string service = rq.readUTF();
            int brokerPort;
            bool known = brokers.TryGetValue(service, out brokerPort);

            MemoryStream answer = new MemoryStream();
            ProBinaryWriter rsp = new ProBinaryWriter(answer);
            MsgUtil.writeHeader(rsp, header.Version, MSG_BROKER_LIST);
            rsp.Write(requestNumber);
            rsp.Write(known ? 1 : 0);
            if (known)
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
