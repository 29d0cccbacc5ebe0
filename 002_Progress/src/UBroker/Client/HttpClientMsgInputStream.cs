using System;
using Progress.UBroker.Util;

namespace Progress.UBroker.Client
{

	/// <summary> The HttpClientMsgInputStream will accept response messages from the HttpClientProtocol
	/// object that corresponds to the input stream of an HttpWebResponse.  
	/// The format and content of these messages depends of the type of Server 
	/// with which this object is being used.
	/// </summary>
	public class HttpClientMsgInputStream : ubConstants, IubMsgInputStream
	{
		private HttpClientProtocol m_parentHandler = null;
		private Logger m_log = null;
		private int m_logDest = 0;
		private int m_streamTraceLevel = 6;  // Local default is 6
		private bool m_inMessageStream = false;


		private UBMessageResponse m_httpResponse = null;
		private int m_serverType = 0;
		private bool m_emulateAbnormalEOF = false;

		/// Constructor HttpClientMsgInputStream
		/// 
		/// @param in
		/// 
		public HttpClientMsgInputStream(HttpClientProtocol parent)
		{
			if (parent == null)
			{
				throw new System.NullReferenceException("Null protocol handler");
			}
			m_parentHandler = parent;
			m_log = m_parentHandler.loggingObject();
			m_logDest = m_parentHandler.loggingDestination();
		}

		/// Since the buffers are managed external to the object, the buffers will be
		/// garbage collected if no longer used.  The m_parentHandler should not be
		/// finalized until the connection is closed, where the InputStream should
		/// not accessed by the caller.  Therefore, the parent handler should not be
		/// finalized until the CODO has released it.
		/// 
		[CLSCompliant(false)]
		protected void finalize()
		{
			close();
		}

		public int MsgBufferSize
		{
			get
			{
				return available();
			}
			set
			{
			}
		}
		public int LoggingTraceLevel
		{
			get
			{
				return m_streamTraceLevel;
			}
			set
			{
			    m_streamTraceLevel = value;
			}
		}
		
		public  void  setMsgBufferSize(int newBufferSize) { return; }
		public  int getMsgBufferSize() { return available(); }

		public  void  setLoggingTraceLevel(int newTraceLevel) { m_streamTraceLevel = newTraceLevel; }
		public  int getLoggingTraceLevel() { return m_streamTraceLevel; }


