using System;

namespace Progress.UBroker.Util
{


	/// <summary>An ubAppServerMsg object is the main object for CSMSSG Messages.
	/// This class is a subclass of ubMsg, which provides support for UBMSG.</summary>
	public class ubAppServerMsg : ubMsg, ubConstants
	{
		//CSMSSG_HEADER  (see cssrv.i include file of webspeedWc)
		private const int CSHDRLEN = 12;
		public const int CSMSSGHDRLEN = 4; // condcode(1)+errcode(2)+len(1)
		/// <summary>
		/// Header layout, 12 bytes big-endian: CSNET version at 0-1, seqnum at 2-5, msglen at 6-7,
		/// CSMSSG version at 8-9, handle at 10, msgcode at 11.
		/// </summary>
		private const int OFST_CSNETVER = 0;
		private const int OFST_SEQNUM = 2;
		private const int OFST_MSGLEN = 6;
		private const int OFST_CSMSSGVER = 8;
		private const int OFST_HANDLE = 10;
		private const int OFST_MSGCODE = 11;

		// Defaults.
		private const short CUR_CSNET_VER = 102;
		private const int DEF_SEQNUM = 0;
		private const short DEF_MSGLEN = 0;
		private const short CUR_CSMSSG_VER = 101;
		private const byte DEF_HANDLE = 0;
		/// <summary>
		/// Public and writable. Changing it alters the message code of every message built
		/// afterwards by the constructors below.
		/// </summary>
		public static byte DEF_MSGCODE = CSMSSG_OPEN4GL;

		// Message type supported
		public const int CSMSSG_CONNECT = 10;
		public const int CSMSSG_CONNECT_ACK = 11;
		public const int CSMSSG_DISCONN = 20;
		public const int CSMSSG_DISCONN_ACK = 21;
		public const int CSMSSG_SHUTDOWN = 30;
		public const int CSMSSG_SHUTDOWN_ACK = 31;
		public const int CSMSSG_STOP = 40;
		public const int CSMSSG_OPEN4GL = 70;
		public const int CSMSSG_OPEN4GL_ACK = 71;

		/// <summary>
		/// Kept parallel with DESC_MSGCODE by index. Reordering one without the other mislabels
		/// codes in printSrvHeader.
		/// </summary>
		public static int[] CSMSSG_MSGCODES = new int[]{
                									CSMSSG_CONNECT,
                									CSMSSG_CONNECT_ACK,
                									CSMSSG_OPEN4GL,
                									CSMSSG_OPEN4GL_ACK,
                									CSMSSG_DISCONN,
                									CSMSSG_DISCONN_ACK,
                									CSMSSG_SHUTDOWN,
                									CSMSSG_SHUTDOWN_ACK,
                									CSMSSG_STOP
                								};

		/// <summary>
		/// The trailing null is the end marker that msgcodeDesc stops on. It must stay the last
		/// entry, one beyond the nine codes.
		/// </summary>
		public static String[] DESC_MSGCODE = new String[]{
									"CSMSSG_CONNECT",
									"CSMSSG_CONNECT_ACK",
									"CSMSSG_OPEN4GL",
									"CSMSSG_OPEN4GL_ACK",
									"CSMSSG_DISCONN",
									"CSMSSG_DISCONN_ACK",
									"CSMSSG_SHUTDOWN",
									"CSMSSG_SHUTDOWN_ACK",
									"CSMSSG_STOP",
									null
								};

		// Offsets for fields specific to the CSMSSG_OPEN4GL_ACK.
		private const int OFST_4GL_COND_CODE = 0; //condition code
		private const int OFST_4GL_ERROR_CODE = 1; // error code
		/// <summary>
		/// The error message length is a 2-byte value at 3-4, with the text from 5. This matches
		/// the layout csmssgRspbuf builds.
		/// </summary>
		private const int OFST_4GL_ERR_MSG = 3; //Length prefix error message

		// Condition codes
		public const byte CS_COND_NONE = 0;
		public const byte CS_COND_ERROR = 1;
		public const byte CS_COND_STOP = 2;
		public const byte CS_COND_QUIT = 3;
		public const byte CS_COND_DEBUG = 4;
		
