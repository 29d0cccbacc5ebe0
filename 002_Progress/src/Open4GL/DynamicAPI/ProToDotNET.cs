/*
 * Decodes the current column of a table or temp-table reader into .NET values, and also has a
 * static helper that turns initial-value strings into typed objects. Each GetPro/getPro method
 * asks the reader for the column's length, reads that many bytes and decodes them. Integers and
 * dates are big-endian, sign-extended integers. Decimals and doubles are a sign/scale byte
 * followed by packed decimal digits. Text is UTF-8. Small values reuse one byte buffer owned by
 * the instance, while large objects, raw and rowid values get new arrays. ColumnType decides the
 * null, unknown-date and boolean results.
 */
using System;
using Progress.Open4GL.Exceptions;
using System.Globalization;
using System.IO;
using System.Text;

namespace Progress.Open4GL.DynamicAPI
{
	/// <summary>
	/// GETTING VALUE FROM A FILE AND/OR CONVERTING IT TO THE PROPER TYPE OF VALUE
	/// Used by the functions dealing with table and tt fields
	/// </summary>
	
	internal class ProToDotNET
	{
        /// <summary>
        /// Source of every column's type, length and bytes; each decode method reads the current
        /// column through it.
        /// </summary>
        private StreamReader reader;
		
		/// <summary>
		/// Scratch buffer shared by the small decoders. It starts at 100 bytes and only
		/// GetProString and getProDecimal enlarge it, so every read overwrites what an earlier read
		/// left there.
		/// </summary>
		private byte[] buffer;
		/// <summary>
		/// Character scratch space for getProDecimal, which enlarges it when a value needs more
		/// room than numDigits+2.
		/// </summary>
		private char[] charBuffer;

		/// <summary>
		/// Run by the constructor, so both scratch buffers exist before any decode method touches
		/// them.
		/// </summary>
		private void  InitBlock()
		{
			buffer = new byte[100];
            charBuffer = new char[100];
		}
        
        //returning string
        internal virtual string GetProString()
        {
            int fieldLen = reader.ColumnLength;
            if (buffer.Length < fieldLen)
                buffer = new byte[fieldLen];
            // The shared buffer may be longer than the column and may still hold bytes from
            // earlier reads, so only the first fieldLen bytes are decoded below; a zero length
            // gives an empty string.
            reader.readColumn(buffer, 0, fieldLen);
            try
            {
                // A decoding failure becomes an Open4GLError with code 66, which is passed the
                // original exception.
                return new string(System.Text.Encoding.UTF8.GetChars(buffer, 0, fieldLen));
            }
            catch (Exception e)
            {
                throw new Open4GLError(66L, (object[]) null, e);
            }
        }

        //Temporary - for raw we are returning byte array
        internal virtual byte[] GetProRaw()
        {
            // GetProBytes returns a fresh array, so the returned value is not overwritten by later
            // reads into the shared buffer.
            return GetProBytes();
        }

        //Temporary - for rowid we are returning rowid object
        internal virtual Rowid GetProRowid()
        {
            // The Rowid is built from its own array rather than the scratch buffer, so later reads
            // cannot alter it.
            byte[] rowidBuf = GetProBytes();
            return new Rowid(rowidBuf);
        }

        private byte[] GetProBytes()
        {
            int fieldLen = reader.ColumnLength;
            // A new array sized to the column on every call; a zero-length column gives an empty
            // array.
            byte[] buf = new byte[fieldLen];
            reader.readColumn(buf, 0, fieldLen);
            return buf;
        }

		//returning memptr
		internal virtual Memptr GetProMemptr()
		{
			int fieldLen = reader.ColumnLength;
			byte[] byteArray = null;

			try
			{
                // Large values get an array of exactly the column's size instead of the shared
                // buffer.
                byteArray = new byte[fieldLen];
			}
			catch (System.ApplicationException e)
			{
				Console.Out.WriteLine("Output Memptr Parameter gets error: " + e.GetType().FullName);
				throw e;
			}
			reader.readColumn(byteArray, 0, fieldLen);

            // The bytes are wrapped as read, with no conversion.
            return new Memptr(byteArray);
		}
		
