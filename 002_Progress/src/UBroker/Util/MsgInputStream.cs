using System.IO;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// Reads whole UBroker messages (ubMsg header, TLV buffer, server header and
    /// message data) from a stream of their serialized bytes.
    /// </summary>
    public class MsgInputStream
    {
        private Stream m_in;
        private readonly int m_bufSize;
        private readonly int m_serverType;
        private readonly Logger m_log;

        public MsgInputStream(Stream input, int bufSize, int serverType, Logger log)
        {
            m_in = input;
            m_bufSize = bufSize;
            m_serverType = serverType;
            m_log = log ?? new Logger();
        }

        /// <summary>Copies what the source stream holds into a buffer of this stream's own.</summary>
        public virtual void copyFromStreamBuff()
        {
            MemoryStream copy = new MemoryStream(m_bufSize);
            m_in.CopyTo(copy);
            copy.Position = 0;
            m_in = copy;
        }

        /// <summary>The next message, or null when the stream ends before one.</summary>
        public virtual ubMsg readMsg()
        {
            byte[] ubhdr = new byte[ubMsg.UBHDRLEN];
            if (read(ubhdr, true) == 0)
                return null;
            byte[] tlvbuf = null;
            try
            {
                tlvbuf = new byte[ubMsg.getubTlvBuflen(ubhdr)];
                read(tlvbuf, false);
            }
            catch (ubMsg.InvalidMsgVersionException)
            {
                // protocol version 0 messages have no TLV buffer
            }
            ubMsg msg;
            int msglen;
            switch (ubMsg.getubType(ubhdr))
            {
                case 2:
                    byte[] cshdr = new byte[ubAppServerMsg.SrvHdrlen];
                    read(cshdr, false);
                    msg = new ubAppServerMsg(ubhdr, tlvbuf, cshdr);
                    msglen = ((ubAppServerMsg)msg).Msglen - ubAppServerMsg.CSMSSGHDRLEN;
                    break;
                case 3:
                    byte[] wshdr = new byte[ubWebSpeedMsg.SrvHdrlen];
                    read(wshdr, false);
                    msg = new ubWebSpeedMsg(ubhdr, tlvbuf, wshdr);
                    msglen = ((ubWebSpeedMsg)msg).getwsMsglen();
                    break;
                default:
                    throw new ubMsg.InvalidServerTypeException("ServerType=(" + ubMsg.getubType(ubhdr) + ") not supported");
            }
            if (msglen > 0)
            {
                byte[] msgbuf = new byte[msglen];
                read(msgbuf, false);
                msg.setMsgbuf(msgbuf, msglen);
            }
            if (!m_log.ignore(6))
                m_log.LogDump(2, 6, true, "MsgInputStream.readMsg (server type " + m_serverType + ")", ubhdr, ubhdr.Length);
            return msg;
        }

        // Reads the whole buffer; 0 if the stream ends at once and that is allowed.
        private int read(byte[] buf, bool eofAllowed)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = m_in.Read(buf, got, buf.Length - got);
                if (n <= 0)
                {
                    if (got == 0 && eofAllowed)
                        return 0;
                    throw new EndOfStreamException("Message ends after " + got + " of " + buf.Length + " bytes");
                }
                got += n;
            }
            return got;
        }
    }
}