		/// Reads a ubMsg from the received message
		/// <returns>The ubMsg from the received message.
		/// 
		/// </returns>
		public ubMsg readMsg()
		{
			ubAppServerMsg rMsg = null;

			// A new HTTP response is fetched only when none is held or the current one is fully
			// consumed, so one response body can yield several ubMsgs across calls.
			if (m_httpResponse == null || m_httpResponse.getLength() == 0)
			{
				m_log.LogMsgln(m_logDest, 6, true, "readMsg calling readNextHttpMessage().");
				readNextHttpMessage();
			}


			try
			{
			    
				rMsg = (ubAppServerMsg) readUBMsg();
				
				int ubRqMsg = rMsg.getubRq();
				// Request code 12 marks this stream as being inside a message stream.
				if (12 == ubRqMsg)
				{
				    m_inMessageStream = true;
				}
				
				if (!m_log.ignore(5))
				{
					string apMsg = "unknown";
					int temp = rMsg.Msgcode;
					for (int i = 0; i < Progress.UBroker.Util.ubAppServerMsg.CSMSSG_MSGCODES.Length; i++) {
						if (temp == Progress.UBroker.Util.ubAppServerMsg.CSMSSG_MSGCODES[i]) {
							apMsg = Progress.UBroker.Util.ubAppServerMsg.DESC_MSGCODE[i];
							break;
						}
					}
					m_log.LogMsgln(m_logDest, 5, true, "Read ubAppServerMsg, apMsg: " + apMsg + " ; ubMsg: " + rMsg.getubRqDesc());
				}
				// Do not use the getUBRsp() function as it will throw the
				// exception in case of server error.
				// This error handling will be performed in the centralized code in receiveUbMessage

				if (1 == rMsg.getubRsp()) 
				{
					// We need to close the HTTP connection here.  The CODO_Object should be calling abortHttpConnection, but
					// that isn't happening at this point.  So this delivery will close the connection, but also force the CODO
					// to ackonowledge that the connection is closed, so the next CODO_Transport can open a new connection
					// without error.
					m_log.LogMsgln(m_logDest, 5, true, 
						"Error detected in ubMsg respsonse, closing " + m_parentHandler.protocolName() + 
						" connection.");
					m_parentHandler.closeHttpConnection(null, m_parentHandler);
					string details = "N/A";
					try 
					{
						details = rMsg.get4GLErrMsg();
					}
					catch (System.Exception ) {}
					
					NetworkProtocolException ex = new NetworkProtocolException(12L, m_parentHandler.protocolName(), details);
					m_log.LogStackTrace(m_logDest, 1, false, "", ex);
					throw ex;
				}
				// Request code 20 is checked after the error check, so such a message returns null
				// to the caller instead of a message.
				if (20 == ubRqMsg)
					rMsg = null;
			}
			catch (NetworkProtocolException ex)
			{
				m_log.LogMsgln(m_logDest, 5, false, "Reading response: " + ex.Message);
				throw ex;
			}
			catch (System.IO.IOException ex)
			{
				m_log.LogMsgln(m_logDest, 5, false, "IOException reading AppServer message: " + ex.Message);
				throw ex;
			}
			catch (ubMsg.MsgFormatException ex)
			{
				m_log.LogMsgln(m_logDest, 5, false, "Invalid AppServer message format: " + ex.Message);
				throw ex;
			}
			catch (System.Exception ex)
			{
				System.Console.WriteLine(ex.StackTrace);
				// Any other failure is wrapped as a code 0 NetworkProtocolException that keeps the
				// original as its inner exception.
				NetworkProtocolException nex = new NetworkProtocolException(0L, m_parentHandler.protocolName(), "Reading response: " + ex.Message, ex);
				m_log.LogStackTrace(m_logDest, 1, false, "", nex);
				throw nex;
			}

			return rMsg;
		}

		/// Returns 
		/// <returns>The number of bytes remaining in the message buffer
		/// 
		/// </returns>
		public int available()
		{
			int avail = 0;

			try
			{
				if (m_httpResponse == null)
				{
					// This should never happen.  This instance of the HttpClientMsgInputStream should not be usable until
					// the Response Message has been received.
					avail = m_parentHandler.available();
				}
				else
				{
					avail = m_httpResponse.getLength();
					// A held response with no bytes left falls back to the parent handler's count.
					if (avail == 0)
					{
						// This may change in the future, but for now we'll treat it as though there
						// is more data on the wire.
						avail = m_parentHandler.available();
					}
				}
			}
			catch (System.Exception)
			{
			}
            	return avail;
		}

		public void close()
		{
			if (!m_log.ignore(5))
				m_log.LogMsgln(m_logDest, 5, true, "Closing HttpClientMsgInputStream.");
			
			// close() may run twice, once from the caller and once from finalize(), so the
			// response is only cleared when still held.
			if (m_httpResponse != null)
			{
				// For now, this method nulls all local references
				// so the garbage collecor can release buffers.
				m_httpResponse.m_ubMsgResponse = null;
				m_httpResponse = null;
			}
			m_parentHandler.releaseMsgInputStream();
		}

		public void setStop()
		{
			try 
			{
				// The flag is set only while unread bytes remain in the current response. With no
				// response held, the resulting exception is caught and logged. The flag takes
				// effect at the end of the next readUBMsg.
				if (0 < m_httpResponse.getLength())
				{
					m_emulateAbnormalEOF = true;
				}
			}
			catch (System.Exception e)
			{
				if (!m_log.ignore(5))
					m_log.LogMsgln(m_logDest, 5, true, "setStop() encountered an exception: " + e.Message);
			}
			return;
		}

