using System;

namespace Progress.UBroker.Util
{


    public abstract class ubMsg : ubConstants
    {

        /// <summary>
        /// Note: Whenever we talk about sizeof(struct ubmsghdr) we are
        /// talking about UBHDRLEN = 20 - NOT about 22, so we follow the same
        /// convention in our C# code as well. This helps us to ease the change
        /// in data structures caused by the introduction of tlvbuflen; while
        /// doing subsequent calculations like msglen, srvhdrlen calculations
        /// just imagine that the tlvbuf doesn't even exist.
        /// </summary>
        public const int UBHDRLEN = 20;

        /// <summary>
        /// Each minor offset like OFST_UBVER, OFST_UBRQ is defined w.r.t
        /// to the start offset of the UB MSGHDR in the serialized message
        /// </summary>
        public const int OFST_UBVER = 0;
        public const int OFST_UBTYPE = 2;
        public const int OFST_UBSRC = 3;
        public const int OFST_UBRQ = 4;
        public const int OFST_UBRQEXT = 8;
        /// <summary>
        /// Same offset as OFST_UBRQEXT. In V1 the 4-byte rqExt slot is split: bytes 8-9 hold
        /// tlvBufLen and bytes 10-11 hold rqExt. The header stays 2+1+1+4+4+4+4 = 20 bytes in both
        /// versions.
        /// </summary>
        public const int OFST_UBTLVLEN = 8;
        public const int OFST_UBRSP = 12;
        public const int OFST_UBRSPEXT = 16;

        /// <summary>
        /// Define the protocol versions that we understand and how they differ.
        /// UBMSG_PROTOCOL_V0 represented by the number 108 is a fixed size
        /// message header that contains the ubVer, ubType, ubSrc and four
        /// 4-byte fields meant to hold the request and response parameters.
        /// UBMSG_PROTOCOL_V1 represented by the number 109 explicitly defines
        /// a new header field - short tlvBufLen - that contains the length of
        /// a tlv buffer that can be used to specify any number of additional
        /// tlv fields.
        /// </summary>
        public const System.Int16 UBMSG_PROTOCOL_V0 = 108;
        /// <summary>
        /// checkubVer accepts only the range MIN_UBVER..MAX_UBVER, which is 108..109.
        /// </summary>
        public const System.Int16 UBMSG_PROTOCOL_V1 = 109;
        public const System.Int16 DEF_TLVBUFLEN = 0;

        /// <summary>
        /// Define the servertypes that we understand and servicetypes that
        /// we provide support for.
        /// </summary>
        public const byte UBTYPE_INVALID = 0;
        public const byte UBTYPE_ADMIN = 1;
        public const byte UBTYPE_APPSERVER = 2;
        public const byte UBTYPE_WEBSPEED = 3;
        public const byte UBTYPE_NAMESERVER = 4;
        public const byte UBTYPE_ADAPTER = 5;
        public const byte UBTYPE_AIA = 6;
        /// <summary>
        /// getubType rejects only values greater than this.
        /// </summary>
        public const byte MAX_UBTYPE = 7;

        /// <summary>
        /// Define the message sources that we understand
        /// </summary>
        public const byte DEF_UBSRC = 0;
        public const byte UBSRC_BROKER = 1;
        public const byte UBSRC_NAMESERVER = 2;
        public const byte UBSRC_CLIENT = 3;
        public const byte UBSRC_SERVER = 4;
        public const byte UBSRC_ADAPTER = 5;
        public const byte UBSRC_AIA = 6;

        /// <summary>
        /// Define the request codes that we understand
        /// </summary>
        public const int DEF_UBRQ = 0;
        public const int UBRQ_ADMIN = 1;
        public const int UBRQ_XID = 2;
        public const int UBRQ_CONNECT = 3;
        public const int UBRQ_WRITEDATA = 4;
        public const int UBRQ_WRITEDATALAST = 5;
        public const int UBRQ_DISCONNECT = 6;
        public const int UBRQ_SETSTOP = 7;
        public const int UBRQ_SHUTDOWN = 8;
        public const int UBRQ_SRVR_STATE_CHG = 9;
        public const int UBRQ_SRVR_LOG_MSG = 10;
        public const int UBRQ_CONNECT_DIRECT = 11;
        public const int UBRQ_RSPDATA = 12;
        public const int UBRQ_RSPDATALAST = 13;
        public const int UBRQ_RSPCONN = 14;
        public const int UBRQ_RSPDISC = 15;
        public const int UBRQ_INIT_RQ = 16;
        public const int UBRQ_FINISH_RQ = 17;
        public const int UBRQ_BROKER_STATUS = 18;
        public const int UBRQ_BROKER_STATUS_RSP = 19;
        public const int UBRQ_SEND_EMPTY_MSG = 20;
        public const int UBRQ_RSPXID = 21;
        public const int UBRQ_ASKPING_RQ = 22;
        public const int UBRQ_ASKPING_RSP = 23;

        /// <summary>
        /// Define the extension bits that control the way we respond to a
        /// particular request type
        /// </summary>
        public const int DEF_UBRQEXT = 0;
        public const int UBRQEXT_BOUND = 1;
        /// <summary>
        /// These extension values overlap (several equal 1), so their meaning depends on the
        /// request code in ubRq.
        /// </summary>
        public const int UBRQEXT_SUMMARY_STATUS = 0;
        public const int UBRQEXT_DETAIL_STATUS = 1;
        public const int UBRQEXT_NEED_NEW_CONNID = 1;


        /// <summary>
        /// Define the set of extended response codes that we understand
        /// </summary>
        public const int DEF_UBRSP = 0;
        public const int UBRSP_OK = 0;
        public const int UBRSP_ERROR = 1;
        public const int UBRSP_PROTOCOL_ERROR = 2;
        public const int UBRSP_UNSUPPORTED_RQ = 3;
        public const int UBRSP_IOEXCEPTION = 4;
        public const int UBRSP_BROKEREXCEPTION = 5;
        public const int UBRSP_SERVERIPCEXCEPTION = 6;
        public const int UBRSP_NO_AVAILABLE_SERVERS = 7;
        public const int UBRSP_MSGFORMATEXCEPTION = 8;
        public const int UBRSP_ABNORMAL_EOF = 9;
        public const int UBRSP_FATAL = 10;
        public const int UBRSP_CONN_REFUSED = 11;
        public const int UBRSP_TOO_MANY_CLIENTS = 12;
        public const int UBRSP_INVALID_SERVERMODE = 13;

        /// <summary>
        /// Define the set of extension bits that modify the way a response
        /// needs to be interpreted
        /// </summary>
        public const int DEF_UBRSPEXT = 0;
        public const int UBRSPEXT_BOUND = 1;
        public const int UBRSPEXT_CONNID_SENT = 2;

        /// <summary>
        /// Define the default size of the byte array that we sit on top
        /// of for the purpose of reading and writing into the msgbuf
        /// </summary>
        public const int DEF_BUFSIZE = 0;

        /// <summary>
        /// Define the default length (content size) of bytes in msgbuf
        /// </summary>
        public const int DEF_BUFLEN = 0;

