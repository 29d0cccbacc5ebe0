/*
 * Decodes big-endian integers and length-prefixed strings from the wrapped stream, failing with
 * EndOfStreamException when fewer bytes remain than a value needs.
 */
namespace Progress.Common.Extra
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Reads binary data as Java's DataInputStream does: numbers in big-endian
    /// (network) byte order, strings as readUTF (2-byte length, modified UTF-8).
    /// </summary>
    public class ProBinaryReader : BinaryReader
    {
        public ProBinaryReader(Stream input) : base(input)
        {
        }

        public override short ReadInt16()
        {
            byte[] b = readFully(2);
            // Bytes 0xFF 0xFE give 0xFFFE, which the cast to short turns into -2.
            return (short)((b[0] << 8) | b[1]);
        }

        public override int ReadInt32()
        {
            byte[] b = readFully(4);
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        /// <summary>Java readUTF: unsigned 2-byte length, then that many bytes of modified UTF-8.</summary>
        public virtual string readUTF()
        {
            // The length is unsigned: bytes 0x80 0x00 read as short -32768 and become 32768.
            byte[] b = readFully((ushort)ReadInt16());
            StringBuilder sb = new StringBuilder(b.Length);
            for (int i = 0; i < b.Length; )
            {
                int c = b[i++];
                // Only 1-, 2- and 3-byte forms are accepted; a lead byte of 0xF0 or above, a stray
                // continuation byte or a truncated sequence throws.
                if (c < 0x80)
                    sb.Append((char)c);
                else if ((c & 0xE0) == 0xC0 && i < b.Length && (b[i] & 0xC0) == 0x80)
                    sb.Append((char)(((c & 0x1F) << 6) | (b[i++] & 0x3F)));
                else if ((c & 0xF0) == 0xE0 && i + 1 < b.Length && (b[i] & 0xC0) == 0x80 && (b[i + 1] & 0xC0) == 0x80)
                {
                    sb.Append((char)(((c & 0x0F) << 12) | ((b[i] & 0x3F) << 6) | (b[i + 1] & 0x3F)));
                    i += 2;
                }
                else
                    throw new IOException("Malformed modified UTF-8 input around byte " + (i - 1));
            }
            return sb.ToString();
        }

        private byte[] readFully(int n)
        {
            // ReadBytes returns fewer bytes at end of stream rather than throwing, hence the
            // length check.
            byte[] b = ReadBytes(n);
            if (b.Length < n)
                throw new EndOfStreamException();
            return b;
        }
    }
}