		// Flags for CSMSSG response to CSMSSG_CONNECT and CSMSSG_CONNECT_ACK

		/// <summary>
		/// Connection flag with value 2 (bit 1).
		/// </summary>
		public const byte CS_CONN_OKTODEBUG	= 0x0002; 


		/// <summary>Get the header length of CSSRV.  cshdrlen is not really a header determining factor
		/// but rather the offset into the overall msgbuf from where to read the data. 
		///</summary>
		public static int SrvHdrlen
		{
			get
			{
				return CSHDRLEN;
			}
		}

		/// <summary>cshdr is packed in big endian order.</summary>
		private byte[] csmsghdr; // 12 bytes

		/// <summary>Gets the Webspeed/AppServer header named CsnetVer.</summary>
		public virtual short CsnetVer
		{
			get
			{
				return getNetShort(csmsghdr, OFST_CSNETVER);
			}

			set
			{
				setNetShort(csmsghdr, OFST_CSNETVER, value);
			}
		}

		/// <summary>Gets the Webspeed/AppServer header named Seqnum.</summary>
		public virtual int Seqnum
		{
			get
			{
				return getNetInt(csmsghdr, OFST_SEQNUM);
			}

			set
			{
				setNetInt(csmsghdr, OFST_SEQNUM, value);
			}
		}

		/// <summary>
		/// Get the actual length of the message, which should not include the
		/// length of the csnetmsghdr. Meanwhile, the CSMSSGHDR length must
		/// be always added.
		///
		/// Now, msgLen must not be the length of the csnetmsghdr, but the
		/// length of the remained body and the csmssghdr.
		/// </summary>
		public virtual int Msglen
		{
			get
			{
				return getNetShort(csmsghdr, OFST_MSGLEN);
			}

			set
			{
				// Cast to short: lengths above 32767 wrap to negative values, and the getter
				// returns them sign-extended.
				setNetShort(csmsghdr, OFST_MSGLEN, (short) value);
			}
		}

		/// <summary>Gets the Webspeed/AppServer header named CsmssgVer.</summary>
		public virtual short CsmssgVer
		{
			get
			{
				return getNetShort(csmsghdr, OFST_CSMSSGVER);
			}

			set
			{
				setNetShort(csmsghdr, OFST_CSMSSGVER, value);
			}
		}

		/// <summary>Gets the Webspeed/AppServer header named Handle.</summary>
		public virtual byte Handle
		{
			get
			{
				return csmsghdr[OFST_HANDLE];
			}

			set
			{
				csmsghdr[OFST_HANDLE] = value;
			}
		}

		/// <summary>Gets the Webspeed/AppServer header named Msgcode.</summary>
		public virtual byte Msgcode
		{
			get
			{
				return csmsghdr[OFST_MSGCODE];
			}

			set
			{
				csmsghdr[OFST_MSGCODE] = value;
			}
		}

		/// <summary>Gets the Webspeed/AppServer header.</summary>
		public override byte[] SrvHeader
		{
			get
			{
				return getcshdr();
			}
		}

		/// <summary>Gets the length of the Webspeed/AppServer header.</summary>
		public override int SrvHeaderlen
		{
			get
			{
				return CSHDRLEN;
			}
		}

		/// <summary>Constructor that launches an initial buffer of 1K.</summary>
		public ubAppServerMsg(short ubver) : base(ubver, (byte) 2)
		{
			// The header starts with msglen 0 and DEF_MSGCODE. Callers set the real length and
			// code later, for example through setCsHeaders.
			initCSMsg(CUR_CSNET_VER, DEF_SEQNUM, DEF_MSGLEN, CUR_CSMSSG_VER, DEF_HANDLE, DEF_MSGCODE);
		}

		/// <summary>
		/// Integer constructor to launch an initial message buffer of any lenghth.
		/// </summary>
		public ubAppServerMsg(short ubver, int bufsize) : base(ubver, (byte) 2, bufsize)
		{
			initCSMsg(CUR_CSNET_VER, DEF_SEQNUM, DEF_MSGLEN, CUR_CSMSSG_VER, DEF_HANDLE, DEF_MSGCODE);
		}