        /// <summary>
        /// Define the TYPE codes of some of the TLV params
        /// </summary>
        public const short DEF_TLVTYPE = 0;
        public const short TLVTYPE_RQID = 1;
        public const short TLVTYPE_UNCMPRLEN  = 2;
        public const short TLVTYPE_CMPRLEVEL = 3;
        public const short TLVTYPE_CMPRMINSZ = 4;
        public const short TLVTYPE_CMPRCAPABLE = 5;
        public const short TLVTYPE_CLIENT_CONTEXT = 9;
        public const short TLVTYPE_ASKPING_VER = 10;
        public const short TLVTYPE_ASKPING_CAPS = 11;
        public const short TLVTYPE_ASKPING_RQST_ACK = 12;

        /// <summary>
        /// Define the TYPE codes of new TLV params that are common across
        /// different server types
        /// </summary>
        public const short TLVTYPE_PROP_OE_MAJOR_VERS = 2004;
        public const short TLVTYPE_PROP_OE_MINOR_VERS = 2005;
        public const short TLVTYPE_PROP_OE_MAINT_VERS = 2006;

        /// <summary>
        /// Define the TYPE codes of new TLV param for the AppServer (where
        /// the codes may range from 3000-3999)
        /// </summary>
        public const short TLVTYPE_PROP_APSVCL_VERS = 3001;

        /// <summary>
        /// Declare the raw bytes that make up the static header fields that
        /// are trailed by other srvtype specific tlvbuf, and/or msgbuf.
        /// </summary>
        private byte[] ubmsghdr;
        /// <summary>
        /// Null for V0 messages. For V1 its length must equal the tlvBufLen in the header, or every
        /// tlv accessor throws InvalidTlvBufferException.
        /// </summary>
        private byte[] tlvbuf;
        /// <summary>
        /// Only the first buflen bytes of msgbuf count as content. serializeMsg and cmpMsg ignore
        /// the rest.
        /// </summary>
        private int buflen;
        private byte[] msgbuf;

        /// <summary>
        /// Every subclass of ubMsg must override these members with
        /// its own simple implementation
        /// </summary>
        public abstract byte[] SrvHeader { get; }
        public abstract int SrvHeaderlen { get; }
        public abstract void printSrvHeader();
        public abstract void printSrvHeader(int dest, int lvl, Logger lg);


        /// <summary>
        /// A msg of any request type needs a new ConnID if ubRqExt & 1 > 0
        /// </summary>
        public virtual bool NeedNewConnID
        {
            get
            {
                // In V1 this reads the sign-extended 2-byte rqExt, so only bit 0 decides the
                // result.
                return ((getubRqExt() & 0x1) > 0);
            }
        }

        /// <summary>
        /// Declare the int field that contains the content length of the
        /// messagebuf that we actually care about.
        /// </summary>
        public virtual int Buflen
        {
            get
            {
                return buflen;
            }

            set
            {
                buflen = value;
            }

        }

        /// <summary>
        /// The bytes that make up the message body
        /// </summary>
        public virtual byte[] Msgbuf
        {
            get
            {
                return msgbuf;
            }
            set
            {
                msgbuf = value;
            }

        }

        public virtual string SetMsgbuf
        {
            set
            {
                msgbuf = System.Text.Encoding.UTF8.GetBytes(value);
                // Buflen becomes the UTF-8 byte count, not the character count. "é" gives 2 bytes.
                Buflen = msgbuf.Length;
            }

        }

        /// <summary>
        /// Create a new ubmsghdr with the given version and type.
        /// </summary>
        ///
        protected ubMsg(System.Int16 ubver, byte ubtype)
        {
            initUBMsg(ubver, ubtype, DEF_BUFSIZE);
        }

        /// <summary>
        /// Create a new ubmsghdr - and bytebuffer of size bufsize as required
        /// </summary>
        ///
        protected ubMsg(System.Int16 ubver, byte ubtype, int bufsize)
        {
            initUBMsg(ubver, ubtype, bufsize);
        }

        /// <summary>
        /// Initialize an object of class ubMsg with the given
        /// header and tlv buffer
        /// </summary>
        protected ubMsg(byte[] ubhdr, byte[] tlvbuffer)
        {
            // The header array is kept by reference, not copied. Its version bytes decide how
            // tlvbuffer is treated.
            ubmsghdr = ubhdr;

            switch (getubVer())
            {
                case UBMSG_PROTOCOL_V0:
                    if (tlvbuffer != null)
                        throw new InvalidMsgVersionException("tlvbuf not valid for " +
                                "ver= (0x" + System.Convert.ToString(UBMSG_PROTOCOL_V0, 16) + ")");
                    else
                        tlvbuf = tlvbuffer;

                    break;
                case UBMSG_PROTOCOL_V1:
                // Any version other than V0 is handled as V1 here. No range check is made.
                default:
                    tlvbuf = tlvbuffer;

                    // A V1 header needs a non-null tlvbuffer. The length is cast to Int16, so
                    // buffers over 32767 bytes store a wrapped length.
                    setubTlvBuflen((System.Int16)tlvbuf.Length);
                    break;
            }

            buflen = DEF_BUFLEN;
            msgbuf = new byte[0];
        }

        /// <summary>
        /// Create a byte[] equivalent of the given val's UTF-8 encoding.
        /// In case an IOException is encountered while getting the byte[],
        /// we retain only the least significant byte for each char of the
        /// given val.
        /// As a special case, if val is null then instead of returning an
        /// empty array we return a null.
        /// </summary>
        public static byte[] newNetByteArray(System.String val)
        {
            System.Int32 i;
            byte[] buf;

            // Null and empty are kept apart on purpose. newTlvByteArray writes length 0 for null
            // but length 1 (just the nul) for "".
            if (val == null)
                return null;
            if (val.Length == 0)
                return new byte[0];

            try
            {
                buf = System.Text.Encoding.UTF8.GetBytes(val);
            }
            catch (System.IO.IOException e)
            {
                System.String str = val;

                System.Int32 length = str.Length;

                buf = new byte[length];

                for (i = 0; i < length; i++)
                {
                    buf[i] = (byte)str[i];
                }
            }

            return buf;
        }

        /// <summary>
        /// Get the TLV string equivalent of the given val: a 2 byte length,
        /// most significant byte first, followed by the bytes of val and a
        /// terminating nul byte. The length is 0 if val is null; otherwise it
        /// is the number of bytes of val + 1.
        /// </summary>
        public static byte[] newTlvByteArray(System.String val)
        {
            byte[] netbytes = newNetByteArray(val);

            // The 3 extra bytes are the 2-byte length prefix and the trailing nul. "ab" gives a
            // 5-byte array whose length field holds 3. Null gives 2 bytes holding 0.
            int tlvlen = (netbytes == null ? 2 : (netbytes.Length + 3));

            byte[] buf = new byte[tlvlen];

            ubMsg.setTlvString(buf, 0, netbytes);
            return buf;
        }

        /// <summary>
        /// Convenience method to append the given string field to this byte
        /// array at the given location in TLV format. Returns an offset that
        /// is beyond the end of the written string field.
        /// </summary>
        public static System.Int32 setTlvString(byte[] s, System.Int32 idx, System.String val)
        {
            byte[] netbytes = newNetByteArray(val);

            return ubMsg.setTlvString(s, idx, netbytes);
        }

