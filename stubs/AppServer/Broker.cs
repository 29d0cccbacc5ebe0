// Stand-in for the Progress AppServer broker (and the agent behind it), which can't be had here.
// Speaks the messages as BrokerSystem, TcpClientMsgInputStream/OutputStream and ubAppServerMsg
// (002) write and read them: a 20-byte ubhdr, the TLV buffer (protocol 109), the 12-byte CSMSSG
// header and the message body. The client's request data is gathered until its last packet,
// then run by Open4GL.Run and answered in response packets.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Progress.UBroker.Util;

namespace AppServer
{
    public class Broker
    {
        // Response packets are cut to the size of the client's own message buffer (BrokerSystem.BUFSIZE).
        private const int PACKET_SIZE = 8192;
        private static int connections;

        private readonly TcpClient client;
        private readonly Func<Stream, Stream> secure;
        private Stream stream;
        private readonly int port;
        private readonly MemoryStream request = new MemoryStream();
        private bool stopped;
        private int seqnum;
        private readonly AgentSession session = new AgentSession();

        private Broker(TcpClient client, int port, Func<Stream, Stream> secure)
        {
            this.client = client;
            this.port = port;
            this.secure = secure;
            stream = client.GetStream();
        }

        // secure (Tls.Accept) wraps each connection's stream, for a TLS broker port
        public static void Listen(IPAddress[] addresses, int port, Func<Stream, Stream> secure = null)
        {
            foreach (IPAddress address in addresses.Distinct())
            {
                TcpListener listener = new TcpListener(address, port);
                listener.Start();
                Background(() =>
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        Background(new Broker(client, port, secure).Run);
                    }
                });
            }
        }

        internal static void Background(ThreadStart run)
        {
            new Thread(run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            using (client)
            {
                try
                {
                    if (secure != null)
                        stream = secure(stream);
                    ubAppServerMsg msg;
                    while ((msg = ReadMsg()) != null && Answer(msg))
                    {
                    }
                }
                catch (Exception e)
                {
                    if (!(e is IOException))    // an IOException: the client went away
                        Console.Error.WriteLine("connection dropped: " + e);
                }
            }
        }

        // Answers one message; false once the client has disconnected.
        private bool Answer(ubAppServerMsg msg)
        {
            switch (msg.getubRq())
            {
                case ubMsg.UBRQ_CONNECT:
                case ubMsg.UBRQ_XID:
                    Send(ConnectAck(msg));
                    return true;
                case ubMsg.UBRQ_WRITEDATA:
                    request.Write(msg.Msgbuf, 0, msg.Buflen);
                    return true;
                case ubMsg.UBRQ_WRITEDATALAST:
                    request.Write(msg.Msgbuf, 0, msg.Buflen);
                    int reason = (msg.getubRqExt() >> 8) & 0xFF;
                    SendAnswer(msg, Open4GL.Run(request.ToArray(), stopped || reason != ubConstants_Fields.RQ_CLOSE_OK, session));
                    request.SetLength(0);
                    stopped = false;
                    return true;
                case ubMsg.UBRQ_SETSTOP:
                    // a STOP stops the request being sent; one that comes after its answer is stale
                    stopped = request.Length > 0;
                    return true;
                case ubMsg.UBRQ_ASKPING_RQ:
                    Send(NewMsg(msg, ubMsg.UBRQ_ASKPING_RSP, ubAppServerMsg.CSMSSG_OPEN4GL, new byte[0]));
                    return true;
                case ubMsg.UBRQ_DISCONNECT:
                    Send(NewMsg(msg, ubMsg.UBRQ_RSPDISC, ubAppServerMsg.CSMSSG_DISCONN_ACK, ubAppServerMsg.csmssgRspbuf(0, 0, null)));
                    return false;
                default:
                    ubAppServerMsg unsupported = NewMsg(msg, msg.getubRq(), msg.Msgcode + 1, ubAppServerMsg.csmssgRspbuf(0, 0, null));
                    unsupported.setubRsp(ubMsg.UBRSP_UNSUPPORTED_RQ);
                    Send(unsupported);
                    return true;
            }
        }

        // CONNECT (session-managed) and XID (session-free) are accepted as is (no Connect procedure); the
        // answer carries no redirect port (ubRspExt 0), so the client stays on this connection.
        private ubAppServerMsg ConnectAck(ubAppServerMsg connect)
        {
            string connectionID = "localhost::" + port + "::" + Interlocked.Increment(ref connections);
            session.ConnectionID = connectionID;
            session.SessionFree = connect.getubRq() == ubMsg.UBRQ_XID;
            byte[] id = ubAppServerMsg.newNetByteArray(connectionID);
            // condition, error number, error message (none), connection flags, 8 unused bytes, connection ID
            byte[] body = new byte[14 + id.Length];
            Array.Copy(id, 0, body, 14, id.Length);
            ubAppServerMsg ack = NewMsg(connect, session.SessionFree ? ubMsg.UBRQ_RSPXID : ubMsg.UBRQ_RSPCONN, ubAppServerMsg.CSMSSG_CONNECT_ACK, body);
            if (connect.getubVer() != ubMsg.UBMSG_PROTOCOL_V0)
            {
                ack.appendTlvField(ubMsg.TLVTYPE_PROP_OE_MAJOR_VERS, "11");
                ack.appendTlvField(ubMsg.TLVTYPE_PROP_OE_MINOR_VERS, "7");
                ack.appendTlvField(ubMsg.TLVTYPE_PROP_OE_MAINT_VERS, "0");
                // keep-alive: grant what the client asks for
                string askVersion = connect.getTlvField_NoThrow(ubMsg.TLVTYPE_ASKPING_VER);
                if (askVersion != null)
                {
                    ack.appendTlvField(ubMsg.TLVTYPE_ASKPING_VER, askVersion);
                    ack.appendTlvField(ubMsg.TLVTYPE_ASKPING_CAPS, connect.getTlvField_NoThrow(ubMsg.TLVTYPE_ASKPING_CAPS));
                }
            }
            return ack;
        }

        // The answer in packets, the last one marked RSPDATALAST.
        private void SendAnswer(ubAppServerMsg rq, byte[] answer)
        {
            int pos = 0;
            do
            {
                byte[] packet = new byte[Math.Min(PACKET_SIZE, answer.Length - pos)];
                Array.Copy(answer, pos, packet, 0, packet.Length);
                pos += packet.Length;
                Send(NewMsg(rq, pos == answer.Length ? ubMsg.UBRQ_RSPDATALAST : ubMsg.UBRQ_RSPDATA, ubAppServerMsg.CSMSSG_OPEN4GL, packet));
            }
            while (pos < answer.Length);
        }

        private ubAppServerMsg NewMsg(ubAppServerMsg rq, int ubRq, int msgcode, byte[] body)
        {
            ubAppServerMsg msg = new ubAppServerMsg((short)rq.getubVer(), msgcode, ++seqnum, body.Length, 0);
            msg.setubSrc(ubMsg.UBSRC_BROKER);
            msg.setubRq(ubRq);
            msg.setMsgbuf(body, body.Length);
            return msg;
        }

        private void Send(ubAppServerMsg msg)
        {
            byte[] bytes = msg.serializeMsg();
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        // One message as TcpClientMsgInputStream reads it; null at a clean end of the connection.
        private ubAppServerMsg ReadMsg()
        {
            byte[] ubhdr = new byte[ubMsg.UBHDRLEN];
            if (!ReadFully(ubhdr, true))
                return null;
            byte[] tlvbuf = null;
            if (ubMsg.checkubVer(ubhdr) != ubMsg.UBMSG_PROTOCOL_V0)
            {
                tlvbuf = new byte[ubMsg.getubTlvBuflen(ubhdr)];
                ReadFully(tlvbuf, false);
            }
            byte[] cshdr = new byte[ubAppServerMsg.SrvHdrlen];
            ReadFully(cshdr, false);
            ubAppServerMsg msg = new ubAppServerMsg(ubhdr, tlvbuf, cshdr);
            byte[] body = new byte[Math.Max(0, msg.Msglen - ubAppServerMsg.CSMSSGHDRLEN)];
            ReadFully(body, false);
            msg.setMsgbuf(body, body.Length);
            return msg;
        }

        private bool ReadFully(byte[] buf, bool endAllowed)
        {
            for (int pos = 0, n; pos < buf.Length; pos += n)
            {
                n = stream.Read(buf, pos, buf.Length - pos);
                if (n <= 0)
                {
                    if (endAllowed && pos == 0)
                        return false;
                    throw new EndOfStreamException();
                }
            }
            return true;
        }
    }
}
