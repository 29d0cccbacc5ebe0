/*
 * Collects written bytes in a fixed buffer and passes them to the wrapped stream in blocks: when a
 * write would overflow the buffer, on Flush, and on Dispose, which then disposes the wrapped
 * stream.
 */
namespace Progress.Common.Extra
{
    using System;
    using System.IO;

    /// <summary>
    /// Buffered output over another stream, as Java's BufferedOutputStream: writes
    /// collect in <c>buf</c> and go to the underlying stream when it is full or on Flush.
    /// </summary>
    public class BufferedOutputStream : Stream
    {
        protected internal byte[] buf;
        private readonly Stream m_out;
        private int m_count;

        public BufferedOutputStream(Stream output, int size)
        {
            m_out = output;
            buf = new byte[size];
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // A block at least as large as the buffer bypasses it, after the pending bytes go out
            // so the byte order is kept.
            if (count >= buf.Length)
            {
                flushBuffer();
                m_out.Write(buffer, offset, count);
                return;
            }
            // Example with an 8-byte buffer holding 5 bytes: writing 4 sends the 5 first, then
            // copies the 4 in.
            if (count > buf.Length - m_count)
                flushBuffer();
            Array.Copy(buffer, offset, buf, m_count, count);
            m_count += count;
        }

        public override void WriteByte(byte value)
        {
            if (m_count >= buf.Length)
                flushBuffer();
            buf[m_count++] = value;
        }

        public override void Flush()
        {
            flushBuffer();
            m_out.Flush();
        }

        private void flushBuffer()
        {
            if (m_count > 0)
            {
                m_out.Write(buf, 0, m_count);
                m_count = 0;
            }
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }

        /// <summary>Bytes waiting in the buffer.</summary>
        public override long Length { get { return m_count; } }

        /// <summary>
        /// Only the count of pending bytes, which each flush resets to 0.
        /// </summary>
        public override long Position
        {
            get { return m_count; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wrapped stream is disposed even if the final flush throws.
                try { Flush(); } finally { m_out.Dispose(); }
            }
            base.Dispose(disposing);
        }
    }
}