		//returning pro longchar
		internal virtual System.String GetProLongChar()
		{
			int fieldLen = reader.ColumnLength;
            byte[] charBytes = null;
			string s = null;

			try
			{
                charBytes = new byte[fieldLen];
			}
			catch (System.ApplicationException e)
			{
				Console.Out.WriteLine("Output CLOB field gets error: " + e.GetType().FullName);
				throw e;
			}

            // Decoded the same way as GetProCLOB: the column bytes go into a fresh array and are
            // read as UTF-8.
            reader.readColumn(charBytes, 0, fieldLen);
            try
            {
                // A decoding failure becomes an Open4GLError with code 66, which is passed the
                // original exception.
                s = new string(System.Text.Encoding.UTF8.GetChars(charBytes, 0, fieldLen));
            }
            catch (System.Exception e)
            {
                throw new Open4GLError(66L, (object[]) null, e);
            }
			return s;
		}


        //returning blob
        internal virtual byte[] GetProBLOB()
        {
            int fieldLen = reader.ColumnLength;
            byte[] byteArray = null;

            try
            {
                byteArray = new byte[fieldLen];
            }
            catch (System.ApplicationException e)
            {
                Console.Out.WriteLine("Output BLOB field gets error: " + e.GetType().FullName);
                throw e;
            }
            reader.readColumn(byteArray, 0, fieldLen); // just reads but doesn't convert for Blob

            // Returned exactly as read, with no conversion.
            return byteArray;
        }

		
		//returning clob
		internal virtual string GetProCLOB()
		{
			int fieldLen = reader.ColumnLength;
			byte[] charBytes = null;
			string s = null;
			
			try
			{
				charBytes = new byte[fieldLen];
			}
			catch (System.ApplicationException e)
			{
				Console.Out.WriteLine("Output CLOB field gets error: " + e.GetType().FullName);
				throw e;
			}
			reader.readColumn(charBytes, 0, fieldLen); // convert it to UTF-8 Character BYTE array
			try
			{
				// A decoding failure becomes an Open4GLError with code 66, which is passed the
				// original exception.
				s = new string(System.Text.Encoding.UTF8.GetChars(charBytes, 0, fieldLen));
			}
			catch (System.Exception e)
			{
				throw new Open4GLError(66L, (object[]) null, e);
			}
			return s;
		}
		
		//returning int
		internal virtual int GetProInt()
		{
			int fieldLen = reader.ColumnLength;
			
			int intValue = 0;
			// A zero-length column decodes to 0 without reading any bytes.
			if (fieldLen == 0)
				intValue = 0;
			else
			{
				reader.readColumn(buffer, 0, fieldLen);
				// When the first byte is above 0x7F, the value starts at -1 (all bits set), so
				// each shift-and-add keeps the high bits filled. For example, bytes 0xFF 0xFE give
				// -256+255 = -1, then -256+254 = -2.
				if (buffer[0] > 0x7F)
					intValue = -1;
				else
					intValue = 0;
                int i = 0;
				// Bytes are big-endian, most significant first; each case shifts the running value
				// left 8 bits and adds the next byte.
				switch (fieldLen)
				{
					case 1:  intValue = (intValue << 8) + buffer[i++];
                        break;
					
					case 2:  intValue = (intValue << 8) + buffer[i++];
						intValue = (intValue << 8) + buffer[i++];
                        break;
					
					case 3:  intValue = (intValue << 8) + buffer[i++];
						intValue = (intValue << 8) + buffer[i++];
						intValue = (intValue << 8) + buffer[i++];
                        break;
					
					case 4:  intValue = (intValue << 8) + buffer[i++];
						intValue = (intValue << 8) + buffer[i++];
						intValue = (intValue << 8) + buffer[i++];
						intValue = (intValue << 8) + buffer[i];
						break;
				}
			}
			return intValue;
		}
		
		//returning INTEGER64
		internal virtual long GetProInt64()
		{
			int fieldLen = reader.ColumnLength;
			
			long longValue = 0;
			if (fieldLen == 0)
				longValue = 0;
			else
			{
				reader.readColumn(buffer, 0, fieldLen);
				// This uses the same sign extension as GetProInt but takes up to 8 bytes. For
				// example, 0x01 0x00 0x00 0x00 0x00 gives 4294967296, and 0xFF 0xFF gives -1.
				if (buffer[0] > 0x7F)
					longValue = -1L;
				else
					longValue = 0;
                int i = 0;
				switch (fieldLen)
				{
					case 1:  longValue = (longValue << 8) + buffer[i++];
						break;
					
					case 2:  longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						break;
					
					case 3:  longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						break;
					
					case 4:  longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						break;
					
					case 5:  longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						break;
					
					case 6:  longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						break;
					
					case 7:  longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						break;
					
					case 8:  longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i++];
						longValue = (longValue << 8) + buffer[i];
						break;
				}
			}
			return longValue;
		}
		