		protected void readNextHttpMessage()
		{
			// If we have a previous Response, clear the references.
			if (m_httpResponse != null)
			{
				// For now, this method nulls all local references
				// so the garbage collecor can release buffers.
				m_httpResponse.m_ubMsgResponse = null;
				m_httpResponse = null;
			}
			try
			{
			    if (!m_log.ignore(5))
					m_log.LogMsgln(m_logDest, 5, true, "Getting the next HTTP response message");
				m_httpResponse = m_parentHandler.getUbResponseMessage();
			}
			catch (NetworkProtocolException ex)
			{
				// Close the connection here because we don't want the next CODO_Protocol
				// to use a stale connection.
				close();
				throw ex;
			}
			catch (System.Exception ex)
			{
				NetworkProtocolException nex = new NetworkProtocolException(0L, m_parentHandler.protocolName(), "Getting response message: " + ex.Message, ex);
				m_log.LogStackTrace(m_logDest, 1, false, "", nex);
				close();
				throw nex;
			}
			// Get the content length as a string.  using a string so we don"t have to deal with potential exceptions in the log message.
			// This is in a try/catch because it _should_ be there, but if it's not, getHeader throws an NPE when parsing the string 
			// to an integer.  And I don't want the logging function to cause that exception.
			string s_contentLen = null;
			try
			{
				s_contentLen = m_httpResponse.m_ubMsgResponse.getHeader("Content-Length");
			}
			catch (System.Exception ) {}
			
			if (null == s_contentLen) s_contentLen = "unknown";
			if (!m_log.ignore(5))
				m_log.LogMsgln(m_logDest, 5, true, "HTTP Input stream now has : " + s_contentLen + " bytes available for reading.");
		}


		/// Reads a single ubMsg from the Http connection stream.
		/// 
		/// <returns> The ubMsg
		/// 
		/// </returns>
		private ubMsg readUBMsg()
		{
			ubMsg umsg = null;
		    byte[] ubhdrmsg = null;
			byte[] tlvbuf = null;
			byte[] srvhdr = null;
			
			// The lock keeps header, TLV block, server header and body of one message contiguous
			// when threads read concurrently.
			lock (this)
			{
				if (!m_log.ignore(m_streamTraceLevel))
					m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, "readUBMsg()");
				
				// For the ubMsg header, we don't know what version we need until this
				// code reads the header and verifies the contents.

				ubhdrmsg = readubhdr();
				
				// The TLV length comes from the header, so the header must be read first. On a
				// format error this yields null, which is passed on to the message constructor.
				tlvbuf = readtlvbuf(ubhdrmsg);

				int ubType = ubMsg.getubType(ubhdrmsg);
				
				int msglen = 0;
				// ubType 2 accepts server types 0, 2, 3 and 4, and ubType 3 accepts only server
				// type 1. Every other ubType is rejected outright.
				switch (ubType)
				{
					case 2: 
												if (m_serverType != 0	 &&
													m_serverType != 4	 &&
													m_serverType != 2	 &&
													m_serverType != 3
												)
												{
													m_log.LogMsgN(m_logDest, 1, true, 8555, new System.Object[]{ubMsg.DESC_UBTYPE[ubType], ubConstants_Fields.STRING_SERVER_TYPES[m_serverType]});
													throw new ubMsg.WrongServerTypeException("ServerType=(" + ubMsg.getubType(ubhdrmsg) + ") not supported for this broker");
												}
												srvhdr = readsrvhdr(ubAppServerMsg.SrvHdrlen);
												umsg = new ubAppServerMsg(ubhdrmsg, tlvbuf, srvhdr);
												// The body read is Msglen less 4, e.g. a Msglen of
												// 104 reads 100 body bytes.
												msglen = ((ubAppServerMsg)umsg).Msglen - 4;
												break;

					case 3:
					                            if (m_serverType != 1)
												{
													m_log.LogMsgN(m_logDest, 1, true, 8555, new System.Object[]{ubMsg.DESC_UBTYPE[ubType], ubConstants_Fields.STRING_SERVER_TYPES[m_serverType]});
													throw new ubMsg.WrongServerTypeException("ServerType=(" + ubMsg.getubType(ubhdrmsg) + ") not supported for this broker");
												}
					                            srvhdr = readsrvhdr(ubWebSpeedMsg.SrvHdrlen);
					                            umsg = new ubWebSpeedMsg(ubhdrmsg, tlvbuf, srvhdr);
					                            msglen = ((ubWebSpeedMsg) umsg).getwsMsglen();
					                            break;
					
					case 1:
					case 4:
					default: throw new ubMsg.InvalidServerTypeException("ServerType=(" + ubMsg.getubType(ubhdrmsg) + ") not supported");
				}
				// A zero or negative length leaves the message without a body read.
				if (msglen > 0)
					msglen = readMsgbuf(umsg, msglen);

				if (m_emulateAbnormalEOF)
				{
					m_emulateAbnormalEOF = false;
					// The flag is cleared even when the message is not request 12. When it is
					// request 12, the response code becomes 9 and the rest of the response is
					// skipped, so the next readMsg fetches a new response.
					if (12 == umsg.getubRq())
					{
						umsg.setubRsp(9);
						if (!m_log.ignore(6))
							m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, "readUBMsg() is emulating AbnormalEOF");
						m_httpResponse.Seek(m_httpResponse.getLength());
					}
				}
			}

