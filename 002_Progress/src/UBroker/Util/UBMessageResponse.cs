using System;

namespace Progress.UBroker.Util
{
	///<summary>
	///memory stream representing the server response associated
	///with a message enqueued on the client de-queue thread.
	///This stream is instantiated by a listener on the client 
	///message queue.  
	///
	///An User thread on the client performing a "sendReceive"
	///operation will usually cast the reponse from "Socket.sendMsg" 
	///to this type in order to de-serialize the 4GL response
	///from the App Server.</summary>
	public class UBMessageResponse
	{
		public HTTPResponse m_ubMsgResponse = null;
		public int m_sendMsgResponseCode = -1;
		public int m_sendMsgExceptionMsgCode = -1;
		public Object[] m_sendMsgExceptionErrorDetail = null;
		public String m_httpOperationName = null;
		public long m_aiaMsgId = 0;
		public bool m_queResponse = true;
		public int m_ubMsgRequestCode = 0;
		/// <summary>
		/// Length counts bytes not yet read and ptr is the next index into the response data. Read
		/// and Seek move both together.
		/// </summary>
		private int Length = 0;
		private int ptr = 0;
		private int initialized = 0;

		public UBMessageResponse()
		{
		}

		public UBMessageResponse(HTTPResponse msgResponse)
		{
			m_ubMsgResponse = msgResponse;
			Length = msgResponse.getData().Length;
			initialized = 1;
		}

		public int Read(byte[] buf, int offset, int count)
		{
			lock (this)
			{
				int sz = 0;

				// Lazy set-up for the parameterless constructor, where m_ubMsgResponse is assigned
				// later through the public field.
				if (initialized == 0 && m_ubMsgResponse != null)
				{
					Length = m_ubMsgResponse.getData().Length;
					initialized = 1;
				}
				if (m_ubMsgResponse == null || buf == null || count <= 0 || Length <= 0)
				{
					return 0;
				}

				byte[] response = m_ubMsgResponse.getData();

				// Copies the smaller of count and the bytes left. With 100 left and count 64,
				// reads return 64, then 36, then 0.
				if (Length >= count)
				{
					sz = count;
				}
				else
				{
					sz = Length;
				}
				// buf must have room for sz bytes from offset, otherwise Array.Copy throws. ptr
				// and Length are then left unchanged.
				Array.Copy(response, ptr, buf, offset, sz);
				ptr += sz;
				Length -= sz;

				return sz;
			}
		}

		public void Seek(int count)
		{
			lock (this)
			{
				// Moves relative to the current position. Skipping past the end makes Length
				// negative, after which Read returns 0.
				ptr += count;
				Length -= count;
			}
		}

		/// <summary>
		/// Returns the bytes still unread, not the total size of the response.
		/// </summary>
		public int getLength()
		{
			return Length;
		}

		[CLSCompliant(false)]
		protected void finalize()
		{
			if (m_ubMsgResponse != null)
			{
				m_ubMsgResponse = null;
			}
		}
	}
}