        /// <summary>
        /// Set the TLV string equivalent of the given netbytes in the given
        /// byte array starting at idx
        /// </summary>
        public static System.Int32 setTlvString(byte[] s, System.Int32 idx, byte[] val)
        {
            System.Int32 k;
            // The field length counts the nul terminator. The caller must size s to hold 2 +
            // val.Length + 1 bytes from idx.
            System.Int32 valFldLen = (val == null ? 0 : val.Length + 1);

            ubMsg.setNetShort(s, idx, (System.Int16)valFldLen);
            idx += 2;

            // For null only the zero length is written, and the returned index is idx + 2.
            if (val != null)
            {
                k = val.Length;
                System.Array.Copy(val, 0, s, idx, k);
                s[idx + k] = (byte)0;
                //next element's index
                idx += valFldLen;
            }

            return idx;
        }

        /// <summary>
        /// This is the static method version of TLV getter convenience method
        /// that will retrieve tlv string from the given byte array at the
        /// given location. The idx supplied marks the start of the string
        /// (H|L bytes of the val length and the bytes that make up val)
        /// </summary>
        public static System.String getTlvString(byte[] s, System.Int32 idx)
        {
            System.String val;
            // The stored length includes the nul, so length - 1 bytes are read as text.
            System.Int32 length = ubMsg.getNetShort(s, idx);

            idx += 2;

            //do not go beyond the length of what is present in the byte[]
            if (length - 1 > s.Length - idx)
                length = s.Length - idx + 1;

            // A stored length of 0 or 1 gives len <= 0, and newNetString then returns null. An
            // empty string therefore reads back as null.
            val = ubMsg.newNetString(s, idx, length - 1);
            return val;
        }

        /// <summary>
        /// This is the static method version of TLV skip convenience method
        /// that will skip the tlv string in the given byte array at the
        /// given location. The idx supplied marks the start of the string
        /// (H|L bytes of the val length and the bytes that make up val)
        /// </summary>
        public static System.Int32 skipTlvString(byte[] s, System.Int32 idx)
        {
            System.Int32 length = ubMsg.getNetShort(s, idx);

            // The skip is measured from the length prefix: 2 prefix bytes plus the stored length,
            // which already includes the nul.
            idx += (length + 2);
            return idx;
        }

        /// <summary>
        /// This method provides a non-throwing way to test for the existence
        /// of a tlv field in the given TLV buffer and return its value, given
        /// the length of that TLV buffer and the TLV type of the field of
        /// interest. This method extracts values of character string fields
        /// based on the TLV type value passed in tlv_type. Returns null if the
        /// property is not defined in this TLV buffer
        /// </summary>
        public static System.String getTlvField_NoThrow(byte[] tlvbuf, short tlvbuflen, short tlv_type)
        {
            System.Int32 idx = 0, type, fldlen;
            // Parsing stops at the smaller of the declared length and the real array size, so a
            // header length larger than the buffer cannot index past it.
            System.Int32 limit = System.Math.Min((System.Int32)tlvbuflen, tlvbuf.Length);

            //parse the content one key-value pair at a time
            while (idx + 4 <= limit)
            {
                // getNetShort sign-extends, and the mask leaves a negative type positive. A type
                // with the high bit set therefore never equals a negative tlv_type.
                type = (ubMsg.getNetShort(tlvbuf, idx) & 0xFFFFFF);
                idx += 2;

                //stop at a field whose length does not fit in the buffer
                fldlen = ubMsg.getNetShort(tlvbuf, idx);
                // A length of 0x8000 or more reads as negative and ends the scan instead of moving
                // idx backwards.
                if (fldlen < 0 || idx + 2 + fldlen > limit)
                    break;

                // The first field with a matching type wins. A match whose value is empty or null
                // still yields null, which looks the same as a missing field.
                if (type == tlv_type)
                    return ubMsg.getTlvString(tlvbuf, idx);

                //skip this particular string value in the tlv buffer
                idx = ubMsg.skipTlvString(tlvbuf, idx);
            }

            //we had not found the tlv field we are looking for
            return null;
        }

        /// <summary>
        /// This method provides the field value corresponding to the given
        /// type in the TLV buffer. It throws TlvFieldNotFoundException if the
        /// property is not defined in this TLV buffer.
        /// </summary>
        public static System.String getTlvField(byte[] tlvbuf, short tlvbuflen, short tlv_type)
        {
            System.String tlvfld = ubMsg.getTlvField_NoThrow(tlvbuf, tlvbuflen, tlv_type);

            if (tlvfld != null)
                return tlvfld;

            // Codes outside the DESC_TLVTYPES table are reported with a generic label instead of
            // indexing out of range.
            System.String strtype = (tlv_type >= 0 && tlv_type < ubMsg.DESC_TLVTYPES.Length) ?
                ubMsg.DESC_TLVTYPES[tlv_type] : "UNKNOWN TLVTYPE (" + tlv_type + ")";

            throw new ubMsg.TlvFieldNotFoundException(strtype);

        }

        /// <summary>
        /// Create a string equivalent of the given netbytes.
        /// </summary>
        public static System.String newNetString(byte[] s, System.Int32 idx, System.Int32 len)
        {
            System.String val = null;

            // Zero or negative lengths return null rather than an empty string.
            if (len > 0)
            {
                try
                {
                    val = new System.String(SupportClass.ToCharArray(s, idx, len));
                }
                catch (System.IO.IOException e)
                {
                    char[] value_Renamed = new char[s.Length];

                    s.CopyTo(value_Renamed, 0);

                    val = new System.String(value_Renamed, idx, len);
                }
            }
            return val;
        }

        /// <summary>
        /// Given a byte array representation of any message type,
        /// obtain the wire protocol that the given message complies with
        /// </summary>
        public static System.Int32 checkubVer(byte[] hdr)
        {
            // Only the 2 version bytes are needed here, so shorter header checks rely on their own
            // length tests.
            if (hdr.Length < 2)
                throw new ubMsg.InvalidHeaderLenException("len=(" + hdr.Length + ")");

            System.Int32 ubver = ubMsg.getNetShort(hdr, OFST_UBVER);

            if ((ubver < ubMsg.MIN_UBVER) || (ubver > ubMsg.MAX_UBVER))
                throw new ubMsg.InvalidMsgVersionException("got ver= (0x" + System.Convert.ToString(ubver, 16) +
                    "): expecting ver= (0x" + System.Convert.ToString(ubMsg.MIN_UBVER, 16) + " - " +
                 "0x" + System.Convert.ToString(ubMsg.MAX_UBVER, 16) + ")");

            return ubver;
        }

        /// <summary>
        /// Given a byte array representation of any message type,
        /// obtain the server type that the given message represents
        /// </summary>
        public static System.Int32 getubType(byte[] hdr)
        {
            // The header must be exactly UBHDRLEN bytes. The version check runs first, so a bad
            // version is reported before a bad type.
            if (hdr.Length != UBHDRLEN)
                throw new ubMsg.InvalidHeaderLenException("len=(" + hdr.Length + ")");

            System.Int32 ubver = ubMsg.checkubVer(hdr);
            System.Int32 servertype = (hdr[OFST_UBTYPE]);

            if (servertype > MAX_UBTYPE)
            {
                throw new ubMsg.InvalidServerTypeException("serverType=(" + servertype + ")");
            }
            return servertype;
        }

