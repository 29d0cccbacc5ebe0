using System;
using Progress.UBroker.Util;

namespace Progress.UBroker.Client
{
	/// <summary> 
	/// The HttpClientMsgOutputStream will collect the data it is sent and upon flush()
	/// or close() will send the data to the associated HtpClientProtocol object to transmit
	/// the message via the appropriate communication protocol.
	/// Given the nature of the HTTP/AppServer interface, there is really no way to use this
	/// object for anything other than exactly one message delivery per invocation. That is,
	/// when the stream is closed or flush()ed, all streaming data will be sent to the server.
	/// </summary>
	public class HttpClientMsgOutputStream : IubMsgOutputStream
	{
		private const int INITIAL_SIZE = 65536;
		
		private Logger m_log;
		private HttpClientProtocol m_parentHandler = null;
		/// <summary>
		/// This size only bounds nothing locally. setMsgBufferSize only ever grows it, while the
		/// MsgBufferSize setter assigns any value.
		/// </summary>
		private int m_msgBufferSize = INITIAL_SIZE;
		private int m_logDest = 0;
		private int m_streamTraceLevel = 6;  // Local default is 6
		private int m_lastUbMsgRequestCode = 0;
		
		private byte[] data = null;
		private String m_ccid = null;
		
		/// <summary> Constructor initializes instance variables.
		/// </summary>
		public HttpClientMsgOutputStream(HttpClientProtocol parent)
		{
			if (parent == null)
			{
				throw new System.NullReferenceException("Null parent protocol handler");
			}
			m_parentHandler = parent;
			m_log = m_parentHandler.loggingObject();
			m_logDest = m_parentHandler.loggingDestination();
		}
		
		public int MsgBufferSize
		{
			get
			{
				return m_msgBufferSize;
			}
			set
			{
				m_msgBufferSize = value;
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
		public string CCID
		{
			get
			{
				return m_ccid;
			}
			set
			{
				m_ccid = value;
			}
		}

		public int lastUbMsgRequestCode() { return m_lastUbMsgRequestCode; }


		public byte[] getData() { return data; }

		public void flushMsg()
		{
			reset();
		}

		public void reset()
		{
			data = null;
		}

		public void close()
		{
			if (!m_log.ignore(5))
				m_log.LogMsgln(m_logDest, 5, true, "Closing HttpClientMsgOutputStream.");
			
			m_parentHandler.releaseMsgOutputStream();
		}

		public void setMsgBufferSize(int newBufferSize)
		{
			if (newBufferSize > m_msgBufferSize)
				m_msgBufferSize = newBufferSize;
		}
		public int getMsgBufferSize() { return m_msgBufferSize; }

		public void setLoggingTraceLevel(int newTraceLevel) { m_streamTraceLevel = newTraceLevel; }
		public int getLoggingTraceLevel() { return m_streamTraceLevel; }

		public void writeMsg(ubMsg msg)
		{
			// The request code is recorded before sending so the parent handler can query
			// lastUbMsgRequestCode during the send. It returns to 0 only after a send succeeds.
			m_lastUbMsgRequestCode = msg.getubRq();

			// Log the message name only when stream logging is enabled.
			if (!m_log.ignore(5))
			{
				logMsgCode(msg);
			}

			try
			{
				// serialize the message for transmission
				byte[] marshalledMsg = msg.serializeMsg();
				
				byte[] transmittedMsg = marshalledMsg;
				
				// The parent handler pulls the serialized bytes via getData during the send. They
				// are cleared by reset() only on success, so after a failure data still holds the
				// last message.
				data = transmittedMsg;
				if (!m_log.ignore(m_streamTraceLevel))
					m_log.LogDump(m_logDest, m_streamTraceLevel, true, "writeMsg", transmittedMsg, transmittedMsg.Length);
				
				try
				{
					// Send the message.
					if (7 == m_lastUbMsgRequestCode)
					{
						m_log.LogMsgln(m_logDest, 6, false, "Flushing stop message to Http handler.");
						m_parentHandler.sendStopMessage(this);
						m_lastUbMsgRequestCode = 0;
					}
					else
					{
						m_parentHandler.setCCID(m_ccid);
						m_parentHandler.sendUbMessage(this);
						m_lastUbMsgRequestCode = 0;
					}
				}
				catch (NetworkProtocolException ex1)
				{
					m_log.LogStackTrace(m_logDest, 1, true, "", ex1);
					throw ex1;
				}
				catch (System.Exception ex)
				{
					NetworkProtocolException ex3 = new NetworkProtocolException(4L, m_parentHandler.protocolName(), ex.Message, ex);
					m_log.LogStackTrace(m_logDest, 1, true, "", ex3);
					throw ex3;
				}
				
				reset();
			}
			catch (NetworkProtocolException ex2)
			{
				// NetworkProtocolException passes through unchanged, while anything else becomes
				// an IOException carrying only the message text.
				throw ex2;
			}
			catch (System.Exception e)
			{
				throw new System.IO.IOException(e.Message);
			}
		}

		private void logMsgCode(ubMsg msg)
		{
			string apMsg = "unknown";
			int temp = ((ubAppServerMsg)msg).Msgcode;
			// The code is looked up in CSMSSG_MSGCODES, and "unknown" is kept when no entry
			// matches.
			for (int i = 0; i < Progress.UBroker.Util.ubAppServerMsg.CSMSSG_MSGCODES.Length; i++) {
				if (temp == Progress.UBroker.Util.ubAppServerMsg.CSMSSG_MSGCODES[i]) {
					apMsg = Progress.UBroker.Util.ubAppServerMsg.DESC_MSGCODE[i];
					break;
				}
			}
			m_log.LogMsgln(m_logDest, 5, true, "Write ubAppServerMsg, apMsg: " + apMsg + " ; ubMsg: " + msg.getubRqDesc());
		}
	}
}
