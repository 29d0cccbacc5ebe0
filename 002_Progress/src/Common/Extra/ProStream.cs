namespace Progress.Common.Extra
{
    using System.IO;

    /// <summary>
    /// In-memory byte stream with the fields of Java's ByteArrayOutputStream / ByteArrayInputStream
    /// that the port's streams use: a byte buffer and a position in it.
    /// </summary>
    public class ProStream : MemoryStream
    {
        /// <summary>Buffer of the subclasses that manage their own data (Java's buf).</summary>
        protected internal byte[] m_buf;

        /// <summary>Position in m_buf (Java's pos).</summary>
        protected internal int m_pos;

        public ProStream()
        {
            m_buf = GetBuffer();
        }

        public ProStream(int capacity) : base(capacity)
        {
            m_buf = GetBuffer();
        }

        /// <summary>The bytes written so far, starting at index 0 (valid up to Position).</summary>
        public virtual byte[] Buf
        {
            get { return GetBuffer(); }
        }
    }
}
