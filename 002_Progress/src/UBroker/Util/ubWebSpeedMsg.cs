using System;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// A UBroker message to or from a WebSpeed server (ubMsg type 3). After the
    /// ubMsg header and TLV buffer comes the WebSpeed header, packed in big endian
    /// order: message type (2 bytes) and the length of the message data (2 bytes).
    /// </summary>
    public class ubWebSpeedMsg : ubMsg, ubConstants
    {
        private const int WSHDRLEN = 4;
        private const int OFST_WSMSGTYPE = 0;
        private const int OFST_WSMSGLEN = 2;

        private byte[] wsmsghdr;

        /// <summary>Length of the WebSpeed header.</summary>
        public static int SrvHdrlen
        {
            get { return WSHDRLEN; }
        }

        public ubWebSpeedMsg(byte[] ubhdr, byte[] tlvbuf, byte[] wshdr) : base(ubhdr, tlvbuf)
        {
            wsmsghdr = wshdr;
        }

        public override byte[] SrvHeader
        {
            get { return wsmsghdr; }
        }

        public override int SrvHeaderlen
        {
            get { return WSHDRLEN; }
        }

        public virtual int getwsMsgtype()
        {
            return getNetShort(wsmsghdr, OFST_WSMSGTYPE);
        }

        /// <summary>Length of the message data that follows the header.</summary>
        public virtual int getwsMsglen()
        {
            return getNetShort(wsmsghdr, OFST_WSMSGLEN) & 0xFFFF;
        }

        public override void printSrvHeader()
        {
            Console.Error.WriteLine(" wsMsgtype= " + getwsMsgtype());
            Console.Error.WriteLine(" wsMsglen= " + getwsMsglen());
        }

        public override void printSrvHeader(int dest, int lvl, Logger lg)
        {
            lg.LogMsgln(dest, lvl, false, " wsMsgtype= " + getwsMsgtype());
            lg.LogMsgln(dest, lvl, false, " wsMsglen= " + getwsMsglen());
        }
    }
}
