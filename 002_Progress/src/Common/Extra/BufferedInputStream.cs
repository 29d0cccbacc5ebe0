namespace Progress.Common.Extra
{
    using System;
    using System.IO;
    using System.Net.Sockets;

    /// <summary>
    /// Buffered input over another stream, as Java's BufferedInputStream: reads come
    /// from the buffer <c>buf</c>, which is refilled from the underlying stream. A mark
    /// (taken through Position, see SupportClass.BufferedStreamManager) keeps the bytes
    /// after it in the buffer so that Position can be set back to it.
    /// A read that ends in a socket timeout returns 0 and sets TimeoutOccurred.
    /// </summary>
    public class BufferedInputStream : Stream
    {
        protected internal byte[] buf;
        private readonly Stream m_in;
        private int m_count;          // valid bytes in buf
        private int m_pos;            // next byte to read in buf
        private int m_markpos = -1;   // index of the mark in buf, -1 for none
        private int m_marklimit;
        private long m_bufStart;      // stream position of buf[0]
        private bool m_timeout;

        public BufferedInputStream(Stream input, int size)
        {
            m_in = input;
            buf = new byte[size];
        }

        /// <summary>True if a byte can be read without waiting.</summary>
        public virtual bool DataAvailable
        {
            get
            {
                NetworkStream ns = m_in as NetworkStream;
                return m_pos < m_count || (ns != null && ns.DataAvailable);
            }
        }

        /// <summary>True if the last read ended because the socket's receive timeout expired.</summary>
        public virtual bool TimeoutOccurred
        {
            get { return m_timeout; }
        }

        /// <summary>Keeps the bytes read from here on (up to readLimit) so that Position can come back.</summary>
        public virtual void mark(int readLimit)
        {
            m_marklimit = readLimit;
            m_markpos = m_pos;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            m_timeout = false;
            if (count <= 0)
                return 0;
            if (m_pos >= m_count && fill() <= 0)
                return 0;
            int n = Math.Min(count, m_count - m_pos);
            Array.Copy(buf, m_pos, buffer, offset, n);
            m_pos += n;
            return n;
        }

        public override int ReadByte()
        {
            byte[] one = new byte[1];
            return Read(one, 0, 1) == 1 ? one[0] : -1;
        }

        // Reads more data into buf, keeping the marked bytes; returns the bytes added.
        private int fill()
        {
            if (m_markpos < 0)
            {
                m_bufStart += m_count;
                m_pos = m_count = 0;
            }
            else if (m_count >= buf.Length)
            {
                if (m_markpos > 0)
                {
                    int keep = m_count - m_markpos;
                    Array.Copy(buf, m_markpos, buf, 0, keep);
                    m_bufStart += m_markpos;
                    m_pos = m_count = keep;
                    m_markpos = 0;
                }
                else if (buf.Length >= m_marklimit)
                {
                    m_markpos = -1;   // read past the mark's limit: drop it
                    m_bufStart += m_count;
                    m_pos = m_count = 0;
                }
                else
                {
                    byte[] nbuf = new byte[Math.Min(buf.Length * 2, m_marklimit)];
                    Array.Copy(buf, 0, nbuf, 0, m_count);
                    buf = nbuf;
                }
            }
            int n;
            try
            {
                n = m_in.Read(buf, m_count, buf.Length - m_count);
            }
            catch (IOException e) when (isTimeout(e))
            {
                m_timeout = true;
                return 0;
            }
            if (n > 0)
                m_count += n;
            return n;
        }

        // A receive timeout shows as TimedOut (Windows) or WouldBlock (Mono) somewhere in the causes.
        private static bool isTimeout(System.Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                SocketException se = e as SocketException;
                if (se != null)
                    return se.SocketErrorCode == SocketError.TimedOut || se.SocketErrorCode == SocketError.WouldBlock;
            }
            return false;
        }

        /// <summary>Bytes read so far; may be set back to a marked position still in the buffer.</summary>
        public override long Position
        {
            get { return m_bufStart + m_pos; }
            set
            {
                long p = value - m_bufStart;
                if (m_markpos < 0 || p < m_markpos || p > m_count)
                    throw new IOException("Resetting to invalid mark");
                m_pos = (int)p;
            }
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }

        /// <summary>Bytes in the buffer.</summary>
        public override long Length { get { return m_count; } }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_in.Dispose();
            base.Dispose(disposing);
        }
    }
}