        /// <summary>
        /// Given a byte array representation of any message type,
        /// obtain the tlvbuflen that the given message represents
        /// If the message is not of a wire-protocol that we understand
        /// throw an InvalidMsgVersionException. If it has some other
        /// limitation throw a generic MsgFormatException for the caller
        /// to catch at his pleasure
        /// </summary>
        public static System.Int16 getubTlvBuflen(byte[] hdr)
        {
            System.Int16 tlvlen;

            //throws MsgFormatException if header is not valid
            System.Int32 ubver = ubMsg.checkubVer(hdr);

            // Bytes 8-9 are read directly, so hdr must hold at least 10 bytes. checkubVer only
            // ensures 2.
            switch (ubver)
            {
                case UBMSG_PROTOCOL_V0:
                    throw new ubMsg.InvalidMsgVersionException("tlvbuf not valid for " +
                            "ver= (0x" + System.Convert.ToString(ubver, 16) + ")");

                case UBMSG_PROTOCOL_V1:
                default:
                    tlvlen = ubMsg.getNetShort(hdr, OFST_UBTLVLEN);

                    System.Int16 tmp = tlvlen;
                    return tmp;
            }
        }

        /// <summary>
        /// Alter the value of the 2 byte integer at the specified
        /// index in the given byte[] as to be network friendly.
        /// </summary>
        public static void setNetShort(byte[] s, System.Int32 idx, System.Int16 val)
        {
            System.Int32 i;
            System.Int32 ii;

            // Writes big-endian: 0x1234 stores 0x12 at idx and 0x34 at idx + 1. Only the low 16
            // bits of the sign-extended value are written.
            for (i = 1, ii = val; i >= 0; i--)
            {
                s[idx + i] = (byte)(ii & 0xFF);
                ii >>= 8;
            }
        }

        /// <summary>
        /// Alter the value of the 4 byte integer at the specified
        /// index in the given byte[] as to be network friendly.
        /// </summary>
        public static void setNetInt(byte[] s, System.Int32 idx, System.Int32 val)
        {
            System.Int32 i, ii;

            for (i = 3, ii = val; i >= 0; i--)
            {
                s[idx + i] = (byte)(ii & 0xFF);
                ii >>= 8;
            }
        }

        /// <summary>
        /// Obtain a 2 byte integer value installed at the specified index
        /// for the given byte[]. The difference between this function and
        /// the usual translation of 2 bytes to a short is that the former
        /// will interpret negative values properly - because of the fact that
        /// we are going to create a network portable ubmsghdr
        /// </summary>
        public static System.Int16 getNetShort(byte[] s, System.Int32 idx)
        {
            System.Int32 i, ii;

            for (i = 0, ii = 0; i < 2; i++)
            {
                // Each byte is unsigned, so ii builds 0..65535. The Int16 cast restores the sign:
                // 0xFF 0xFE gives -2.
                ii = (ii << 8 | s[idx + i]);
            }

            return (System.Int16)ii;
        }

        /// <summary>
        /// Obtain a 4 byte integer value installed at the specified index
        /// for the given byte[]. The difference between this function and
        /// the usual translation of 4 bytes to an integer is that the former
        /// will interpret negative values properly - because of the fact that
        /// we are going to create a network portable ubmsghdr
        /// </summary>
        public static System.Int32 getNetInt(byte[] s, System.Int32 idx)
        {
            System.Int32 i, ii;

            for (i = 0, ii = 0; i < 4; i++)
            {
                // The fourth shift pushes the top byte into the sign bit in the default unchecked
                // context. 0xFF FF FF FF gives -1.
                ii = (ii << 8 | s[idx + i]);
            }

            return ii;
        }

        /// <summary>
        /// Translate the given error code into its system equivalent, if
        /// we know it, or toString it if we don't
        /// </summary>
        public static System.String getubRspDesc(System.Int32 ubrsp)
        {
            // Codes outside the table come back as "error=N" instead of throwing.
            return (ubrsp >= 0 && ubrsp < DESC_UBRSP_EXT.Length) ?
                new System.String(DESC_UBRSP_EXT[ubrsp].ToCharArray()) :
                new System.String(("error=" + ubrsp).ToCharArray());
        }

        /// <summary>
        /// Given a byte array, return an initialized subclass of ubMsg.
        /// We send in the whole byte[msgbuf], and the range [ofst, ofst + len]
        /// that we need to build the message from
        /// </summary>
        public static ubMsg newMsg(byte[] msgbuf, int ofst, int len, Logger log)
        {
            // Only the range ofst..ofst+len of msgbuf is exposed to the reader.
            MsgInputStream mstr = new MsgInputStream(new System.IO.MemoryStream(msgbuf, ofst, len),
                                                               10240,
                                                               DEF_BUFSIZE, log);

            ubMsg inmsg = mstr.readMsg();

            return inmsg;
        }

        /// <summary>
        /// A convenience method to initialize the ubmsghdr fields.
        /// </summary>
        ///
        public virtual void set_ubhdr(short ubver, byte type, byte src,
                                        int rq, int rqExt, int rsp, int rspExt)
        {
            // The version must be written before setubRqExt, because that call picks the 4-byte or
            // 2-byte layout from the version already in the header.
            setNetShort(ubmsghdr, OFST_UBVER, ubver);
            ubmsghdr[OFST_UBTYPE] = type;
            ubmsghdr[OFST_UBSRC] = src;
            setNetInt(ubmsghdr, OFST_UBRQ, rq);
            // In V1 this writes only bytes 10-11, so the tlvBufLen already at bytes 8-9 is kept.
            setubRqExt(rqExt);
            setNetInt(ubmsghdr, OFST_UBRSP, rsp);
            setNetInt(ubmsghdr, OFST_UBRSPEXT, rspExt);
        }

        /// <summary>
        /// Accessor methods for the various fields in the ubhdr.
        /// </summary>
        public virtual int getubVer()
        {
            return (getNetShort(ubmsghdr, OFST_UBVER));
        }

        public virtual byte[] getubhdr()
        {
            return ubmsghdr;
        }

        public virtual void setubhdr(byte[] hdr)
        {
            ubmsghdr = hdr;
        }

        public virtual void setubVer(int version)
        {
            // tlvbuf is not adjusted. It must agree with the new version (null for V0, sized to
            // tlvBufLen for V1) before any tlv accessor is used.
            setNetShort(ubmsghdr, OFST_UBVER, (System.Int16)version);
        }

        public virtual int getubType()
        {
            return ubmsghdr[OFST_UBTYPE];
        }

        public virtual void setubType(int type)
        {
            ubmsghdr[OFST_UBTYPE] = (byte)type;
        }

        public virtual int getubSrc()
        {
            return (ubmsghdr[OFST_UBSRC]);
        }

        public virtual void setubSrc(int src)
        {
            ubmsghdr[OFST_UBSRC] = (byte)src;
        }

        public virtual int getubRq()
        {
            return getNetInt(ubmsghdr, OFST_UBRQ);
        }

        public virtual void setubRq(int rq)
        {
            setNetInt(ubmsghdr, OFST_UBRQ, rq);
        }

