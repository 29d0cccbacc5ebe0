/*
 * Splits a short into bytes and joins two bytes high-first. For example, -2 splits into 0xFF and
 * 0xFE, which rejoin as 65534.
 */
namespace Progress.Open4GL.Broker
{
    using System;

	class Util
	{
		internal static int extractShort(byte b0, byte b1)
		{
			return ((b0 & 0xff) << 8) + (b1 & 0xff);
		}
		
		internal static byte getLowByte(short num)
		{
			return (byte) (num & 0xFF);
		}
		
		internal static byte getHighByte(short num)
		{
			return (byte) ((((int)num ) >> 8)& 0xFF);
		}
	}
}