		//returning double
		internal virtual double GetProDouble()
		{
            int fieldLen = reader.ColumnLength;

			double doubleValue = 0;
			if (fieldLen != 0)
			{
				// Byte 0 holds a sign bit and the count of digits after the decimal point. Each
				// later byte packs two decimal digits, high nibble first, and a low nibble of 0xF
				// marks an unused last digit.
				reader.readColumn(buffer, 0, fieldLen);
				int fieldIndex = fieldLen - 1;
				int sign = buffer[0] & 0x80;     // Sign is in the MSB of mantissa
				int exp = buffer[0] & 0x7F;      // Decimal exponent of the mantissa
				
				// All digits are first collected as a whole number and scaled afterwards. For
				// example, bytes 0x82 0x12 0x34 give 1234, and then exp = 2 divisions by 10 give
				// 12.34.
				for (int i = 1; i <= fieldIndex; i++)
				{
					doubleValue = doubleValue * 10 + ((buffer[i] & 0xF0) >> 4);
					if ((buffer[i] & 0x0F) != 0x0F)
						doubleValue = doubleValue * 10 + ((buffer[i] & 0x0F));
				}
				
				int expValue = (int)exp;
				while ((--expValue) >= 0)
					doubleValue = doubleValue / 10;
				
				// A clear sign bit means negative, so 0x02 0x12 0x34 decodes to -12.34; a
				// zero-length column stays 0.
				if (sign == 0)
					doubleValue = -doubleValue;
			}
			
			return doubleValue;
		}
		
		//returning boolean
		
        internal virtual bool GetProBoolean()
        {
            int fieldLen = reader.ColumnLength;
            // The column bytes go into the shared buffer, but the result depends only on
            // ColumnType: type 6 gives false and every other type gives true.
            if (fieldLen != 0)
                reader.readColumn(buffer, 0, fieldLen);
            if (reader.ColumnType == 6)
                return false;
            else
                return true;
        }
		
		//returning DATE
		
		internal virtual System.DateTime GetProDate()
		{
            int fieldLen = reader.ColumnLength;
			
			int intValue = 0;
			if (fieldLen == 0)
                intValue = 0;
			else
			{
				// This is the same sign-extending, big-endian decode as GetProInt; the resulting
				// signed day count goes to CalcDatePortion.
				reader.readColumn(buffer, 0, fieldLen);
				if (buffer[0] > 0x7F)
					intValue = -1;
				else
					intValue = 0;
                int i = 0;
                switch (fieldLen)
                {
                    case 1: intValue = (intValue << 8) + buffer[i++];
                        break;

                    case 2: intValue = (intValue << 8) + buffer[i++];
                        intValue = (intValue << 8) + buffer[i++];
                        break;

                    case 3: intValue = (intValue << 8) + buffer[i++];
                        intValue = (intValue << 8) + buffer[i++];
                        intValue = (intValue << 8) + buffer[i++];
                        break;

                    case 4: intValue = (intValue << 8) + buffer[i++];
                        intValue = (intValue << 8) + buffer[i++];
                        intValue = (intValue << 8) + buffer[i++];
                        intValue = (intValue << 8) + buffer[i];
                        break;
                }
			}
			
			// ColumnType 4 returns the current local time instead of a decoded date; otherwise a
			// zero-length column is treated as day 0.
			if (!(reader.ColumnType == 4))
				return CalcDatePortion(intValue);
			else
				return System.DateTime.Now;
		}

		//returning DATETIME
		
        internal virtual System.DateTime GetProDateTime()
        {
            int totalBytes = reader.ColumnLength;
            int timeFieldLen = 4;
            // The last four bytes hold milliseconds within the day and the bytes before them hold
            // the day count. For example, a 7-byte column puts the date in bytes 0-2 and the time
            // in bytes 3-6.
            int dateFieldLen = totalBytes - timeFieldLen;
            int dateValue = 0;
            int timeValue = 0;

            if (totalBytes > 0)
            {
                reader.readColumn(buffer, 0, totalBytes);

                dateValue = GetIntValue(buffer, dateFieldLen);

                byte[] timeBuffer = new byte[timeFieldLen];
                // The time bytes are copied out because GetIntValue always reads from index 0 of
                // the array it is given.
                Array.Copy(buffer, dateFieldLen, timeBuffer, 0, timeFieldLen);
                timeValue = GetIntValue(timeBuffer, timeFieldLen);
            }
            // As in GetProDate, ColumnType 4 gives the current time. An empty column gives day 0
            // with no milliseconds added.
            if (reader.ColumnType != 4)
            {
                GregorianCalendar calendar = new GregorianCalendar();
                DateTime gt = CalcDatePortion(dateValue);
                gt = calendar.AddMilliseconds(gt, timeValue);
                return gt;
            }
            else
                return DateTime.Now;
        }