        /// <summary>
        /// In v0 messages ubRqExt takes the full 4 bytes; in v1 messages only
        /// the last 2 bytes, since the first 2 bytes hold the tlvBufLen
        /// </summary>
        public virtual int getubRqExt()
        {
            int rqExt;

            switch (getubVer())
            {
                case UBMSG_PROTOCOL_V0:
                    rqExt = getNetInt(ubmsghdr, OFST_UBRQEXT);

                    break;
                case UBMSG_PROTOCOL_V1:
                default:
                    // The 2-byte value is sign-extended: 0xFFFF reads back as -1.
                    rqExt = getNetShort(ubmsghdr, OFST_UBRQEXT + 2);

                    break;
            }

            return rqExt;
        }


        public virtual void setubRqExt(int rqExt)
        {
            switch (getubVer())
            {
                case UBMSG_PROTOCOL_V0:
                    setNetInt(ubmsghdr, OFST_UBRQEXT, rqExt);

                    break;
                case UBMSG_PROTOCOL_V1:
                default:
                    // Only the low 16 bits are kept in V1. Higher bits are dropped.
                    setNetShort(ubmsghdr, OFST_UBRQEXT + 2, (System.Int16)rqExt);

                    break;
            }
        }

        public virtual int getubRsp()
        {
            return getNetInt(ubmsghdr, OFST_UBRSP);
        }

        public virtual void setubRsp(int rsp)
        {
            setNetInt(ubmsghdr, OFST_UBRSP, rsp);
        }


        public virtual int getubRspExt()
        {
            return getNetInt(ubmsghdr, OFST_UBRSPEXT);
        }

        public virtual void setubRspExt(int rspExt)
        {
            setNetInt(ubmsghdr, OFST_UBRSPEXT, rspExt);
        }

        /// <summary>
        /// Special checked accessors to deal with the new tlvBufLen field. We
        /// throw InvalidMsgVersion to reflect that we are not handling
        /// messages of this version.
        /// </summary>
        public virtual byte[] getubTlvBuf()
        {
            // The buffer is returned by reference, so writes to it change this message without
            // updating tlvBufLen.
            System.Int32 protover = validateTlvBuffer();
            byte[] s = null;

            switch (protover)
            {
                case UBMSG_PROTOCOL_V0:
                    throw new ubMsg.InvalidMsgVersionException("tlvbuf not valid for " +
                            "ver= (0x" + System.Convert.ToString(protover, 16) + ")");

                case UBMSG_PROTOCOL_V1:
                default:
                    s = tlvbuf;

                    {
                        byte[] tmp = s;
                        return tmp;
                    }
            }
        }

        public virtual void setubTlvBuf(byte[] tlvbuf)
        {
            System.Int32 protover;

            // The current buffer is validated before it is replaced. A message whose old buffer
            // already disagrees with the header cannot be repaired through this method.
            protover = validateTlvBuffer();

            switch (protover)
            {
                case UBMSG_PROTOCOL_V0:
                    throw new ubMsg.InvalidMsgVersionException("tlvbuf not valid for " +
                            "ver= (0x" + System.Convert.ToString(protover, 16) + ")");

                case UBMSG_PROTOCOL_V1:
                default:
                    this.tlvbuf = tlvbuf;

                    // The header length is cast to Int16, so the new buffer must not exceed 32767
                    // bytes.
                    setubTlvBuflen((System.Int16)tlvbuf.Length);
                    return;
            }
        }

        /// <summary>
        /// A convenience method that clears the present content of the tlvbuffer
        /// </summary>
        public virtual void resetubTlvBuf()
        {
            // Leaves a V1 message with an empty buffer and a header length of 0. On V0 it throws
            // like setubTlvBuf.
            setubTlvBuf(new byte[0]);
        }

        /// <summary>
        /// Get the length of the tlvbuffer right from the header, after
        /// checking that it matches the length of the tlvbuffer in memory.
        /// </summary>
        public virtual short getubTlvBuflen()
        {
            System.Int32 protover = validateTlvBuffer();
            System.Int16 len = 0;

            switch (protover)
            {
                case UBMSG_PROTOCOL_V0:
                    throw new ubMsg.InvalidMsgVersionException("tlvbuf not valid for " +
                            "ver= (0x" + System.Convert.ToString(protover, 16) + ")");

                case UBMSG_PROTOCOL_V1:
                default:
                    len = ubMsg.getNetShort(ubmsghdr, OFST_UBTLVLEN);
                    short tmp = len;
                    return tmp;
            }
        }

        /// <summary>
        /// Verify that the version specified in the header is consistent with
        /// the state of the tlvbuffer. Having a non-null tlvbuffer with v0
        /// messages is an offense. For v1 messages verify that the length of
        /// the buffer matches the specified buflen.
        /// </summary>
        public virtual System.Int32 validateTlvBuffer()
        {
            // Every tlv accessor funnels through here, so a V0 message never exposes a tlv buffer.
            // A V1 message exposes one only when its length matches the header.
            System.Int32 protover = getubVer();

            switch (protover)
            {
                case UBMSG_PROTOCOL_V0:
                    if (tlvbuf != null)
                        throw new ubMsg.InvalidTlvBufferException("tlvbuf is not null ... length=" +
                                tlvbuf.Length);

                    break;

                case UBMSG_PROTOCOL_V1:
                default:
                    System.Int16 tlvbuflen = ubMsg.getNetShort(ubmsghdr, OFST_UBTLVLEN);

                    if (tlvbuf.Length != tlvbuflen)
                        throw new ubMsg.InvalidTlvBufferException("tlvbuf.length(" + tlvbuf.Length +
                                ") != tlvbuflen(" + tlvbuflen + ")");

                    break;
            }
            return protover;
        }

        /// <summary>
        /// Given a TLV TYPE read the value in the property if it is actually
        /// present in the TLV buffer. This method extracts values of
        /// character string fields based on the TLV type value passed in tlv_type.
        /// Throws TlvFieldNotFoundException if the property is not defined in
        /// this TLV buffer.
        /// </summary>
        public virtual System.String getTlvField(short tlv_type)
        {
            byte[] tlvbuf = getubTlvBuf();
            short tlvbuflen = getubTlvBuflen();

            return ubMsg.getTlvField(tlvbuf, tlvbuflen, tlv_type);
        }

        /// <summary>
        /// Given a TLV TYPE read the value in the property if it is actually
        /// present in the TLV buffer. This method extracts values of
        /// character string fields based on the TLV type value passed in tlv_type.
        /// Returns null if the property is not defined in this TLV buffer.
        /// </summary>
        public virtual System.String getTlvField_NoThrow(short tlv_type)
        {
            byte[] tlvbuf = getubTlvBuf();
            short tlvbuflen = getubTlvBuflen();

            return ubMsg.getTlvField_NoThrow(tlvbuf, tlvbuflen, tlv_type);
        }

