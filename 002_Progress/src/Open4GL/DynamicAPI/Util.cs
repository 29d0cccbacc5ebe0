namespace Progress.Open4GL.DynamicAPI
{
   using System;
   using Progress.Message;
   using Progress.Open4GL.Exceptions;

	public class Util
	{
		/// <summary>
		/// Bytes are unsigned, so no mask is needed, e.g. 0x12 and 0x34 give 0x1234.
		/// </summary>
		public static int extractShort(byte b0, byte b1)
		{
			return (((int)b0)<<8) + b1;
		}
		
		public static byte getLowByte(short num)
		{
			return (byte) (num & 0xFF);
		}
		
		public static byte getHighByte(short num)
		{
			return (byte) ((((int)num ) >> 8)& 0xFF);
		}
		
		/// <summary>
		/// Big-endian. A high byte of 0x80 or more gives a negative int, e.g. 0x80,0,0,0 gives
		/// int.MinValue.
		/// </summary>
		public static int extractLong(byte b0, byte b1, byte b2, byte b3)
		{
			int num = ( ( b0 & 0xff ) << 24)
				+ ( ( b1 & 0xff ) << 16)
				+ ( ( b2 & 0xff ) <<  8)
				+ ( ( b3 & 0xff ));
			return num;
		}
		
		/// <summary>
		/// Inverse of extractLong. buf needs at least 4 bytes; only buf[0..3] are written, high
		/// byte first.
		/// </summary>
		public static void insertLong(byte[] buf, int num)
		{
			buf[3] = (byte) num;		num >>= 8;
			buf[2] = (byte) num;		num >>= 8;
			buf[1] = (byte) num;		num >>= 8;
			buf[0] = (byte) num;
		}
		
      /// <summary>
      /// 24 * 3600 * 1000 = 86,400,000.
      /// </summary>
      private static long NUM_OF_DAY_MILLIS = ((long) 24) * ((long) 3600) * ((long) 1000);
      
		/// <summary>* This function takes a date as a long milliseconds value and 
		/// the base date as a long milliseconds value.  It calculates the annual
		/// number of days between the base date milliseconds and the date milliseconds.
		/// 
		/// </summary>
		/// <param name="date">long milliseconds value containing absolute date in format:  MMDDYYYY
		/// </param>
		/// <param name="baseDate">long milliseconds value containing base date in format:  MMDDYYYY
		/// May be DB base date or Current session base date as determined by user
		/// </param>
		/// <returns>number of annual days between base date and date
		/// </returns>
		public static long millisToDays(long date, long baseDate)
		{
			// Rounds to the nearest day, with exactly half a day rounded toward zero. For example,
			// 1.5 days gives 1, 1.6 gives 2 and -1.6 gives -2.
			long difMillis = date - baseDate;
			long days = difMillis / NUM_OF_DAY_MILLIS;
			long daysMillis = days * NUM_OF_DAY_MILLIS;

			daysMillis = (difMillis - daysMillis);
			if (daysMillis < 0)
				daysMillis = -daysMillis;
			
			bool roundUp = ((double)daysMillis) / ((double)NUM_OF_DAY_MILLIS) > 0.5;
					
			if (roundUp && difMillis < 0L)
				return days - 1;
			else if (roundUp && difMillis > 0L)
				return days + 1;
			else
				return days;
		}
		
		public static long getDaysFromBaseDate(
            System.Globalization.GregorianCalendar origDate,
            System.Globalization.GregorianCalendar baseDate)
		{
            SupportClass.CalendarManager.manager.Clear(origDate, 3);
            SupportClass.CalendarManager.manager.Clear(origDate, 4);
            SupportClass.CalendarManager.manager.Clear(origDate, 5);
            SupportClass.CalendarManager.manager.Clear(origDate, 6);
            SupportClass.CalendarManager.manager.Clear(baseDate, 3);
            SupportClass.CalendarManager.manager.Clear(baseDate, 4);
            SupportClass.CalendarManager.manager.Clear(baseDate, 5);
            SupportClass.CalendarManager.manager.Clear(baseDate, 6);
            // The same tick offset is subtracted from both dates, so it cancels in the difference
            // that millisToDays uses.
            return millisToDays(
                (SupportClass.CalendarManager.manager.GetDateTime(origDate).Ticks - 621355968000000000L) / 
                   TimeSpan.TicksPerMillisecond,
                (SupportClass.CalendarManager.manager.GetDateTime(baseDate).Ticks - 621355968000000000L) /
                   TimeSpan.TicksPerMillisecond);
		}
			
		/// <summary>
		/// Builds an Open4GLException only to read its formatted Message.
		/// </summary>
		public static String getMessageText(long msgID)
		{
			Open4GLException ex = new Open4GLException(msgID, (Object[]) null);
			return ex.Message;
		}

		public static String getMessageText(long msgID, String p1)
		{
			Object[]  parms = {p1};
			Open4GLException ex = new Open4GLException(msgID, parms);
			return ex.Message;
		}

		public static String getMessageText(long msgID, String p1, String p2)
		{
			Object[]  parms = {p1, p2};
			Open4GLException ex = new Open4GLException(msgID, parms);
			return ex.Message;
		}
	}
}
