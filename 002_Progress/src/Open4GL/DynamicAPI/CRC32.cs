using System;
using System.Security.Principal;
using System.Security.Cryptography;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    ///  CRC32 calculates crc value for given byte[] 
    /// </summary>
    public class CRC32
    {
        /// <summary>
        /// crc 32 look-up table
        /// </summary>
        private uint[] crc32Table;
        /// <summary>
        /// BUFFER_SIZE is not read anywhere in this class; Update processes the whole array it is
        /// given.
        /// </summary>
        private const int BUFFER_SIZE = 1024;
        private uint crc32Result;

        /// <summary>
        ///  Method to update buffer and generate crc32 value for that byte[]
        /// </summary>
        /// <param name="byteBuffer">segment to be used for the crc32 calc</param>
        public void Update(byte[] byteBuffer)
        {
            int size = byteBuffer.Length;
            for (int i = 0; i < size; i++)
            {
                // Table-driven step, least significant bit first: the low byte of the running
                // value XORed with the input byte selects the table entry. Calls accumulate until
                // Reset.
                crc32Result = (crc32Result >> 8) ^ crc32Table[byteBuffer[i] ^ (crc32Result & 0x000000FF)];
            }
        }
        /// <summary>
        ///  For reseting sum to '0'
        /// </summary>
        public void Reset()
        {
            // Presets all ones, and GetValue inverts again. The constructor does not call this, so
            // Reset must run before the first Update.
            crc32Result = 0xFFFFFFFF;
        }

        /// <summary>
        ///  For getting crc32 result
        /// </summary>
        /// <returns></returns>
        [CLSCompliant(false)] //this method returns a uint - explicitly mark AS non-CLS compliant
        public uint GetValue()
        {
            return ~crc32Result;
        }

        /// <summary>
        ///  Constructor 
        /// </summary>
        public CRC32() 
        {
            uint poly = 0xedb88320;
            crc32Table = new uint[256];
            uint temp = 0;
            // Each entry is the remainder of one byte value shifted through 8 bits with the
            // reflected polynomial.
            for (uint i = 0; i < 256; ++i) 
            {
                temp = i;
                for (uint j = 8; j > 0; --j) 
                {
                    if ((temp & 1) == 1) 
                    {
                        temp = (temp >> 1) ^ poly;
                    }
                    else 
                    {
                        temp >>= 1;
                    }
                }
                crc32Table[i] = temp;
            }
        }
    }
}
