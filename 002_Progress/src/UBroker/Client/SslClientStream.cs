/*
 * Wraps an SslSession as a forward-only Stream. Writes go straight to SslWrite. Reads are served
 * from a 10000-byte internal buffer that SslRead refills only once it has been drained. m_bufStart
 * and m_bufEnd mark the unread bytes and are reset to zero whenever they meet, so each refill
 * starts at the front of the buffer. Length, position and seeking all throw NotSupportedException.
 */
using System;
using System.IO;
using Progress.UBroker.Client.SSPI;

namespace Progress.UBroker.Client
{
	public class SslClientStream : Stream, IDisposable
	{
		private bool m_Readable = true;
		private bool m_Writable = true;
		private bool m_Seekable = false;
		private byte[] m_buffer = null;
        private SslSession m_Session = null;
		private int  m_bufStart = 0;
		private int	    m_bufEnd = 0;
		private const int BUFFER_SIZE = 10000;

		public SslClientStream(SslSession session):base()
		{
			// Initial buffer size is 10000
			m_Session = session;
			m_buffer = new byte[BUFFER_SIZE];
			m_bufStart = m_bufEnd = 0;
		}

		public override bool CanRead
		{
			get
			{
				return m_Readable;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return m_Writable;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return m_Seekable;
			}
		}

		public override long Length 
		{ 
			get
			{
				throw new NotSupportedException();
			}
		}        

		public override long Position 
		{ 
			get
			{
				throw new NotSupportedException();
			}         
			set
			{
				throw new NotSupportedException();
			}
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
			// Nothing is held back on the write side, so there is nothing to flush.
			return;
		}

		public override int Read(byte[] buffer, int offset, int size)
		{
			int size_transferred = 0;
			int bytes_in_buffer;
			int n;

			if (buffer == null)
				throw new ArgumentNullException("buffer");


			if (null == m_Session)
				throw new System.IO.IOException("No SSL session");

			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException("offset");

			if (size < 0 || size > (buffer.Length - offset))
				throw new ArgumentOutOfRangeException("size");


			// Leftover bytes from an earlier SslRead are handed out first; if they cover the whole
			// request, the session is not called at all.
			if ((bytes_in_buffer = (m_bufEnd - m_bufStart)) > 0) // Some ready at left over
			{
				// copy to output
				if (size > bytes_in_buffer)
				{
					Buffer.BlockCopy(m_buffer, m_bufStart, buffer, offset, bytes_in_buffer);
					size -= bytes_in_buffer;
					offset += bytes_in_buffer;
			 		// The leftover is used up, so both marks rewind to zero.
			 		m_bufEnd = m_bufStart = 0;
					size_transferred = bytes_in_buffer;
				}
				else
				{
					Buffer.BlockCopy(m_buffer, m_bufStart, buffer, offset, size);
					m_bufStart += size;
					size_transferred = size;
			 		size = 0; // Done
					if (m_bufStart == m_bufEnd) 
						m_bufEnd = m_bufStart = 0;
				}
			}

			if (size > 0)
			{
				try
				{
					// SslRead is called only while nothing has been returned yet and the buffer is
					// empty, so a call that already got leftover bytes returns them without
					// waiting for more data; the loop ends after the first positive result or on
					// zero or less.
					for (; size_transferred == 0 && m_bufEnd == m_bufStart && m_bufEnd < BUFFER_SIZE; )
					{
						n = m_Session.SslRead(m_buffer, m_bufEnd, BUFFER_SIZE - m_bufEnd);
						if (n <= 0)
							break;
						m_bufEnd += n;
					}

					// Clips the request to what is buffered; asking for 500 after SslRead returned
					// 200 copies and returns 200, and an empty buffer makes this 0, so Read
					// returns 0.
					if (size > (m_bufEnd - m_bufStart))
						size = m_bufEnd - m_bufStart;
				
					Buffer.BlockCopy(m_buffer, m_bufStart, buffer, offset, size);
					m_bufStart += size;
					size_transferred += size;
					if (m_bufStart == m_bufEnd) m_bufEnd = m_bufStart = 0;
				}
				catch (Exception e)
				{
					// Any failure here reaches the caller as an IOException, with the original
					// exception kept as the inner one.
					throw new System.IO.IOException("SSL Read error", e);
				}

			}
			return size_transferred;
		}


		public override void Write(byte[] buffer, int offset, int size)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (null == m_Session)
				throw new System.IO.IOException("No SSL session");

			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException("offset");

			if (size < 0 || size > (buffer.Length - offset))
				throw new ArgumentOutOfRangeException("size");

			try
			{
				// The whole range goes to the session in one call, with no local buffering.
				m_Session.SslWrite(buffer, offset, size);
			}
			catch (Exception e)
			{
				throw new System.IO.IOException("SSL Read error", e);
			}
		}

	}
}
