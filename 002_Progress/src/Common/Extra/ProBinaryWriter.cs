namespace Progress.Common.Extra
{
    using System.IO;

    /// <summary>
    /// Writes binary data as Java's DataOutputStream does: numbers in big-endian
    /// (network) byte order, strings as writeUTF (2-byte length, modified UTF-8).
    /// </summary>
    public class ProBinaryWriter : BinaryWriter
    {
        public ProBinaryWriter(Stream output) : base(output)
        {
        }

        public override void Write(short value)
        {
            OutStream.Write(new byte[] { (byte)(value >> 8), (byte)value }, 0, 2);
        }

        public override void Write(int value)
        {
            OutStream.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        /// <summary>Java writeUTF: unsigned 2-byte length, then the string in modified UTF-8.</summary>
        public virtual void writeUTF(string s)
        {
            MemoryStream m = new MemoryStream(s.Length + 2);
            foreach (char c in s)
            {
                if (c >= 0x0001 && c <= 0x007F)
                    m.WriteByte((byte)c);
                else if (c <= 0x07FF)
                {
                    m.WriteByte((byte)(0xC0 | (c >> 6)));
                    m.WriteByte((byte)(0x80 | (c & 0x3F)));
                }
                else
                {
                    m.WriteByte((byte)(0xE0 | (c >> 12)));
                    m.WriteByte((byte)(0x80 | ((c >> 6) & 0x3F)));
                    m.WriteByte((byte)(0x80 | (c & 0x3F)));
                }
            }
            if (m.Length > 65535)
                throw new IOException("Encoded string too long for writeUTF: " + m.Length + " bytes");
            Write((short)m.Length);
            OutStream.Write(m.GetBuffer(), 0, (int)m.Length);
        }
    }
}