		//this logic to be used by both getProDate  and getProDateTime
        internal virtual System.DateTime CalcDatePortion(int dateValue)
        {
            GregorianCalendar calendar = new GregorianCalendar();
            DateTime date;
            // dateValue is a signed day count. Adding 134244 places it against the switch point,
            // so a value of -134244 or less takes the earlier base date and a zero or negative
            // offset.
            int days = dateValue - -134244;

            // on or before the calendar change, count from 1582-10-04
            if (days <= 0)
            {
                date = new DateTime(1582, 10, 4);

                // Early values get a correction of 1 to 12 days, chosen by the lowest threshold
                // dateValue does not exceed. For example, -200000 gives days = -65756; it is above
                // -200937 but not above -164412, so it becomes -65755. Values above -164412 get no
                // correction.
                if (dateValue <= -675762)
                    days = days + 12;
                else if (dateValue <= -639237)
                    days = days + 11;
                else if (dateValue <= -602712)
                    days = days + 10;
                else if (dateValue <= -529662)
                    days = days + 9;
                else if (dateValue <= -493137)
                    days = days + 8;
                else if (dateValue <= -456612)
                    days = days + 7;
                else if (dateValue <= -383562)
                    days = days + 6;
                else if (dateValue <= -347037)
                    days = days + 5;
                else if (dateValue <= -310512)
                    days = days + 4;
                else if (dateValue <= -237462)
                    days = days + 3;
                else if (dateValue <= -200937)
                    days = days + 2;
                else if (dateValue <= -164412)
                    days = days + 1;

                date = calendar.AddDays(date, days);
            }
            else
            {
                // Later values add dateValue, not days, to the second base date, so 0 returns that
                // base date itself and 10 returns ten days after it.
                date = new DateTime(1950, 5, 2);
                date = calendar.AddDays(date, dateValue);
            }
            return date;
        }
		
		//returning DATETIMETZ
        internal virtual System.DateTime GetProDateTimeTZ()
		{
            int totalBytes = reader.ColumnLength;
            int timeFieldLen = 4;
            int timezoneFieldLen = 4;

            // The layout is the day count, then four bytes of milliseconds, then four bytes of
            // timezone minutes. For example, an 11-byte column puts the date in bytes 0-2, the
            // time in 3-6 and the timezone in 7-10.
            int dateFieldLen = totalBytes - timeFieldLen - timezoneFieldLen;
            int dateValue = 0;
            int timeValue = 0;
            int timezoneValue;
            // Milliseconds in one day, 86,400,000, used to carry the time across midnight.
            int oneday = 1000 * 60 * 60 * 24;
            double offSetTime = 0;

            if (totalBytes > 0)
            {
                reader.readColumn(buffer, 0, totalBytes);
                 
                dateValue = GetIntValue(buffer, dateFieldLen);

                byte[] timeBuffer = new byte[timeFieldLen];
                Array.Copy(buffer, dateFieldLen, timeBuffer, 0, timeFieldLen);
                timeValue = GetIntValue(timeBuffer, timeFieldLen);

                byte[] timezoneBuffer = new byte[timezoneFieldLen];
                Array.Copy(buffer, dateFieldLen + timeFieldLen, timezoneBuffer, 0,
                    timezoneFieldLen);
                timezoneValue = GetIntValue(timezoneBuffer, timezoneFieldLen);
                timezoneValue = (timezoneValue * 60 * 1000);// getting miliseconds for timezone diff.

                //local timestamp
                // conversion formula: local timestamp = timestamp + GMT time + timezone offset
                // convert local time stamp to GMT:
                // GMT time = timestamp - timezone offset - DST offset.
                // To get the DST offset, we need another method that gives the 
                // DST offset for the specified Progress date.

                GregorianCalendar calendar = new GregorianCalendar();
                // This date is built only to ask the local time zone for its UTC offset on that
                // day; it always counts from the later base date.
                DateTime serverDate = new DateTime(1950, 5, 2);
                serverDate = calendar.AddDays(serverDate, dateValue);

                //convert to local time
                TimeZone localZone = System.TimeZone.CurrentTimeZone;
                //Get the UTC (GMT) offset based on server's date and time
                TimeSpan span = localZone.GetUtcOffset(serverDate);
                double tzDifference = span.TotalMilliseconds;

                // Get offsetTime and compare with one day (offSetTime = double)
                offSetTime = timeValue + tzDifference;
                // Adding the offset can push the time past either end of the day, which moves the
                // date by one. For example, 23:00 is 82,800,000 ms; with a +2 hour offset that
                // gives 90,000,000, which becomes the next day at 3,600,000 ms (01:00).
                if (offSetTime >= oneday)
                {
                    dateValue = dateValue + 1; //new date
                    offSetTime = offSetTime - oneday;
                }
                else if (offSetTime < 0)
                {
                    dateValue = dateValue - 1; //new date
                    offSetTime = offSetTime + oneday;
                }

            }
            // ColumnType 4 again returns the current time; otherwise the adjusted day count goes
            // through CalcDatePortion and the adjusted milliseconds are added.
            if (reader.ColumnType != 4)
            {
                GregorianCalendar calendar = new GregorianCalendar();
                DateTime date = CalcDatePortion(dateValue);
                date = calendar.AddMilliseconds(date, offSetTime);
                return date;
            }
            else
                return DateTime.Now;
        }

