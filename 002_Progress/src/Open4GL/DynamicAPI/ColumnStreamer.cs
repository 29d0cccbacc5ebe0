/*
 * Writes one column value onto a byte stream, picking the wire layout from an integer type code.
 * streamColumn is the entry point. Null or DBNull becomes the single byte 3. Otherwise the switch
 * turns the value into bytes, usually in the shared buffer through writeInt, writeInt64,
 * writePaddedInt or writeDecimal, and hands them to streamBuffer, which writes byte 6 for an empty
 * result, or byte 5, a two-byte length and the bytes. The large-object and memptr codes write
 * their header fields straight to the stream. The stream, buffer and count fields are kept between
 * calls, so interleaved calls on one instance would mix their output.
 */
using Progress.Message;
using Progress.Open4GL;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.DynamicAPI
{
  public class ColumnStreamer
  {
    /// <summary>
    /// Destination for every write. It is set by the Stream constructor or replaced by each call of
    /// the internal streamColumn overload, and the parameterless constructor leaves it null, so it
    /// must be set before the public overload is used.
    /// </summary>
    private System.IO.Stream stream;
    /// <summary>
    /// Number of bytes the last encoder placed in buffer; streamColumn passes it to streamBuffer
    /// right after each encoder call.
    /// </summary>
    private int count;
    /// <summary>
    /// Scratch output for the encoders, reused across calls. 100 bytes covers integers (at most 8)
    /// and datetime-tz values (at most 12); writeDecimal replaces the array if it is shorter than
    /// needed.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// Character copy of a decimal's text for writeDecimal, grown when the text is longer than the
    /// array.
    /// </summary>
    private char[] charBuffer;

    internal ColumnStreamer()
    {
      buffer = new byte[100];
      charBuffer = new char[100];
    }

    internal ColumnStreamer(Stream s) : this()
    {
      stream = s;
    }

    /// <summary>
    /// Points the shared stream field at s before encoding, so later calls of the public overload
    /// keep writing to s.
    /// </summary>
    internal void streamColumn(Stream s, object obj, int type1)
    {
      stream = s;
      streamColumn(obj, type1);
    }

    public virtual void streamColumn(object obj, int type)
    {
      bool value = false;

      // Null and DBNull are handled before the type switch, so every case below can assume a real
      // value.
      if (obj == null || obj == System.DBNull.Value)
      {
        try
        {
          stream.WriteByte(3);
        }
        catch (System.IO.IOException ioe)
        {
          ExceptionConverter.convertIOException(ioe);
        }
      }
      else
      {
        // Two-byte representation value written after the length in the large-object and memptr
        // headers; those cases set it to the same value again.
        short col1 = 31744;
        switch (type)
        {
          case 2:
            // Only the calendar date is kept and written as a variable-length signed day count
            // from GetDeltaDays. For an empty DateHolder, ConvertToDateTime has already written
            // byte 3, so the method returns without writing more.
            DateTime inputDate = ConvertToDateTime(obj, out value);
            if (!value) { return; }
            inputDate = inputDate.Date;
            int delta2 = GetDeltaDays(inputDate);
            count = writeInt(delta2, buffer);
            streamBuffer(buffer, count);
            break;
          case 34:
            DateTime dtInput = ConvertToDateTime(obj, out value);
            if (!value) { return; }
            DateTime dtDate = dtInput.Date;
            TimeSpan dtTime = dtInput.TimeOfDay;
            // The day count uses writeInt's variable length, and the milliseconds since midnight
            // always take four bytes after it; 01:00:00 gives 3600000. For the day that
            // GetDeltaDays maps to 0, writeInt adds no bytes and the time starts at offset 0.
            int days = GetDeltaDays(dtDate);
            count = writeInt(days, buffer);
            count += writePaddedInt((int)dtTime.TotalMilliseconds, buffer, count);
            streamBuffer(buffer, count);
            break;
          case 40:
            DateTime dtInput1 = ConvertToDateTime(obj, out value);
            if (!value) { return; }
            // The offset is the current machine time zone's offset at that instant. It is written
            // in minutes after the UTC day count and time, so a UTC+2 value ends with 120.
            TimeZone tmZone = TimeZone.CurrentTimeZone;
            TimeSpan offSet = tmZone.GetUtcOffset(dtInput1);
            DateTime dtInputUTC = dtInput1.ToUniversalTime();
            DateTime dtDateUTC = dtInputUTC.Date;
            TimeSpan DtTimeUTC = dtInputUTC.TimeOfDay;
            int days1 = GetDeltaDays(dtDateUTC);
            count = writeInt(days1, buffer);
            count += writePaddedInt((int)DtTimeUTC.TotalMilliseconds, buffer, count);
            count += writePaddedInt((int)offSet.TotalMinutes, buffer, count);
            streamBuffer(buffer, count);
            break;
          case 4:
            // Accepts an exact Int32 or an IntHolder; an IntHolder with no value is written as
            // byte 3, like null.
            if (obj.GetType() == typeof(System.Int32))
            {
              count = writeInt((int)obj, buffer);
              streamBuffer(buffer, count);
            }
            else if (obj.GetType() == typeof(IntHolder))
            {
              IntHolder holder = (IntHolder)obj;
              if (holder.Value == null)
              {
                stream.WriteByte(3);
                break;
              }
              count = writeInt((int)holder.Value, buffer);
              streamBuffer(buffer, count);
            }
            break;
          case 41:
            // Same handling as the Int32 case, but with the eight-byte encoder.
            if (obj.GetType() == typeof(System.Int64))
            {
              count = writeInt64((long)obj, buffer);
              streamBuffer(buffer, count);
            }
            else if (obj.GetType() == typeof(LongHolder))
            {
              LongHolder holder = (LongHolder)obj;
              if (holder.Value == null)
              {
                stream.WriteByte(3);
                break;
              }
              count = writeInt64((long)holder.Value, buffer);
              streamBuffer(buffer, count);
            }
            break;
          case 11:
            col1 = 31744;
            try
            {
              byte[] data;
              byte[] length = new byte[4];

              // Get the data for the Memptr.
              data = ((Memptr)obj).Bytes;
              // An empty memptr is sent as byte 6. Otherwise byte 15 is followed by the four-byte
              // length from Util.insertLong and the two-byte representation.
              if (data.Length == 0)
              {
                stream.WriteByte(6);
                break;
              }
              stream.WriteByte(15);

              // Send the data's length.
              Util.insertLong(length, data.Length);
              for (int j = 0; j < 4; j++)
              {
                stream.WriteByte(length[j]);
              }

              // Send the length's representation (which just so happens to be UNKNOWN)
              stream.WriteByte(Util.getHighByte(col1));
              stream.WriteByte(Util.getLowByte(col1));

            }
            catch (System.IO.IOException ioe)
            {
              ExceptionConverter.convertIOException(ioe);
            }
            break;
          case 39:
            col1 = 31744; // representation UNKNOWN
            try
            {
              byte[] strBuff = null;
              byte[] lenBuffer = new byte[4];
              // Lengths are taken after UTF-8 encoding, so they count bytes, not characters. The
              // header is byte 18, the length, the representation, the length twice more, four
              // zero bytes, and the encoding name padded with zeros to 20 bytes.
              string strObj = (string)obj;
              if (strObj.Length == 0)
              {
                stream.WriteByte(6);
                break;
              }
              else
              {
                stream.WriteByte(18);

                strBuff = System.Text.Encoding.UTF8.GetBytes(strObj);
                // Send data's length
                Util.insertLong(lenBuffer, strBuff.Length);
                for (int num = 0; num < 4; num++)
                  stream.WriteByte(lenBuffer[num]);

                // Send length representation
                stream.WriteByte(Util.getHighByte(col1));
                stream.WriteByte(Util.getLowByte(col1));

                // output len
                for (int num = 0; num < 4; num++)
                {
                  stream.WriteByte(lenBuffer[num]);
                }
                // fill len
                for (int num = 0; num < 4; num++)
                {
                  stream.WriteByte(lenBuffer[num]);
                }
                // Empty len
                for (int num = 0; num < 4; num++)
                {
                  stream.WriteByte(0);
                }

                // Convert and send the encoding string.
                string strEncoding = "UTF-8";
                strBuff = System.Text.Encoding.UTF8.GetBytes(strEncoding);
                for (int num = 0; num < strBuff.Length; num++)
                {
                  stream.WriteByte(strBuff[num]);
                }
                for (int num = 0, cnt = 20 - strBuff.Length; num < cnt; num++)
                {
                  stream.WriteByte(0); // fill the encoding field
                }

              }

            }
            catch (System.IO.IOException ioe)
            {
              ExceptionConverter.convertIOException(ioe);
            }
            catch (System.Exception e)
            {
              // Any non-IO failure, including a failed cast of a non-string value, becomes
              // Open4GLError 66.
              throw new Open4GLError(66, null, e);
            }
            break;

          case 19:
          case 18:
            col1 = 31744; // representation UNKNOWN
            byte[] dataBuff = null;
            byte[] lenBuff = new byte[4];
            byte[] colBuff = null;
            int dataLen;

            // Character large objects are sent as UTF-8 together
            // with the name of their encoding.
            if (type == 19)
            {
              // For code 19 the string is sent as UTF-8 together with the name UTF-8. For code 18
              // the value must already be a byte array, and the encoding field stays empty.
              string strObj = (string)obj;
              dataBuff = System.Text.Encoding.UTF8.GetBytes(strObj);

              string strEncoding = "UTF-8";
              colBuff = System.Text.Encoding.UTF8.GetBytes(strEncoding);
            }
            else
            {
              dataBuff = (byte[])obj;
              colBuff = new byte[0];
            }

            dataLen = dataBuff.Length;

            // Layout: byte 19, four-byte data length, two-byte representation, a zero byte, the
            // encoding name padded with zeros to 20 bytes, then the data itself.
            stream.WriteByte(19);
            Util.insertLong(lenBuff, dataLen);
            for (int i = 0; i < 4; i++)
              stream.WriteByte(lenBuff[i]);
            stream.WriteByte(Util.getHighByte(col1));
            stream.WriteByte(Util.getLowByte(col1));
            stream.WriteByte(0);
            for (int i = 0; i < colBuff.Length; i++)
              stream.WriteByte(colBuff[i]);

            for (int i = 0, cnt = 20 - colBuff.Length; i < cnt; i++)
              stream.WriteByte(0); // pad out the encoding field

            for (int i = 0; i < dataLen; i++)
              stream.WriteByte(dataBuff[i]);
            break;
          case 7:
          case 10:
          case 14:
            long nl;
            // Handles, COM handles and LongHolder values are reduced to their long form. Any other
            // object is unboxed as long, which throws InvalidCastException for a boxed int.
            if (obj is Handle)
              nl = ((Handle)obj).Long;
            else if (obj is COMHandle)
              nl = ((COMHandle)obj).Long;
            else if (obj is LongHolder)
              nl = ((LongHolder)obj).LongValue;
            else
              nl = (long)obj;
            count = writeInt64(nl, buffer);
            streamBuffer(buffer, count);
            break;
          case 8:
          case 13:
            byte[] rawbuf;
            // Raw bytes are streamed as they are; an empty array becomes byte 6 through
            // streamBuffer.
            if (obj is byte[])
              rawbuf = (byte[])obj;
            else
              rawbuf = ((Rowid)obj).Bytes;
            streamBuffer(rawbuf, rawbuf.Length);
            break;
          case 1:
            if (obj == System.DBNull.Value)
            {
              stream.WriteByte(3);
            }
            else
            {
              string strValue = (string)obj;
              // An empty string becomes byte 6; otherwise its UTF-8 bytes are framed by
              // streamBuffer.
              if (strValue.Length == 0)
                stream.WriteByte(6);
              else
              {
                byte[] buff = null;
                try
                {
                  buff = System.Text.Encoding.UTF8.GetBytes((string)obj);
                }
                catch (Exception e)
                {
                  throw new Open4GLError(66, null, e);
                }
                streamBuffer(buff, buff.Length);
              }
            }
            break;
          case 15:
          case 17:
            // These codes send 3 whatever the value. It is framed by streamBuffer as a one-byte
            // payload (byte 5, two length bytes, then 3), not as the bare null byte.
            buffer[0] = (byte)3; // UNKNOWN type
            streamBuffer(buffer, 1);
            break;
          case 36:
          case 37:
            buffer[0] = (byte)3;
            streamBuffer(buffer, 1);
            break;
          case 3:
            if (obj.GetType() == typeof(System.Boolean))
            {
              bool blValue = (bool)obj;
              // True is the single byte 1; false leaves count 0, so streamBuffer writes byte 6.
              if (blValue)
              {
                count = 1;
                buffer[0] = (byte)1;
                streamBuffer(buffer, count);
              }
              else
              {
                count = 0;
                streamBuffer(buffer, count);
              }
            }
            else if (obj.GetType() == typeof(BooleanHolder))
            {
              BooleanHolder holder = (BooleanHolder)obj;
              if (holder.Value == null)
              {
                stream.WriteByte(3);
                break;
              }
              bool blValue = (bool)holder.Value;
              if (blValue)
              {
                count = 1;
                buffer[0] = (byte)1;
                streamBuffer(buffer, count);
              }
              else
              {
                count = 0;
                streamBuffer(buffer, count);
              }
            }
            break;
          case 5:
            // Starts at zero, so any other object type encodes as zero: writeDecimal returns 0 and
            // streamBuffer writes byte 6.
            decimal d = new decimal(0);
            if (obj.GetType() == typeof(System.Decimal))
            {
              d = (decimal)obj;
            }
            else if (obj.GetType() == typeof(DecimalHolder))
            {
              DecimalHolder dh = (DecimalHolder)obj;
              if (dh.Value == null)
              {
                stream.WriteByte(3);
                break;
              }
              d = dh.DecimalValue;
            }
            // writeDecimal fills the buffer field and may replace it, so streaming the field
            // afterwards picks up the new array.
            count = writeDecimal(d, buffer);
            streamBuffer(buffer, count);
            break;
          default:
            // Unknown type codes raise Open4GLError 15 with the code as text.
            throw new Open4GLError(15, new object[] { type.ToString() });
        } // end switch
      } // end if
    } // end method

    /// <summary>
    /// Returns the signed number of whole days from 2 May 1950 to inputDate, so 3 May 1950 gives 1
    /// and 1 May 1950 gives -1. Dates before 15 Oct 1582 get 10 added. The threshold chain then
    /// subtracts between 1 and 12 more for the oldest dates, more the further back they are. The
    /// magnitude comes from TimeSpan.Days on the absolute tick difference, so callers pass midnight
    /// values.
    /// </summary>
    private int GetDeltaDays(DateTime inputDate)
    {
      DateTime defaultDate = new DateTime(1950, 5, 2);
      DateTime julGreg = new DateTime(1582, 10, 15);
      int delta = 0;
      long find_differenceTicks = System.Math.Abs(defaultDate.Ticks - inputDate.Ticks);
      delta = System.TimeSpan.FromTicks(find_differenceTicks).Days;
      if (inputDate.Ticks < defaultDate.Ticks)
        delta *= -1;
      int result = System.DateTime.Compare(inputDate, julGreg);
      if (result < 0)
        delta = delta + 10;
      if (delta <= -675751)
        delta -= 12;
      else if (delta <= -639227)
        delta -= 11;
      else if (delta <= -602703)
        delta -= 10;
      else if (delta <= -529654)
        delta -= 9;
      else if (delta <= -493130)
        delta -= 8;
      else if (delta <= -456606)
        delta -= 7;
      else if (delta <= -383557)
        delta -= 6;
      else if (delta <= -347033)
        delta -= 5;
      else if (delta <= -310509)
        delta -= 4;
      else if (delta <= -237460)
        delta -= 3;
      else if (delta <= -200936)
        delta -= 2;
      else if (delta <= -164412)
        delta -= 1;
      return delta;
    }

    /// <summary>
    /// Accepts a DateTime or a DateHolder. For a DateHolder with no value it writes the null byte 3
    /// itself and sets hasValue false, which tells streamColumn to stop. Other object types yield
    /// tick 0 with hasValue true.
    /// </summary>
    private DateTime ConvertToDateTime(object obj, out bool hasValue)
    {
      DateTime dateTime = new DateTime(0);
      hasValue = true;
      if (obj.GetType() == typeof(System.DateTime))
      {
        dateTime = (System.DateTime)obj;
      }
      else if (obj.GetType() == typeof(DateHolder))
      {
        DateHolder dh = (DateHolder)obj;
        if (dh.Value == null)
        {
          stream.WriteByte(3);
          hasValue = false;
        }
        else
          dateTime = dh.DateValue;
      }
      return dateTime;
    }

    /// <summary>
    /// Writes num as exactly four big-endian bytes starting at buffer[pos] and returns 4, whatever
    /// the value; 3600000 becomes 00 36 EE 80.
    /// </summary>
    private int writePaddedInt(int num, byte[] buffer, int pos)
    {
      byte b1 = (byte)num;
      num >>= 8;
      byte b2 = (byte)num;
      num >>= 8;
      byte b3 = (byte)num;
      num >>= 8;
      byte b4 = (byte)num;

      buffer[pos++] = b4;
      buffer[pos++] = b3;
      buffer[pos++] = b2;
      buffer[pos] = b1;

      return 4;
    }

    private void AppendToStreamBuffer(byte[] buf, int bufCnt, ref byte[] destBuf, int destBufCnt)
    {
      int lastPos = 4 - bufCnt;
      for (int i = 0; i < 4; i++)
      {
        if (i < lastPos)
        {
          if (i < bufCnt)
            destBuf[i + count] = buf[i];
          else
            destBuf[i + count] = 0;
        }
      }
    }

    private int writeDecimal(decimal obj, byte[] buf)
    {
      // The en-US culture fixes '.' as the decimal separator, which the digit scan below depends
      // on.
      CultureInfo culture = new CultureInfo("en-US");
      string val = obj.ToString(culture);

      int len = val.Length;
      if (charBuffer.Length < len)
        charBuffer = new char[len];

      int i = 0, j = 0;
      while (i < len)
      {
        charBuffer[j] = val[i];
        i++;
        j++;
      }

      bool isPositive = true;
      int index = 0;
      int dot = -1;
      // A leading sign is skipped by starting index at 1; only '-' clears isPositive.
      switch (charBuffer[0])
      {
        case '-':
          isPositive = false;
          index = 1;
          break;
        case '+':
          index = 1;
          break;
      }
      bool allZeros = true;
      for (i = index; i < len; i++)
      {
        if (charBuffer[i] == '.')
          dot = i;
        else
          if (charBuffer[i] != '0')
          allZeros = false;
      }

      // Zero in any form, such as 0.00, returns length 0, so streamBuffer sends byte 6.
      if (allZeros)
        return 0;

      int origNumOfDigits = len - index;
      if (dot != -1)
        origNumOfDigits--;

      // Example: for -12.50 the text has length 6, index 1 and the dot at 3, so origNumOfDigits is
      // 4 and origDecimals is 2.
      int origDecimals = (dot == -1) ? 0 : origNumOfDigits + index - dot;

      int excess;
      // Fraction digits past the 15th are dropped by shortening both counts, which truncates
      // rather than rounds.
      if (origDecimals > 15)
      {
        excess = origDecimals - 15;
        origDecimals -= excess;
        origNumOfDigits -= excess;
      }

      // Trailing fraction zeros are removed: for -12.50 the scan starts at the final '0' and
      // leaves 3 digits and 1 decimal.
      if (origDecimals > 0)
      {
        int pos = index + origNumOfDigits;
        while (charBuffer[pos--] == '0')
        {
          origDecimals--;
          origNumOfDigits--;
        }
      }

      // More than 50 significant digits raises ClientException 5.
      if (origNumOfDigits > 50)
        throw new ClientException(5, Progress.Message.JCMsg.jcMSG016,
                                           new object[] { origNumOfDigits.ToString() });

      // Two digits fit in each byte after one header byte: 3 digits need 2 bytes, so -12.50 takes
      // 3 bytes in all.
      int newLen = (origNumOfDigits % 2 + origNumOfDigits) / 2;
      int bufLen = newLen + 1;

      if (buffer.Length < bufLen)
        buffer = new byte[bufLen];

      byte scale = System.Convert.ToByte(origDecimals);
      // The header byte holds the sign in its top bit (0x80 when positive) and the scale in the
      // low seven bits, giving 0x01 for -12.50.
      buffer[0] = isPositive ? (byte)0x80 : (byte)0;
      byte toOr = System.Convert.ToByte(scale & 0x7f);
      buffer[0] |= toOr;

      int j2 = 1;
      int x = index;
      // Digits are packed high nibble first and the '.' is skipped. An odd final digit gets 0x0F
      // in its low nibble, so -12.50 packs to 0x12 0x5F. i advances twice per pass, once for each
      // digit.
      for (i = 0; i < origNumOfDigits; i++)
      {
        if (charBuffer[x] == '.')
          x++;
        byte digit = (byte)(charBuffer[x++] - '0');
        buffer[j2] = (byte)(digit << 4);
        i++;
        if (charBuffer[x] == '.')
          x++;

        if (i == origNumOfDigits)
        {
          buffer[j2] |= (byte)0x0f;
          break;
        }
        digit = (byte)(charBuffer[x++] - '0');
        buffer[j2++] |= digit;
      }
      return bufLen;
    }

    /// <summary>
    /// Encodes num big-endian in the fewest bytes whose top bit still matches the sign, and returns
    /// that count. 0 gives no bytes, 100 gives one, 200 gives 00 C8, 300 gives 01 2C and -200 gives
    /// FF 38. Only the first one to four bytes of buf are set.
    /// </summary>
    private int writeInt(int num, byte[] buf)
    {
      int x = 0;
      if (num == 0)
        return 0;
      else if (num > 0)
      {
        if (num < 128)
        {
          buf[x] = (byte)num;
          return 1;
        }
        byte b3 = (byte)num;
        num >>= 8;
        if (num < 127)
        {
          buf[x++] = (byte)num;
          buf[x] = b3;
          return 2;
        }
        else
        {
          byte b2 = (byte)num;
          num >>= 8;
          if (num < 127)
          {
            buf[x++] = (byte)num;
            buf[x++] = b2;
            buf[x] = b3;
            return 3;
          }
          else
          {
            byte b1 = (byte)num;
            num >>= 8;
            buf[x++] = (byte)num;
            buf[x++] = b1;
            buf[x++] = b2;
            buf[x] = b3;
            return 4;
          }
        }
      }
      else if (num > -128)
      {
        buf[x] = (byte)num;
        return 1;
      }
      else
      {
        byte b3 = (byte)num;
        num >>= 8;
        if (num > -128)
        {
          buf[x++] = (byte)num;
          buf[x] = b3;
          return 2;
        }
        else
        {
          byte b2 = (byte)num;
          num >>= 8;
          if (num > -128)
          {
            buf[x++] = (byte)num;
            buf[x++] = b2;
            buf[x] = b3;
            return 3;
          }
          else
          {
            byte b1 = (byte)num;
            num >>= 8;
            buf[x++] = (byte)num;
            buf[x++] = b1;
            buf[x++] = b2;
            buf[x] = b3;
            return 4;
          }
        }
      }
    }

    /// <summary>
    /// Uses the same minimal signed big-endian layout as writeInt, extended to eight bytes;
    /// 2147483648 becomes 00 80 00 00 00, five bytes.
    /// </summary>
    private int writeInt64(long num, byte[] buf)
    {
      int x = 0;
      if (num == 0)
        return 0;
      else if (num > 0)
      {
        if (num < 128)
        {
          buf[x] = (byte)num;
          return 1;
        }
        byte b8 = (byte)num;
        num >>= 8;
        if (num < 127)
        {
          buf[x++] = (byte)num;
          buf[x] = b8;
          return 2;
        }
        else
        {
          byte b7 = (byte)num;
          num >>= 8;
          if (num < 127)
          {
            buf[x++] = (byte)num;
            buf[x++] = b7;
            buf[x] = b8;
            return 3;
          }
          else
          {
            byte b6 = (byte)num;
            num >>= 8;
            if (num < 127)
            {
              buf[x++] = (byte)num;
              buf[x++] = b6;
              buf[x++] = b7;
              buf[x] = b8;
              return 4;
            }
            else
            {
              byte b5 = (byte)num;
              num >>= 8;
              if (num < 127)
              {
                buf[x++] = (byte)num;
                buf[x++] = b5;
                buf[x++] = b6;
                buf[x++] = b7;
                buf[x] = b8;
                return 5;
              }
              else
              {
                byte b4 = (byte)num;
                num >>= 8;
                if (num < 127)
                {
                  buf[x++] = (byte)num;
                  buf[x++] = b4;
                  buf[x++] = b5;
                  buf[x++] = b6;
                  buf[x++] = b7;
                  buf[x] = b8;
                  return 6;
                }
                else
                {
                  byte b3 = (byte)num;
                  num >>= 8;
                  if (num < 127)
                  {
                    buf[x++] = (byte)num;
                    buf[x++] = b3;
                    buf[x++] = b4;
                    buf[x++] = b5;
                    buf[x++] = b6;
                    buf[x++] = b7;
                    buf[x] = b8;
                    return 7;
                  }
                  else
                  {
                    byte b2 = (byte)num;
                    num >>= 8;
                    buf[x++] = (byte)num;
                    buf[x++] = b2;
                    buf[x++] = b3;
                    buf[x++] = b4;
                    buf[x++] = b5;
                    buf[x++] = b6;
                    buf[x++] = b7;
                    buf[x] = b8;
                    return 8;
                  }
                }
              }
            }
          }
        }
      }
      else if (num > -128)
      {
        buf[x] = (byte)num;
        return 1;
      }
      else
      {
        byte b8 = (byte)num;
        num >>= 8;
        if (num > -128)
        {
          buf[x++] = (byte)num;
          buf[x] = b8;
          return 2;
        }
        else
        {
          byte b7 = (byte)num;
          num >>= 8;
          if (num > -128)
          {
            buf[x++] = (byte)num;
            buf[x++] = b7;
            buf[x] = b8;
            return 3;
          }
          else
          {
            byte b6 = (byte)num;
            num >>= 8;
            if (num > -128)
            {
              buf[x++] = (byte)num;
              buf[x++] = b6;
              buf[x++] = b7;
              buf[x] = b8;
              return 4;
            }
            else
            {
              byte b5 = (byte)num;
              num >>= 8;
              if (num > -128)
              {
                buf[x++] = (byte)num;
                buf[x++] = b5;
                buf[x++] = b6;
                buf[x++] = b7;
                buf[x] = b8;
                return 5;
              }
              else
              {
                byte b4 = (byte)num;
                num >>= 8;
                if (num > -128)
                {
                  buf[x++] = (byte)num;
                  buf[x++] = b4;
                  buf[x++] = b5;
                  buf[x++] = b6;
                  buf[x++] = b7;
                  buf[x] = b8;
                  return 6;
                }
                else
                {
                  byte b3 = (byte)num;
                  num >>= 8;
                  if (num > -128)
                  {
                    buf[x++] = (byte)num;
                    buf[x++] = b3;
                    buf[x++] = b4;
                    buf[x++] = b5;
                    buf[x++] = b6;
                    buf[x++] = b7;
                    buf[x] = b8;
                    return 7;
                  }
                  else
                  {
                    byte b2 = (byte)num;
                    num >>= 8;
                    buf[x++] = (byte)num;
                    buf[x++] = b2;
                    buf[x++] = b3;
                    buf[x++] = b4;
                    buf[x++] = b5;
                    buf[x++] = b6;
                    buf[x++] = b7;
                    buf[x] = b8;
                    return 8;
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Frames a payload. A count of 0 becomes the single byte 6. Otherwise it writes byte 5, the
    /// count as two bytes from Util.getHighByte then getLowByte, and the first count bytes of
    /// buffer. IOExceptions go to ExceptionConverter.convertIOException.
    /// </summary>
    private void streamBuffer(byte[] buffer, int count)
    {
      try
      {
        if (count == 0)
        {
          stream.WriteByte(6);
          return;
        }
        stream.WriteByte(5);
        stream.WriteByte(Util.getHighByte((short)count));
        stream.WriteByte(Util.getLowByte((short)count));
        for (int x = 0; x < count; x++)
        {
          stream.WriteByte(buffer[x]);
        }
      }
      catch (System.IO.IOException ioe)
      {
        ExceptionConverter.convertIOException(ioe);
      }
    }



  }
}