		public ubAppServerMsg(short ubver, int msgcode, int seqnum, int msglen, int bufsize) : base(ubver, (byte) 2, bufsize)
		{
			// initCSMsg writes a default header, then setCsHeaders overwrites every field. msglen
			// is stored plus CSMSSGHDRLEN and msgcode replaces DEF_MSGCODE.
			initCSMsg(CUR_CSNET_VER, seqnum, DEF_MSGLEN, CUR_CSMSSG_VER, DEF_HANDLE, DEF_MSGCODE);
			setCsHeaders(seqnum, msglen, msgcode);
		}

		/// <summary>Constructor that allows the caller to provide a headers introducer, a header, 
		/// and a message buffer (not including the set of headers). The application can then pass to 
		/// its child stream so the child stream can read the response from the server.</summary>
		public ubAppServerMsg(byte[] ubhdr, byte[] tlvbuf, byte[] cshdr) : base(ubhdr, tlvbuf)
		{
			// The array is kept as given, with no copy or size check. The header properties index
			// up to 11, so it needs at least 12 bytes.
			this.csmsghdr = cshdr;
		}

		/// <summary>
		/// This method converts val to a network string (UTF-8) and then wraps it into another
		/// byte array that has leading length and a trailing null. The length includes the trailing
		/// null. This method is used in various places to convert from strings to a byte 
		/// array that holds a network string (Length-prefixed null-terminated UTF-8).
		/// </summary>
		public static byte[] newNetByteArray(String val)
		{
			byte[] baseByteArray = ubMsg.newNetByteArray(val);
			// Room for a 2-byte length, the text and a null byte. Three encoded bytes give 6. Null
			// gives 2, holding only a zero length.
			int totalLen = (baseByteArray == null) ? 2 : (baseByteArray.Length + 3);
			byte[] out_Renamed = new byte[totalLen];
			setNetString(out_Renamed, 0, baseByteArray);

			return out_Renamed;
		}

		/// <summary>
		/// Converts a Golbal character set string to a network string and returns the
		/// new index into s. A network string is a UTF-8 encoded string that is 
		/// prefixed with the length in Network Byte Order, and terminated by a NULL byte. A 
		/// null value encodes as 0 (length) with only the null byte as the body.
		/// </summary>
		public static int setNetString(byte[] s, int idx, String val)
		{
			byte[] b = ubMsg.newNetByteArray(val);
			return setNetString(s, idx, b);
		}

		/// <summary>
		/// Stores a network encoding of val in s at idx and 
		/// returns the new index into s. null values just set a length of 0.
		/// </summary>
		public static int setNetString(byte[] s, int idx, byte[] val)
		{
			// The stored length counts the trailing null, so 3 text bytes store 4. A null array
			// writes just the zero length, with no null byte.
			int valLen = (val == null) ? 0 : (val.Length + 1);
			setNetShort(s, idx, (short) valLen);
			idx += 2;
			if (val != null)
			{
				int valLenNoNull = val.Length;
				Array.Copy(val, 0, s, idx, valLenNoNull);
				s[idx + valLenNoNull] = 0;
				// Advances past the text and its null, so the returned index is idx + 2 +
				// val.Length + 1 relative to the incoming idx.
				idx += valLen;
			}
			return idx;
		}


		/// <summary>
		/// Gets the CSET String that has been encoded as a network string - i.e. prefixed with the length in
		/// Network Byte Order, UTF-8 encoded, and terminated with a null byte. 
		/// </summary>
		public static String getNetString(byte[] s, int idx)
		{
			String out_Renamed;
			int len = getNetShort(s, idx);
			idx += 2;
			// The stored length includes the null byte, so one less is decoded.
			out_Renamed = ubMsg.newNetString(s, idx, len - 1);
			return out_Renamed;
		}

		/// <summary>
		/// Skips over a network string that has been encoded as a network string - i.e. prefixed with the length in
		/// Network Byte Order, UTF-8 encoded, and terminated with a null byte. 
		/// </summary>
		public static int skipNetString(byte[] s, int idx)
		{
			int len = getNetShort(s, idx);
			// The stored length already covers the null byte. A length of 4 at idx 10 returns 16,
			// the first byte after the string.
			idx += len + 2;
			return idx;
		}

