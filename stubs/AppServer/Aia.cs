// Stand-in for the AppServer Internet Adapter (AIA), the web application that carries the
// AppServer messages over HTTP(S), which can't be had here. It answers the requests as
// HttpClientProtocol and HTTPConnection (002) send them: OPTIONS (no chunked requests offered),
// GET, and POST, all to the adapter path with the AppService query parameter, each POST carrying
// one AppServer message. Like the AIA it is a client of the broker: a CONNECT opens a TCP
// connection to the broker, named by the CONNHDL header of the answers and of the client's next
// requests; each message goes to the broker on it, and the broker's answer to the message (none
// to request data before its last packet, nor to a STOP) comes back in the response's body.
// Another path, an application service the stand-in doesn't serve or an unknown CONNHDL is
// answered 404 Not Found.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Progress.UBroker.Util;

namespace AppServer
{
    public static class Aia
    {
        // the adapter's path (the AIA web application's servlet)
        public const string PATH = "/aia/Aia";
        // the broker's answers that end its answer to a message
        private static readonly int[] LAST =
            { ubMsg.UBRQ_RSPDATALAST, ubMsg.UBRQ_RSPCONN, ubMsg.UBRQ_RSPDISC, ubMsg.UBRQ_RSPXID, ubMsg.UBRQ_ASKPING_RSP };
        private static readonly Dictionary<string, TcpClient> connections = new Dictionary<string, TcpClient>();
        private static int count;

        // secure (Tls.Accept) wraps each connection's stream, for https
        public static void Listen(IPAddress[] addresses, int port, int brokerPort, string[] services, Func<Stream, Stream> secure = null)
        {
            foreach (IPAddress address in addresses.Distinct())
            {
                TcpListener listener = new TcpListener(address, port);
                listener.Start();
                Broker.Background(() =>
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        Broker.Background(() => Serve(client, brokerPort, services, secure));
                    }
                });
            }
        }

        // The requests of one (kept alive) HTTP connection, one after the other.
        private static void Serve(TcpClient client, int brokerPort, string[] services, Func<Stream, Stream> secure)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    if (secure != null)
                        stream = secure(stream);
                    string line;
                    while ((line = ReadLine(stream)) != null && line.Length > 0)
                    {
                        string[] request = line.Split(' ');         // method, target, HTTP version
                        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        while ((line = ReadLine(stream)).Length > 0)
                        {
                            int colon = line.IndexOf(':');
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                        }
                        string length;
                        byte[] body = Read(stream, Stream.Null, headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0);

                        string[] target = request[1].Split(new[] { '?' }, 2);
                        Dictionary<string, string> query = (target.Length > 1 ? target[1] : "").Split('&')
                            .Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                            .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]), StringComparer.OrdinalIgnoreCase);
                        string service, id;
                        if (!headers.TryGetValue("CONNHDL", out id) && !query.TryGetValue("CONNHDL", out id))
                            id = null;
                        byte[] answer = new byte[0];
                        bool found = target[0] == PATH && query.TryGetValue("AppService", out service)
                            && services.Contains(service, StringComparer.OrdinalIgnoreCase)
                            && (request[0] != "POST" || Post(body, brokerPort, ref id, out answer));
                        Respond(stream, found, answer, id);
                    }
                }
                catch (Exception e)
                {
                    if (!(e is IOException))    // an IOException: the client went away
                        Console.Error.WriteLine("AIA connection dropped: " + e);
                }
            }
        }

        // Passes the message to the broker on the client's connection (a new one for a CONNECT)
        // and gives the broker's answer; false if the connection is unknown.
        private static bool Post(byte[] message, int brokerPort, ref string id, out byte[] answer)
        {
            answer = null;
            int rq = ReadMsg(new MemoryStream(message), Stream.Null).getubRq();
            TcpClient broker;
            if (rq == ubMsg.UBRQ_CONNECT)
            {
                broker = new TcpClient("localhost", brokerPort);
                id = "aia-" + Interlocked.Increment(ref count);
                lock (connections)
                    connections[id] = broker;
            }
            else
            {
                lock (connections)
                {
                    if (id == null || !connections.TryGetValue(id, out broker))
                        return false;
                }
            }

            NetworkStream stream = broker.GetStream();
            lock (broker)       // a STOP comes on another HTTP connection, maybe while a request is running
                stream.Write(message, 0, message.Length);
            MemoryStream copy = new MemoryStream();
            if (rq != ubMsg.UBRQ_WRITEDATA && rq != ubMsg.UBRQ_SETSTOP)
            {
                ubAppServerMsg msg;
                do
                {
                    msg = ReadMsg(stream, copy);
                }
                while (!LAST.Contains(msg.getubRq()) && msg.getubRsp() == ubMsg.UBRSP_OK);
            }
            answer = copy.ToArray();

            if (rq == ubMsg.UBRQ_DISCONNECT)
            {
                lock (connections)
                    connections.Remove(id);
                broker.Close();
            }
            return true;
        }

        private static void Respond(Stream stream, bool found, byte[] body, string id)
        {
            string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\n"
                + "Content-Type: application/octet-stream\r\n"
                + "Content-Length: " + body.Length + "\r\n"
                + (id != null ? "CONNHDL: " + id + "\r\n" : "")
                + "\r\n";
            byte[] bytes = Encoding.ASCII.GetBytes(head);
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        // One message (ubhdr, TLV buffer, CSMSSG header, body) as the broker and the client write it; its bytes go to copy.
        private static ubAppServerMsg ReadMsg(Stream from, Stream copy)
        {
            byte[] ubhdr = Read(from, copy, ubMsg.UBHDRLEN);
            byte[] tlvbuf = ubMsg.checkubVer(ubhdr) != ubMsg.UBMSG_PROTOCOL_V0 ? Read(from, copy, ubMsg.getubTlvBuflen(ubhdr)) : null;
            ubAppServerMsg msg = new ubAppServerMsg(ubhdr, tlvbuf, Read(from, copy, ubAppServerMsg.SrvHdrlen));
            Read(from, copy, Math.Max(0, msg.Msglen - ubAppServerMsg.CSMSSGHDRLEN));
            return msg;
        }

        private static byte[] Read(Stream from, Stream copy, int length)
        {
            byte[] buf = new byte[length];
            for (int pos = 0, n; pos < length; pos += n)
            {
                if ((n = from.Read(buf, pos, length - pos)) <= 0)
                    throw new EndOfStreamException();
            }
            copy.Write(buf, 0, length);
            return buf;
        }

        // A header line without its CRLF; null at the end of the connection.
        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                    return line.Length == 0 ? null : line.ToString();
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }
    }
}
