/*
 * CompressBytes wraps raw DeflateStream output in a zlib header and a big-endian Adler-32 trailer.
 * UnCompressBytes checks that header, inflates the bytes between header and trailer, and compares
 * the trailer with the Adler-32 of the result, throwing InvalidDataException on any mismatch.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// Compresses UBroker message buffers in the zlib format (RFC 1950: 2-byte
    /// header, deflate data, Adler-32 checksum) that the AppServer's ZLIB uses.
    /// </summary>
    public static class MessageCompressor
    {
        /// <summary>Compresses len bytes from offset at level 0 (store) to 9 (best).</summary>
        public static byte[] CompressBytes(byte[] data, int offset, int len, int level)
        {
            MemoryStream result = new MemoryStream(len / 2 + 16);
            result.WriteByte(0x78);
            // The second byte is chosen so the 16-bit header divides by 31, as zlib requires:
            // 0x7801 = 31 × 991, 0x789C = 31 × 996, 0x78DA = 31 × 998.
            result.WriteByte(level <= 1 ? (byte)0x01 : level >= 7 ? (byte)0xDA : (byte)0x9C);
            CompressionLevel cl = level == 0 ? CompressionLevel.NoCompression
                                : level <= 3 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            // leaveOpen is true so that disposing the DeflateStream flushes its last block without
            // closing result, which still has to take the trailer.
            using (DeflateStream deflate = new DeflateStream(result, cl, true))
            {
                deflate.Write(data, offset, len);
            }
            // The checksum covers the uncompressed input, not the deflate output.
            uint adler = adler32(data, offset, len);
            result.WriteByte((byte)(adler >> 24));
            result.WriteByte((byte)(adler >> 16));
            result.WriteByte((byte)(adler >> 8));
            result.WriteByte((byte)adler);
            return result.ToArray();
        }

        /// <summary>Uncompresses a zlib stream of len bytes from offset, checking its Adler-32.</summary>
        public static byte[] UnCompressBytes(byte[] data, int offset, int len)
        {
            // A buffer under 6 bytes cannot hold both header and trailer; the method nibble must
            // be 8 (deflate) and the header a multiple of 31.
            if (len < 6 || (data[offset] & 0x0F) != 8 || ((data[offset] << 8) | data[offset + 1]) % 31 != 0)
                throw new InvalidDataException("Not a zlib compressed buffer");
            if ((data[offset + 1] & 0x20) != 0)
                throw new InvalidDataException("zlib preset dictionaries are not supported");
            MemoryStream result = new MemoryStream(len * 4);
            // Inflates only the len - 6 bytes between the 2-byte header and the 4-byte trailer.
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(data, offset + 2, len - 6), CompressionMode.Decompress))
            {
                inflate.CopyTo(result);
            }
            byte[] bytes = result.ToArray();
            int t = offset + len - 4;
            uint expected = ((uint)data[t] << 24) | ((uint)data[t + 1] << 16) | ((uint)data[t + 2] << 8) | data[t + 3];
            if (adler32(bytes, 0, bytes.Length) != expected)
                throw new InvalidDataException("zlib checksum mismatch");
            return bytes;
        }

        private static uint adler32(byte[] data, int offset, int len)
        {
            uint a = 1, b = 0;
            for (int i = offset; i < offset + len; i++)
            {
                // 65521 is the modulus Adler-32 uses; an empty range gives 1, and the single byte
                // 97 gives 0x00620062.
                a = (a + data[i]) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
    }
}