		/// <summary>
		/// Make the csmssgrspbuf for CSMSSG body response. This method 
		/// is used in sendacknack_connect, sendacknack_ack to get the buffer 
		/// for "result of error" and "version info".
		/// </summary>
		public static byte[] csmssgRspbuf(int cond, int err, String s)
		{
			int errBufLen;
			byte[] buf;
			bool hasTermNull = false;

			// Each char is cut to its low 8 bits, not UTF-8 encoded, so only characters below 256
			// survive unchanged.
			char[] cs = (s == null) ? new char[0] : s.ToCharArray();
			byte[] errBytes = new byte[cs.Length];
			for (int i = 0; i < cs.Length; i++)
			{
				errBytes[i] = (byte) cs[i];
			}
            errBufLen = (s == null) ? 0 : (errBytes.Length + 1);

			// Layout: [0] condition, [1-2] error code, [3-4] text length including null, text from
			// 5, then a null. "ab" gives 8 bytes with length 3. Null gives 5 bytes with length 0.
			buf = new byte[errBufLen + 1 + 2 + 2]; //include 5-byte error header
			buf[0] = (byte) cond;
			setNetShort(buf, OFST_4GL_ERROR_CODE, (short) err);
			setNetShort(buf, 3, (short) errBufLen);

			if (s != null)
			{
				byte[] bytes;
				char[] chars = s.ToCharArray();
				bytes = new byte[chars.Length];
				for (int i = 0; i < bytes.Length; i++)
				{
					bytes[i] = (byte) chars[i];
				}

				byte[] chars2;
				byte[] errBytes2;
				char[] chars3 = s.ToCharArray();
				chars2 = new byte[chars3.Length];
				for (int i = 0; i < chars2.Length; i++)
				{
					chars2[i] = (byte) chars3[i];
				}
				errBytes2 = new byte[chars2.Length];
				Array.Copy(chars2, 0, errBytes2, 0, chars2.Length);

				Array.Copy(bytes, 0, buf, 5, errBytes2.Length);
				// New arrays are already zeroed; this writes the terminator explicitly at the last
				// byte.
				buf[buf.Length - 1] = 0;
			}
			return buf;
		}

		/// <summary>Gets the Webspeed/Appserver header.</summary>
		public virtual byte[] getcshdr()
		{
			return this.csmsghdr;
		}

		/// <summary>Sets the Webspeed/Appserver header.</summary>
		public virtual void setcshdr(byte[] hdr)
		{
			this.csmsghdr = hdr;
		}

		/// <summary>Sets all the CS-related headers.</summary>
		public virtual void setCsHeaders(int seqnum, int msg_len, int msg_code)
		{
			CsnetVer = CUR_CSNET_VER;
			Seqnum = seqnum;
			// The wire length covers the body plus the 4-byte CSMSSG header, so pass the body
			// length alone: 100 is stored as 104.
			msg_len += CSMSSGHDRLEN;
			Msglen = msg_len;
			CsmssgVer = CUR_CSMSSG_VER;
			Handle = DEF_HANDLE;
			Msgcode = (byte) msg_code;
		}

		/// <summary>
		/// Gets the condition code that is the response from the application server.
		/// </summary>
		public virtual byte get4GLCondCode()
		{
			// These offsets index Msgbuf from the base class, the body after the headers, not
			// csmsghdr.
			byte[] b = Msgbuf;
			return b[OFST_4GL_COND_CODE];
		}

		/// <summary>
		/// Sets the condition code in response to the application server.
		/// </summary>
		public virtual void set4GLCondCode(byte condcode)
		{
			byte[] b = Msgbuf;
			b[OFST_4GL_COND_CODE] = condcode;
		}

		/// <summary>Gets the 4GL Error code that is specific to the application server.</summary>
		public virtual byte get4GLErrCode()
		{
			byte[] b = Msgbuf;
			// A 2-byte field is read but only its low 8 bits are returned; 300 comes back as 44.
			return (byte) getNetShort(b, OFST_4GL_ERROR_CODE);
		}

		/// <summary>Sets the 4GL error code specific to the application server.</summary>
		public virtual void set4GLErrCode(short errcode)
		{
			byte[] b = Msgbuf;
			setNetShort(b, OFST_4GL_ERROR_CODE, errcode);
		}