        /// <summary>
        /// Given a TLV TYPE check if a TLV field with the given type is present
        /// in the TLV buffer.
        /// </summary>
        public virtual bool checkForPropertyInTLVBuf(short tlv_type, System.String val)
        {
            byte[] tlvbuf = getubTlvBuf();
            short tlvbuflen = getubTlvBuflen();

            // A field stored with an empty or null value is reported as absent, because the lookup
            // returns null for it.
            System.String tlvfld = ubMsg.getTlvField_NoThrow(tlvbuf, tlvbuflen, tlv_type);

            if (tlvfld != null)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Given a TLV TYPE and a (character) string value serialize and append
        /// a new tlv field to the end of the current tlvbuffer. Returns the new
        /// tlvbuflen.
        /// </summary>
        ///
        public virtual short appendTlvField(short tlv_type, System.String val)
        {
            byte[] tlvbuf = getubTlvBuf();
            short tlvbuflen = getubTlvBuflen();

            // Uniqueness by type is enforced only against fields whose value reads back non-null.
            System.String tlvfld = ubMsg.getTlvField_NoThrow(tlvbuf, tlvbuflen, tlv_type);

            if (tlvfld != null)
            {
                System.String strtype = (tlv_type >= 0 && tlv_type < DESC_TLVTYPES.Length) ?
                    DESC_TLVTYPES[tlv_type] : "UNKNOWN TLVTYPE (" + tlv_type + ")";

                throw new ubMsg.TlvFieldAlreadyExistsException(strtype);
            }

            byte[] netbuf = ubMsg.newTlvByteArray(val);

            // The appended field is the 2-byte type followed by netbuf, which carries its own
            // length, text and nul. Appending "ab" adds 2 + 5 = 7 bytes.
            appendTlvBuf(tlv_type, (short)netbuf.Length, netbuf);

            return getubTlvBuflen();
        }

        /// <summary>
        /// A convenience method to append a serialized tlv field to the existing
        /// tlv buffer. This one specifically deals with appending one char string
        /// which is converted to byte[] earlier
        /// </summary>
        public virtual System.Byte[] appendTlvBuf(System.Int16 fld_type, System.Int16 fld_len, System.Byte[] fld_value)
        {
            System.Int16 currlen = getubTlvBuflen();
            System.Int16 tlvbuflen;

            //check to see if there is sufficient space available for the field to be
            //appended - in case it is not, alloc a new buffer just large enough for
            //the current content and the new field. Otherwise
            //just write at the location given by currlen.
            if ((currlen + fld_len + 2) > tlvbuf.Length)
            {
                byte[] newbuf = new byte[currlen + fld_len + 2];

                System.Array.Copy(tlvbuf, 0, newbuf, 0, currlen);

                setNetShort(newbuf, currlen, fld_type);
                System.Array.Copy(fld_value, 0, newbuf, currlen + 2, fld_len);

                // setubTlvBuf updates both the field and the header length, so tlvbuf below refers
                // to the new array.
                setubTlvBuf(newbuf);
            }
            else
            {
                setNetShort(tlvbuf, currlen, fld_type);
                System.Array.Copy(fld_value, 0, tlvbuf, currlen + 2, fld_len);

                setubTlvBuflen((short)(currlen + fld_len + 2));
            }
            return tlvbuf;
        }

        /// <summary>
        /// A convenience method to test the presence of a particular extension
        /// bit in ubRspExt. Useful mostly for tests
        /// </summary>
        public virtual bool testubRspExtBits(int rspExtBits)
        {
            // The test is "> 0", so a mask holding only the sign bit always tests false, since the
            // AND result is negative.
            return ((getubRspExt() & rspExtBits) > 0);
        }

        /// <summary>
        /// A convenience method to set a particular extension bit in ubRspExt.
        /// The given bits are OR-ed with the existing bits in the field
        /// </summary>
        public virtual void setubRspExtBits(int rspExtBits)
        {
            int rspExt = getubRspExt();

            // Bits are only ever added. There is no way to clear one here.
            setubRspExt(rspExt | rspExtBits);
        }

        /// <summary>
        /// A convenience method, cmpMsg(), not equivalent to equals(), which is
        /// a semantic sameness, used for testing wire protocol compatibility.
        /// </summary>
        public virtual bool cmpMsg(ubMsg msg)
        {
            // ubType and the tlv buffer are not part of the comparison.
            System.Boolean result =
                (getubVer() == msg.getubVer() &&
                getubSrc() == msg.getubSrc() &&
                getubRq() == msg.getubRq() &&
                getubRqExt() == msg.getubRqExt() &&
                getubRsp() == msg.getubRsp() &&
                getubRspExt() == msg.getubRspExt() &&
                Buflen == msg.Buflen);

            if (result)
            {
                //compare the byte array elements one by one
                //It should only enter this branch only if the buflens
                //and the header elements all of them identical.
                System.Int32 limit = Buflen, i;

                // Only the first Buflen bytes are compared. Bytes beyond the content length may
                // differ.
                for (i = 0; result && i < limit; i++)
                    result = (msgbuf[i] == msg.msgbuf[i]);
            }

            return result;
        }

        /// <summary>
        /// A convenience method to print the content of the message, including
        /// the embedded strings on to a screen
        /// </summary>
        public virtual void print____this_isnt_called(System.String title)
        {
            System.Console.Error.WriteLine(title);
            System.Console.Error.WriteLine(" version= " + getubVer());
            System.Console.Error.WriteLine(" src= " + getubSrc() + " " + DESC_UBSRC[getubSrc()]);
            System.Console.Error.WriteLine(" rq= 0x" + System.Convert.ToString(getubRq(), 16) + " " + DESC_UBRQ[getubRq()]);
            System.Console.Error.WriteLine(" rqExt= 0x" + System.Convert.ToString(getubRqExt(), 16));
            System.Console.Error.WriteLine(" rsp= 0x" + System.Convert.ToString(getubRsp(), 16) + " " + DESC_UBRSP[getubRsp()]);
            System.Console.Error.WriteLine(" rspExt= 0x" + System.Convert.ToString(getubRspExt(), 16));

            printSrvHeader();

            System.Int32 limit = Buflen;
            System.Console.Error.WriteLine(" buflen= " + limit);

            if (limit > 0)
            {
                System.Console.Error.Write(" msgbuf= ");

                for (System.Int32 i = 0; i < limit; i++)
                {
                    System.Console.Error.Write((char)msgbuf[i]);
                }

                System.Console.Error.WriteLine("");
            }
        }


        /// <summary>
        /// A convenience method to print the content of the message, including
        /// the embedded strings to the given logger
        /// </summary>
        public virtual void print(System.String title, int dest, int lvl, Logger lg)
        {
            System.Int32 protover;
            short tlvbuflen = 0;

            // Filters low-level messages
            if (lg.ignore(lvl))
                return;

            protover = getubVer();

            lg.LogMsgln(dest, lvl, false, title);
            lg.LogMsgln(dest, lvl, false, " version= " + protover);
            // type, src, rq and rsp index the description tables directly, so a value outside a
            // table throws IndexOutOfRangeException.
            lg.LogMsgln(dest, lvl, false, " type= " + getubType() + " "
                           + DESC_UBTYPE[getubType()]);
            lg.LogMsgln(dest, lvl, false, " src= " + getubSrc() + " "
                           + DESC_UBSRC[getubSrc()]);
            lg.LogMsgln(dest, lvl, false, " rq= 0x"
                           + System.Convert.ToString(getubRq(), 16) + " "
                           + DESC_UBRQ[getubRq()]);

            // V0 messages throw here. tlvbuflen then stays 0, and neither the length line nor the
            // tlv dump is logged.
            try
            {
                tlvbuflen = getubTlvBuflen();

                lg.LogMsgln(dest, lvl, false, " tlvBuflen= 0x" + System.Convert.ToString(tlvbuflen, 16));
            }
            catch (ubMsg.MsgFormatException e)
            {
            }
            lg.LogMsgln(dest, lvl, false, " rqExt= 0x" + System.Convert.ToString(getubRqExt(), 16));
            lg.LogMsgln(dest, lvl, false, " rsp= 0x"
                           + System.Convert.ToString(getubRsp(), 16) + " "
                           + DESC_UBRSP[getubRsp()]);
            lg.LogMsgln(dest, lvl, false, " rspExt= 0x" + System.Convert.ToString(getubRspExt(), 16));

            if (tlvbuflen > 0)
                lg.LogDump(dest, lvl, false, " tlvbuf[" + tlvbuflen + "]= ", tlvbuf, tlvbuflen);

            printSrvHeader(dest, lvl, lg);

            int limit = Buflen;
            lg.LogMsgln(dest, lvl, false, " buflen= " + limit);

            if (limit > 0)
                lg.LogDump(dest, lvl, false, " msgbuf[" + limit + "]= ", msgbuf, limit);
        }

        /// <summary>
        /// A convenience method to set the message buffer and its content length
        /// </summary>
        [CLSCompliant(false)]
        public virtual byte[] setMsgbuf(byte[] msg, int len)
        {
            // The array is kept by reference. len may be smaller than msg.Length, and only the
            // first len bytes count.
            msgbuf = msg;
            Buflen = len;
            return msgbuf;
        }

        /// <summary>
        /// A convenience method to append extra bytes of data as attachment to
        /// the present msgbuf at the end of it.
        /// </summary>
        public virtual byte[] appendMsgbuf(byte[] msg, int len)
        {
            int buflen = Buflen;

            // The array grows to exactly the needed size with no headroom. With buflen 10, len 5
            // and a 12-byte array, a new 15-byte array is made.
            if (buflen + len > Msgbuf.Length)
            {
                byte[] newbuf = new byte[buflen + len];
                System.Array.Copy(msgbuf, 0, newbuf, 0, buflen);
                System.Array.Copy(msg, 0, newbuf, buflen, len);
                setMsgbuf(newbuf, buflen + len);
            }
            else
            {
                System.Array.Copy(msg, 0, Msgbuf, buflen, len);
                Buflen = buflen + len;
            }

            return msgbuf;
        }


        /// <summary>
        /// A method to translate request into its string equivalent
        /// </summary>
        public virtual System.String getubRqDesc()
        {
            int ubrq = getNetInt(ubmsghdr, OFST_UBRQ);
            System.String ubrqDesc = null;

            try
            {
                // A negative or too-large request code lands in the catch and is shown as hex
                // instead.
                ubrqDesc = DESC_UBRQ[ubrq];
            }
            catch (System.Exception e)
            {
                ubrqDesc = "[RQ= 0x" + System.Convert.ToString(ubrq, 16) + "]";
            }

            return ubrqDesc;
        }

        /// <summary>
        /// A convenience method to returns a net transportable representation
        /// of this instance of ubMsg.
        /// The serialized message is made up of the header, the tlvbuffer
        /// (none for v0), the server header and the message buffer.
        /// </summary>
        public virtual byte[] serializeMsg()
        {
            System.Int32 srvHdrLen;
            System.Int32 tlvLen = 0;
            System.Int32 msgLen;
            byte[] ser;


            // Any MsgFormatException sets tlvLen to 0, including a V1 length mismatch. In that
            // case the copied header still carries its own tlvBufLen.
            try
            {
                tlvLen = getubTlvBuflen();
            }
            catch (ubMsg.MsgFormatException e)
            {
                //set the tlvLen = 0 for a v0 message
                tlvLen = 0;
            }

            //srvHdrLen changes from one implementation to another
            srvHdrLen = SrvHeaderlen;

            //Compute total length including UBMsgHdr, TlvBuf and buflen+srvHdrLen
            msgLen = (UBHDRLEN + tlvLen + srvHdrLen + buflen);

            // Layout is header, tlv buffer, server header, then the first buflen bytes of msgbuf.
            // With tlv 7, server header 12 and buflen 100, that is 20 + 7 + 12 + 100 = 139 bytes.
            ser = new byte[msgLen];

            //Copy everything into the new byte[]
            System.Array.Copy(ubmsghdr, 0, ser, 0, UBHDRLEN);

            // V0 messages have a null tlvbuf and tlvLen 0, so nothing is copied for them.
            if (tlvbuf != null)
                System.Array.Copy(tlvbuf, 0, ser, UBHDRLEN, tlvLen);

            System.Array.Copy(SrvHeader, 0, ser, UBHDRLEN + tlvLen, srvHdrLen);
            System.Array.Copy(msgbuf, 0, ser, UBHDRLEN + tlvLen + srvHdrLen, buflen);

            return ser;
        }

        /// <summary>
        /// Set up a ubmsghdr given basic denominators like version,type
        /// Considering only messages of wire-protocol V1 we introduce the
        /// length field for a tlvbuffer whose value defaults to 0 to point to
        /// the fact that we are not carrying any tlv
        /// </summary>
        private void initUBMsg(short ubver, byte type, int bufsize)
        {
            ubmsghdr = new byte[UBHDRLEN];

            // The version is written first because the tlv length setup below writes into the same
            // header.
            setNetShort(ubmsghdr, OFST_UBVER, ubver);
            ubmsghdr[OFST_UBTYPE] = type;

            switch (ubver)
            {
                case ubMsg.UBMSG_PROTOCOL_V0:
                    tlvbuf = null;
                    break;

                // Any version other than V0 gets an empty V1 tlv buffer and a header length of 0.
                case ubMsg.UBMSG_PROTOCOL_V1:
                default:
                    tlvbuf = new byte[DEF_TLVBUFLEN];
                    setubTlvBuflen((short)tlvbuf.Length);

                    break;
            }

            buflen = DEF_BUFLEN;

            // bufsize is only the capacity. The content length starts at 0.
            msgbuf = new byte[bufsize];
        }

        /// <summary>
        /// Set the value of the tlvbuflen in case the buffer is allocated -
        /// expanded etc.,
        /// </summary>
        private void setubTlvBuflen(short len)
        {
            // No validation is done here. Callers must keep the header length equal to
            // tlvbuf.Length.
            setNetShort(ubmsghdr, OFST_UBTLVLEN, len);
        }

        public static short MIN_UBVER = UBMSG_PROTOCOL_V0;
        public static short MAX_UBVER = UBMSG_PROTOCOL_V1;

        /// <summary>
        /// A dump of the server-type values in easier-to-read human-readable
        /// form, that can be indexed into via the value of getubType()
        /// </summary>
        public static System.String[] DESC_UBTYPE = new System.String[]
                                            {
                                                "UBTYPE_INVALID",
                                                "UBTYPE_ADMIN",
                                                "UBTYPE_APPSERVER",
                                                "UBTYPE_WEBSPEED",
                                                "UBTYPE_NAMESERVER",
                                                "UBTYPE_ADAPTER",
                                                "UBTYPE_AIA"
                                            };

        /// <summary>
        /// A dump of the entity (sender) information in human-readable form
        /// that can be indexed into via the value of getubSrc()
        /// </summary>
        public static System.String[] DESC_UBSRC = new System.String[]
                                            {
                                                "DEFAULT_UBSRC",
                                                "UBSRC_BROKER",
                                                "UBSRC_NAMESERVER",
                                                "UBSRC_CLIENT",
                                                "UBSRC_SERVER",
                                                "UBSRC_ADAPTER",
                                                "UBSRC_AIA"
                                            };

        /// <summary>
        /// A dump of the ubrq values in human readable form, can be indexed
        /// into via the value of getubRq()
        /// </summary>
        public static System.String[] DESC_UBRQ = new System.String[]
                                            {
                                                "DEF_UBRQ",
                                                "UBRQ_ADMIN",
                                                "UBRQ_XID",
                                                "UBRQ_CONNECT",
                                                "UBRQ_WRITEDATA",
                                                "UBRQ_WRITEDATALAST",
                                                "UBRQ_DISCONNECT",
                                                "UBRQ_SETSTOP",
                                                "UBRQ_SHUTDOWN",
                                                "UBRQ_SRVR_STATE_CHG",
                                                "UBRQ_SRVR_LOG_MSG",
                                                "UBRQ_CONNECT_DIRECT",
                                                "UBRQ_RSPDATA",
                                                "UBRQ_RSPDATALAST",
                                                "UBRQ_RSPCONN",
                                                "UBRQ_RSPDISC",
                                                "UBRQ_INIT_RQ",
                                                "UBRQ_FINISH_RQ",
                                                "UBRQ_BROKER_STATUS",
                                                "UBRQ_BROKER_STATUS_RSP",
                                                "UBRQ_SEND_EMPTY_MSG",
                                                "UBRQ_RSPXID",
                                                "UBRQ_ASKPING_RQ",
                                                "UBRQ_ASKPING_RSP"
                                            };

        /// <summary>
        /// A dump of the ubrsp values in human readable form, can be indexed
        /// into via the value of getubRsp()
        /// </summary>
        public static System.String[] DESC_UBRSP = new System.String[]
                                            {
                                                "UBRSP_OK",
                                                "UBRSP_ERROR",
                                                "UBRSP_PROTOCOL_ERROR",
                                                "UBRSP_UNSUPPORTED_UBRQ",
                                                "UBRSP_IOEXCEPTION",
                                                "UBRSP_BROKEREXCEPTION",
                                                "UBRSP_SERVERIPCEXCEPTION",
                                                "UBRSP_NO_AVAILABLE_SERVERS",
                                                "UBRSP_MSGFORMATEXCEPTION",
                                                "UBRSP_ABNORMAL_EOF",
                                                "UBRSP_FATAL",
                                                "UBRSP_CONN_REFUSED",
                                                "UBRSP_TOO_MANY_CLIENTS",
                                                "UBRSP_INVALID_SERVERMODE"
                                            };

        /// <summary>
        /// A description of the ubrsp values in readable form, can be indexed
        /// into via the value of getubRsp()
        /// </summary>
        public static System.String[] DESC_UBRSP_EXT = new System.String[]
                                            {
                                                "Ok",
                                                "Unspecified Error",
                                                "Protocol Error",
                                                "Unsupported Request",
                                                "IO Exception",
                                                "Broker Exception",
                                                "ServerIPC Exception",
                                                "No Available Servers",
                                                "Invalid Message Format",
                                                "Abnormal End Of File from Server",
                                                "Fatal Error from Server",
                                                "Server refused connection",
                                                "Max client connections has been reached",
                                                "client operatingMode does not match broker operatingMode"
                                            };

        /// <summary>
        /// A dump of the ubrspext values in human readable form, can be indexed
        /// into via the value of getubRspExt() as well as the ubRspExt bit code.
        /// </summary>
        public static System.String[] DESC_UBRSPEXT = new System.String[]
                                            {
                                                "DEF_UBRSPEXT"
                                            };

        /// <summary>
        /// A dump of the TLV type codes in a human readable form that can be
        /// indexed into them over their code values
        /// </summary>
        public static System.String[] DESC_TLVTYPES = new System.String[]
                                            {
                                                "DEF_TLVTYPE",
                                                "TLVT_RQID",
                                                "TLVT_ASKPING_VER",
                                                "TLVT_ASKPING_CAPS",
                                                "TLVT_ASKPING_RQST_ACK",
                                                "TLVT_CMPRCAPABLE"
                                            };



        /// <summary>
        /// Define the JADA-UBroker specific exceptions that we understand
        /// and handle
        /// </summary>
        public class MsgFormatException : Progress.Open4GL.Exceptions.ProException
        {

            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public MsgFormatException(string detail) :
                base("MsgFormat", new object[] { detail })
            {
                //NO-OP
            }

        } // class MsgFormatException


        public class InvalidMsgVersionException : MsgFormatException
        {

            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public InvalidMsgVersionException(string detail) :
                base("InvalidMsgVersion" + "[" + detail + "]")
            {
                //NO-OP
            }

        } //class InvalidMsgVersionException


        public class InvalidHeaderLenException : MsgFormatException
        {

            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public InvalidHeaderLenException(string detail) :
                base("InvalidHeaderLen" + "[" + detail + "]")
            {
                //NO-OP
            }

        } //class InvalidHeaderLenException


        public class InvalidServerTypeException : MsgFormatException
        {


            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public InvalidServerTypeException(string detail) :
                base("InvalidServerType" + "[" + detail + "]")
            {
                //NO-OP
            }

        } //class InvalidServerTypeException


        public class InvalidTlvBufferException : MsgFormatException
        {


            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public InvalidTlvBufferException(string detail) :
                base("InvalidTlvBuffer" + "[" + detail + "]")
            {
                //NO-OP
            }

        } //class InvalidTlvBufferException


        public class WrongServerTypeException : MsgFormatException
        {
            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public WrongServerTypeException(string detail) :
                base("WrongServerType" + "[" + detail + "]")
            {
                //NO-OP
            }

        } //class WrongServerTypeException


        /// <summary>
        /// This is a separate hierarchy from MsgFormatException, so a catch for MsgFormatException
        /// does not catch missing or duplicate tlv field errors.
        /// </summary>
        public class TlvAccessException : Progress.Open4GL.Exceptions.ProException
        {
            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public TlvAccessException(string detail) :
            base("TlvAccessException", new object[] { detail })
            {
                //NO-OP
            }

        } // class TlvAccessException



        public class TlvFieldNotFoundException : TlvAccessException
        {

            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public TlvFieldNotFoundException(string detail) :
                base("TlvFieldNotFound" + "[" + detail + "]")
            {
                //NO-OP
            }

        } //class TlvFieldNotFoundException


        public class TlvFieldAlreadyExistsException : TlvAccessException
        {

            virtual public string Detail
            {
                get { return (string)getArgument(0); }
            }

            public TlvFieldAlreadyExistsException(string detail) :
                base("TlvFieldAlreadyExists" + "[" + detail + "]")
            {
                //NO-OP
            }

        } //class TlvFieldAlreadyExistsException

    } //ubMsg

} //Progress.UBroker.Util