			return umsg;
		}

		/// Reads the ubMsg header from the socket buffer
		/// 
		/// <returns> The ubMsg header
		/// 
		/// </returns>
		private byte[] readubhdr()
		{
			byte[] ubhdr = new byte[20];
			// Only 2 bytes are read before checkubVer, so the version is validated before the
			// other 18 bytes of the 20-byte header are read.
			readstream(ubhdr, 0, 2);

			Progress.UBroker.Util.ubMsg.checkubVer(ubhdr);

			readstream(ubhdr, 2, ubhdr.Length - 2);
			
			if (!m_log.ignore(6))
				m_log.LogDump(m_logDest, 6, false, "readubhdr", ubhdr, ubhdr.Length);
			

			return ubhdr;
		}

		/// Reads the TLV block from the socket buffer based on the ubhdr parameter
		/// 
		/// </summary>
		/// <param name="ubhdr">    byte array holding the ubMsg header
		/// </param>
		/// <returns> The TLV block of the message or 'null' if the buffer length is wrong.
		/// 
		/// </returns>
		private byte[] readtlvbuf(byte[] ubhdr)
		{
			byte[] tlvbuf;
			
			try
			{
				int tlvbuflen = ubMsg.getubTlvBuflen(ubhdr);
				// The length is checked against the bytes left in the response before allocating,
				// so a bad header length fails with an IOException instead of sizing a buffer
				// beyond the body.
				checkRemaining(tlvbuflen);
				tlvbuf = new byte[tlvbuflen];
				
				// We require a non-zero buffer len in the ubMsg.  readubhdr has already verified this.
				if (tlvbuflen > 0)
				{
					readstream(tlvbuf, 0, tlvbuflen);
					if (!m_log.ignore(m_streamTraceLevel))
						m_log.LogDump(2, m_streamTraceLevel, true, "readtlvbuf", tlvbuf, tlvbuflen);
				}
			}
			catch (ubMsg.MsgFormatException)
			{
				tlvbuf = null;
			}

			return tlvbuf;
		}

		private void readsrvhdr(ubMsg msg)
		{
			readstream(msg.SrvHeader, 0, msg.SrvHeaderlen);
			if (!m_log.ignore(m_streamTraceLevel))
				m_log.LogDump(m_logDest, m_streamTraceLevel, false, "readsrvhdr", msg.SrvHeader, msg.SrvHeaderlen);
			return;
		}

		private byte[] readsrvhdr(int srvhdrlen)
		{
			byte[] srvHeader = new byte[srvhdrlen];
			readstream(srvHeader, 0, srvhdrlen);
			if (!m_log.ignore(m_streamTraceLevel))
				m_log.LogDump(m_logDest, m_streamTraceLevel, false, "readsrvhdr", srvHeader, srvhdrlen);
			return srvHeader;
		}

		/// Reads the ubMsg body
		/// 
		/// </summary>
		/// <param name="msg">  The ubMsg within which the data should be stored.
		/// </param>
		/// <param name="buflen">The number of bytes to read, and store in the msg's msgbuffer
		/// </param>
		/// <returns> The number of bytes read
		/// 
		/// </returns>
		private int readMsgbuf(ubMsg msg, int buflen)
		{
		    byte[] msgbuf;
		    byte[] uncmsgbuf = null;

			int ulen = buflen;
			checkRemaining(buflen);
		    msgbuf = new byte[buflen];
			
			// We require a non-zero body from the server, so buflen is never equal to zero.
			readstream(msgbuf, 0, buflen);
			if (!m_log.ignore(m_streamTraceLevel))
			{
				if (m_log.isOptSet(256))
				    m_log.LogDump(2, m_streamTraceLevel, true, "readMsgbuf[" + buflen + "]", msgbuf, 
								  buflen > 64 ? 64 : buflen);
				else
				    m_log.LogDump(2, m_streamTraceLevel, true, "readMsgbuf[" + buflen + "]", msgbuf, buflen);
			}


			string progUncmpLen = null;
			try
			{
				// The presence of TLV field 2 marks a compressed body. Its value is the
				// uncompressed length as a decimal string.
				progUncmpLen = msg.getTlvField_NoThrow((short) 2);
			}
			catch (ubMsg.InvalidMsgVersionException) { }
			if (null != progUncmpLen)
			{
				try
				{
					ulen = System.Convert.ToInt32(progUncmpLen);
				}
				catch (System.Exception e2)
				{
					m_log.LogStackTrace(2, 1, true, "COMPRESSION: Exception reading uncompressed length", e2);
					throw e2;
				}

				try
				{
					uncmsgbuf = MessageCompressor.UnCompressBytes(msgbuf, 0, msgbuf.Length);
				}
					
				catch (System.Exception e) 
				{
					CompressionException ex = new CompressionException("COMPRESSION: Fatal decompression error occurred", e);
					m_log.LogStackTrace(2, 1, true, e.Message, ex);
					throw ex;
				}
				// On a length mismatch the decompressed bytes are discarded and the raw received
				// body is stored instead.
				if (uncmsgbuf.Length != ulen)
				{
					m_log.LogMsg(2, 1, true, "VIOLATION: Decompression at target resolved " + uncmsgbuf.Length + " of " + ulen + " source bytes");
					uncmsgbuf = null;
				}
			}
			if (uncmsgbuf != null)
			{
				m_log.LogMsg(2, 3, true, "COMPRESSION: received compressed message length = " + buflen + "; uncompressed length = " + ulen);
				msg.setMsgbuf(uncmsgbuf, ulen);
			}
			else
			{
				m_log.LogMsg(2, 3, true, "COMPRESSION: received message was not compressed.");
				msg.setMsgbuf(msgbuf, buflen);
			}

			// The received (possibly compressed) length is returned, not ulen.
			return buflen;
		}

		/// Reads a specific number of bytes from the socket buffer
		/// 
		/// </summary>
		/// <param name="msgbuf">   byte array to be used for storing data read from socket
		/// </param>
		/// <param name="ofst">     offset within msgbuf to be used when storing data
		/// </param>
		/// <param name="len">      number of bytes to read from the socket
		/// 
		/// </param>
		private void readstream(byte[] msgbuf, int ofst, int len)
		{				
		    int rlen = len;
			int n = 0;
			
            // Read may return fewer bytes than asked, so the loop continues at the offset already
            // filled. For example, with len 20 and 8 bytes read, the next read targets ofst+8 for
            // 12 bytes.
            while(rlen > 0)
			{
				try
				{
					n = m_httpResponse.Read(msgbuf, ofst + (len - rlen), rlen);
					if (!m_log.ignore(6))
						m_log.LogMsgln(m_logDest, 6, false, "HTTP input stream has " + m_httpResponse.getLength() + " bytes remaining.");
				}
				catch (System.IO.IOException ioe)
				{
					if (!m_log.ignore(5))
						m_log.LogMsgln(m_logDest, 5, true, "read() IOException in readstream : " + ioe.Message + " : got= " + n + " need= " + rlen);
					throw ioe;
				}
				
				// A read of zero or fewer bytes means the response ended before len bytes arrived.
				if (n <= 0)
				{
					m_log.LogMsgln(m_logDest, 6, true, "readstream() detected premature EOF");
					throw new System.IO.IOException("Premature EOF reading HTTP response: got= " + (len - rlen) + " need= " + len);
				}
				
				rlen -= n;
			}
		}

		/// Verifies that a length read from a message header does not exceed
		/// the number of bytes remaining in the HTTP response.
		private void checkRemaining(int len)
		{
			// getLength is treated here as the count of unread bytes left in the response.
			int remaining = m_httpResponse.getLength();
			if (len > remaining)
				throw new System.IO.IOException("Message length " + len + " exceeds the " + remaining + " bytes remaining in the HTTP response");
		}
	}
}