        // converts big-endian bytes to an int
        private int GetIntValue(byte[] buffer, int fieldLen)
        {
            // This starts at -1 when the first byte's top bit is set, so the shifts keep the value
            // negative; a lone byte 0x80 gives -128. It serves the date, time and timezone parts.
            int intValue = 0;
            if (buffer[0] > 0x7F)
                intValue = -1;
            else
                intValue = 0;
            int i = 0;
            switch (fieldLen)
            {
                case 1: intValue = (intValue << 8) + buffer[i++];
                    break;

                case 2: intValue = (intValue << 8) + buffer[i++];
                    intValue = (intValue << 8) + buffer[i++];
                    break;

                case 3: intValue = (intValue << 8) + buffer[i++];
                    intValue = (intValue << 8) + buffer[i++];
                    intValue = (intValue << 8) + buffer[i++];
                    break;

                case 4: intValue = (intValue << 8) + buffer[i++];
                    intValue = (intValue << 8) + buffer[i++];
                    intValue = (intValue << 8) + buffer[i++];
                    intValue = (intValue << 8) + buffer[i];
                    break;
            }
            return intValue;
        }

		internal ProToDotNET(StreamReader r)
		{
			InitBlock();
			// Every decode method reads through this reader; the buffers are already allocated at
			// this point.
			reader = r;
		}
		
		internal virtual bool isNull()
		{
			// ColumnType 3 or 11 counts as null; type 11 is also the one noReturnValue reports, so
			// any column it flags is null as well.
			int type = reader.ColumnType;
			if (type == 3 || type == 11)
				return true;
			else
				return false;
		}

        internal virtual bool noReturnValue()
        {
            int type = reader.ColumnType;
            if (type == 11)
                return true;
            else
                return false;
        }