		/// <summary>
		/// Gets the error message that resulted from an error condition raised by the application server.
		/// </summary>
		public virtual String get4GLErrMsg()
		{
			byte[] b = Msgbuf;
			return getNetString(b, OFST_4GL_ERR_MSG);
		}

		/// <summary>
		/// Gets the flags that the application server will return in response to a successful
		/// establishment of a connection with it.
		/// </summary>
		public virtual byte get4GLConnAckFlags()
		{
			byte[] b = Msgbuf;
			// The flags byte follows the error message: its 2-byte length at 3, then that many
			// bytes. A stored length of 4 puts the flags at 9.
			int idx = OFST_4GL_ERR_MSG + 2 + getNetShort(b, OFST_4GL_ERR_MSG);
			return b[idx];
		}

		/// <summary>
		/// Sets the flags that the application server will return in response 
		/// to a successful establishment of a connection with it.  The client will
		/// not set this, but rather the server.  We set it here only for testing 
		/// purposes.
		/// </summary>
		public virtual void set4GLConnAckFlags(byte flags)
		{
			byte[] b = Msgbuf;
			int idx = OFST_4GL_ERR_MSG + 2 + getNetShort(b, OFST_4GL_ERR_MSG);
			b[idx] = flags;
		}

		/// <summary>Compares the headers and the message buffer to the passed message body.</summary>
		public virtual bool cmpMsg(ubAppServerMsg msg)
		{
			// Seqnum is not compared, so messages that differ only by sequence number compare
			// equal.
			bool same = base.cmpMsg(msg);
			if (same)
				same = CsnetVer == msg.CsnetVer && 
						Msglen == msg.Msglen && 
						CsmssgVer == msg.CsmssgVer && 
						Handle == msg.Handle && 
						Msgcode == msg.Msgcode;
			return same;
		}

		public override void printSrvHeader()
		{
			Console.Error.WriteLine(" CSNET ver= " + CsnetVer);
			Console.Error.WriteLine(" seqnum= " + Seqnum);
			Console.Error.WriteLine(" msglen= " + Msglen);
			Console.Error.WriteLine(" CSMSSG ver= " + CsmssgVer);
			Console.Error.WriteLine(" handle= " + Handle);
			Console.Error.WriteLine(" msgcode= " + Msgcode + " " + msgcodeDesc(Msgcode));
		}

		public override void printSrvHeader(int dest, int lvl, Logger lg)
		{
			lg.LogMsgln(dest, lvl, false, " CSNET ver= " + CsnetVer);
			lg.LogMsgln(dest, lvl, false, " seqnum= " + Seqnum);
			lg.LogMsgln(dest, lvl, false, " msglen= " + Msglen);
			lg.LogMsgln(dest, lvl, false, " CSMSSG ver= " + CsmssgVer);
			lg.LogMsgln(dest, lvl, false, " handle= " + Handle);
			lg.LogMsgln(dest, lvl, false, " msgcode= " + Msgcode + " " + msgcodeDesc(Msgcode));
		}

		private void  initCSMsg(short csnetver, int seqnum, short msglen, short csmssgver, byte handle, byte msgcode)
		{
			// Always allocates a fresh 12-byte header, replacing any array passed in earlier.
			csmsghdr = new byte[CSHDRLEN];
			setNetShort(csmsghdr, OFST_CSNETVER, csnetver);
			setNetInt(csmsghdr, OFST_SEQNUM, seqnum);
			setNetShort(csmsghdr, OFST_MSGLEN, msglen);
			setNetShort(csmsghdr, OFST_CSMSSGVER, csmssgver);
			csmsghdr[OFST_HANDLE] = handle;
			csmsghdr[OFST_MSGCODE] = msgcode;
		}

		private String msgcodeDesc(int code)
		{
			String desc;
			int i = 0;
			// Walks until the null end marker. A code not in CSMSSG_MSGCODES returns null, which
			// string concatenation prints as empty.
			for (desc = DESC_MSGCODE[i]; desc != null; desc = DESC_MSGCODE[++i])
			{
				if (code == CSMSSG_MSGCODES[i])
				{
					break;
				}
			}
			return desc;
		}
	}
}
