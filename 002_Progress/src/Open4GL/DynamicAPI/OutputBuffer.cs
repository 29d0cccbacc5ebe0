/*
 * Byte output stream built on ProStream, where Len is the current write position and reset rewinds
 * it to zero so the buffer can be rewritten.
 */
using System;
using Progress.Common.Extra;
namespace Progress.Open4GL.DynamicAPI
{
	public class OutputBuffer : ProStream
	{
		public virtual int Len
		{
			get
			{
				return Convert.ToInt32(this.Position);
			}
			
		}
		public OutputBuffer(int n) : base(n)
		{
		}
		public virtual void  reset()
		{
			this.Position = 0;
		}
		public void  WriteByte(int b)
		{
			base.WriteByte((byte) b);
		}
		public void  WriteByte(byte b)
		{
			base.WriteByte(b);
		}
	}
}