		internal virtual decimal getProDecimal(int scale)
		{
			int fieldLen = reader.ColumnLength;
			
			decimal decimalValue = 0;
			if (fieldLen != 0)
			{
                // Unlike the integer decoders, this one enlarges the shared buffer for long
                // columns.
                if (buffer.Length < fieldLen)
                    buffer = new byte[fieldLen];
				reader.readColumn(buffer, 0, fieldLen);
                int fieldIndex = fieldLen - 1;
                // Each byte after the first holds two digits, less one when the last low nibble is
                // 0xF. For example, 0x83 0x12 0x3F gives 3 digits.
                int numDigits = fieldIndex * 2;
                if ((buffer[fieldIndex] & 0x0F) == 0x0F)
                    numDigits--;

                // The sign is in the MSB of the value
                bool positive = ((buffer[0] & 0x80) == 0) ? false : true;

                // The decimal exponent is the lower nibble of MSB
                int place = (int)(buffer[0] & 0x7F);

                // The dot goes after digitsBeforeDot digits and moves one place right when there
                // is a minus sign; when place is 0, no dot is written.
                int digitsBeforeDot = numDigits - place; 
                int dotLocation;
                int signLength;
                // With no digits before the dot, writing starts one slot past the dot, which
                // itself follows any minus sign. For example, 0x83 0x12 0x3F puts the dot at index
                // 0 and writes 1, 2, 3 after it, giving ".123"; the negative form gives "-.123".
                if (place == 0)
                    dotLocation = -1;
                else
                    dotLocation = digitsBeforeDot + (positive ? 0 : 1);
                
                // Zero precceding digits
                if (digitsBeforeDot > 0)
                    signLength = (positive ? 0 : 1);
                else
                    signLength = dotLocation + 1;
                
                // Construct the char buffer to hold the value
                if (charBuffer.Length < numDigits+2)
                    charBuffer = new char[numDigits+2];

                // Leaving the decimal location empty, it will be filled later.
                int charArrayIndex = signLength;
                // Sign character in the char buffer
                if (!positive)
                    charBuffer[0] = '-';

                // Dot character in the char buffer
                if (dotLocation != -1)
                    charBuffer[dotLocation] = '.';

                // Digits are written high nibble first, skipping the dot slot whenever the index
                // reaches it. For example, 0x82 0x12 0x34 writes '1' and '2', skips index 2 which
                // holds '.', then writes '3' and '4', giving "12.34".
                for (int i = 1; i <= fieldIndex; i++)
                {
                    charBuffer[charArrayIndex++] = (char)('0' + ((buffer[i] & 0xF0) >> 4));
                    if (charArrayIndex == dotLocation) charArrayIndex++;

                    if (((buffer[i] & 0x0F) != 0xF))
                        charBuffer[charArrayIndex++] = (char)('0' + ((buffer[i] & 0x0F)));
                    if (charArrayIndex == dotLocation) charArrayIndex++;
                }

                // Taking the larger of the two lengths keeps a dot placed beyond the last written
                // digit.
                string decimalString = new string(charBuffer, 0, 
                    ((dotLocation > charArrayIndex) ? dotLocation: charArrayIndex)  );

                decimal result;
                
                // Parsing with en-US makes '.' the decimal separator whatever the current culture
                // is; if parsing fails, the result stays 0.
                if (decimal.TryParse(decimalString,
                                       NumberStyles.Number,
                                       CultureInfo.GetCultureInfo("en-US"),
                                       out result))
                    decimalValue = result;
            }
            
            return decimalValue;
		}
        /// <summary>
        /// Turns an initial-value string into a boxed value for the given type code; codes the
        /// switch does not handle return DBNull.Value.
        /// </summary>
        public static System.Object ConvertInitialValue(int proType, System.String initStr)
        {
            int midResult;			// added for converting string to integer
            long midLongResult;		// added for converting string to long
            bool midBooleanResult = false;    // added for converting string to boolean
            decimal midDecimalResult;        // added for converting string to decimal
            DateTime midDateResult;			// added for converting string to date
            DateTime midDateTimeResult;		// added for converting string to datetime

            switch (proType)
            {

                case 1: // TYPE STRING, init value can be string, and return is a string  
                    return initStr;

                case 4:	// INT32
                    midResult = Convert.ToInt32(initStr);
                    midResult = Int32.Parse(initStr);
                    return midResult;

                case 7:	// INTEGER64
                case 41:// INT64
                    midLongResult = Convert.ToInt64(initStr);
                    midLongResult = Int64.Parse(initStr);
                    return midLongResult;

                // Only the exact lowercase text "yes" gives true; anything else, including "YES"
                // or "true", gives false.
                case 3: // BOOLEAN
                    if (initStr.Equals("yes"))
                        midBooleanResult = true;
                    else
                        midBooleanResult = false;
                    return midBooleanResult;

                case 5: // DECIMAL
                    // Convert.ToDecimal uses the current culture, so the decimal separator follows
                    // the machine's settings.
                    midDecimalResult = Convert.ToDecimal(initStr);
                    return midDecimalResult;

                case 2: // DATE INITIAL date string
                    // convert to ProDate
                    if (initStr.Equals("today"))
                    {
                        midDateResult = DateTime.Today;
                    }
                    else
                    {
                        // Other values are read by fixed position: characters 0-1 are the month,
                        // 3-4 the day and 6-9 the year. "today" gives midnight of the current day.
                        string day = initStr.Substring(3, 2);
                        String month = initStr.Substring(0, 2);
                        String year = initStr.Substring(6, 4);
                        int dd = Convert.ToInt32(day);
                        int mm = Convert.ToInt32(month);
                        int yy = Convert.ToInt32(year);
                        midDateResult = new DateTime(yy, mm, dd);
                    }

                    return midDateResult;

                case 34: // DATETIME
                case 40: // DATETIME-TZ
                    // format: 10/11/2002 13:40:25.968 +08:00 or 10/11/2002 13:40:25.97 +08:00
                    // millisecond is optional, timezone is optional also in client's value.
                    // cast the string into a Pro-style dateTime object
                    if (initStr.Equals("now"))
                    {
                        midDateTimeResult = DateTime.Now;
                    }
                    else
                    {
                        string day = initStr.Substring(3, 2);
                        String month = initStr.Substring(0, 2);
                        String year = initStr.Substring(6, 4);
                        int dd = Convert.ToInt32(day);
                        int mm = Convert.ToInt32(month);
                        int yy = Convert.ToInt32(year);
                        // Hours, minutes and seconds sit at characters 11-12, 14-15 and 17-18 in
                        // the same fixed layout as the date.
                        string hour = initStr.Substring(11, 2);
                        String min = initStr.Substring(14, 2);
                        String sec = initStr.Substring(17, 2);
                        String msec = "000";
                        // tzStart is the index just before the timezone sign; it stays 19 when
                        // there is no fraction.
                        int tzStart = 19;
                        if (initStr.Length > 20 && initStr[19] == '.')
                        {
                            tzStart = 20;
                            while (tzStart < initStr.Length && Char.IsDigit(initStr[tzStart]))
                                tzStart++;
                            // Fraction digits after the dot are padded with zeros and cut to
                            // three, so ".97" becomes 970 ms and ".9685" becomes 968 ms; tzStart
                            // ends at the first non-digit after them.
                            msec = (initStr.Substring(20, tzStart - 20) + "000").Substring(0, 3);
                        }

                        int h = Convert.ToInt32(hour);
                        int m = Convert.ToInt32(min);
                        int s = Convert.ToInt32(sec);
                        int ms = Convert.ToInt32(msec);

                        // Type 34 ignores any timezone text and keeps the clock time exactly as
                        // given.
                        if (proType == 34)
                            midDateTimeResult = new DateTime(yy, mm, dd, h, m, s, ms);
                        else
                        {
                            // The sign is one character after tzStart, the hours two after and the
                            // minutes five after. For example, with no fraction, "... 13:40:25
                            // +08:00" has the sign at 20, the hours at 21-22 and the minutes at
                            // 24-25.
                            String tzDirection = initStr.Substring(tzStart + 1, 1);
                            String tzHour = initStr.Substring(tzStart + 2, 2);
                            String tzMin = initStr.Substring(tzStart + 5, 2);

                            int tzh = Convert.ToInt32(tzHour);
                            int tzm = Convert.ToInt32(tzMin);

                            // For example, "+08:00" gives 28,800,000 ms; a minus sign negates the
                            // offset.
                            double tzOffset = (tzh) * 60 * 60 * 1000;
                            tzOffset = tzOffset + (tzm * 60 * 1000);

                            if (tzDirection.Equals("-"))
                                tzOffset = -tzOffset;

                            double dateTimeTZ = (h) * 60 * 60 * 1000;
                            dateTimeTZ = dateTimeTZ + (m * 60 * 1000);
                            dateTimeTZ = dateTimeTZ + (s * 1000) + ms;

                            // The clock time minus the offset is added to midnight of the given
                            // day, so 13:40:25 at +08:00 becomes 05:40:25 before ToLocalTime is
                            // applied.
                            dateTimeTZ = dateTimeTZ - tzOffset;
                            DateTime gDateTimeTZ = new DateTime(yy, mm, dd);
                            gDateTimeTZ = gDateTimeTZ.AddMilliseconds(dateTimeTZ);

                            //convert to local time
                            TimeZone localZone = System.TimeZone.CurrentTimeZone;
                            midDateTimeResult = localZone.ToLocalTime(gDateTimeTZ);
                            return midDateTimeResult;
                        }
                    }

                    return midDateTimeResult;
            }// switch
            return DBNull.Value;
        }
	} // END OF CLASS
}
