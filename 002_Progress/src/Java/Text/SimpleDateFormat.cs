/*
 * Ignores both its format string and any time zone it is given. getDateTimeFormatInfo returns the
 * DateTimeFormatInfo of the current culture, so date formatting follows the running thread.
 */
namespace Progress.Java.Text
{
    using System;
    using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
    public class SimpleDateFormat
    {
        public SimpleDateFormat()
        {
        }

        public SimpleDateFormat(string formatStr)
        {
        }

        public DateTimeFormatInfo getDateTimeFormatInfo()
        {
            return DateTimeFormatInfo.CurrentInfo;
        }

        public void setTimeZone(System.TimeZone tz)
        {
        }
    }
}
