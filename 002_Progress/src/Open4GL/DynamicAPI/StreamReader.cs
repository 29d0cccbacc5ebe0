namespace Progress.Open4GL.DynamicAPI
{

    using System;
    using System.IO;
    using System.Text;
    using Progress.Message;
    using Progress.Open4GL.Exceptions;

    /// <summary>   This is the class that will actually read columns for the client.
    /// The reading goes in the reverse order from how the data is written
    /// out on the server side.
    /// Columns are read until we encounter and end of stream, or end of row.
 	/// </summary>
    public class StreamReader
    {
        internal const int END_OF_COLUMN_STATE = 1;
        internal const int COLUMN_READING_STATE = 2;
        internal const int END_OF_STREAM_STATE = 3;
        internal const int END_OF_ROW_STATE = 4;
        
        private System.IO.Stream stream;
        private int tag;
        private int colLength;
        private int leftToRead;
        private int state;

        private int chunklen;
        private bool gotSchemaHeader;
        private Tracer trace;
        
    	private int m_marshalLevel;

    /// <summary> getter for member variable
    /// @return
    /// </summary>
		public bool hasSchemaHeader()
		{
			return gotSchemaHeader;
		}
		
		/// <summary>
		/// Reads one tag plus its fixed header bytes and sets state, colLength and leftToRead. In
		/// END_OF_STREAM or END_OF_ROW state it reads nothing and returns -1; only GetNextRow moves
		/// out of END_OF_ROW.
		/// </summary>
		private int GetNextItem()
		{
			if (state == END_OF_STREAM_STATE || state == END_OF_ROW_STATE)
				return - 1;
			
			try
			{
				tag = stream.ReadByte();
                if (trace.TraceLevel >= 7) traceTag(tag);
			}
			catch (System.IO.IOException ex)
			{
				ExceptionConverter.convertIOException(ex);
			}
			
			switch (tag)
			{				
				//
				// Header section tag
				//
				case 82: 
					try
					{
						gotSchemaHeader = true;  // now we know we have header info

						byte byte1 = (byte) stream.ReadByte();
						byte byte2 = (byte) stream.ReadByte();
						int levelFlag = stream.ReadByte();
						if (levelFlag == 1) // next marshaling level
						{
							byte1 = (byte) stream.ReadByte(); // ver low
							m_marshalLevel = stream.ReadByte(); // ver hi
						}
					}
					catch (System.IO.IOException ex)
					{
						ExceptionConverter.convertIOException(ex);
					}					

					state = END_OF_STREAM_STATE;
					return tag;

				//
				// End of stream, followed by two trailing bytes
				//
				case Tag.STREAM_TAG_TABLE:
					try
					{
						int byte1 = stream.ReadByte();
						int byte2 = stream.ReadByte();
					}
					catch (System.IO.IOException ex)
					{
						ExceptionConverter.convertIOException(ex);
					}

					state = END_OF_STREAM_STATE;
					return tag;

				// ReadByte returned -1, so there is no more data.
				case -1:
					state = END_OF_STREAM_STATE;
					return tag;
				
					//
					// End of data markers
					//
				case Tag.STREAM_TAG_ROW: 
				case Tag.STREAM_TAG_EXTENT: 
				case Tag.STREAM_TAG_BIMAGE: 
					state = END_OF_ROW_STATE;
					return tag;
				case Tag.STREAM_TAG_EMPTY_TAB: 
					state = END_OF_ROW_STATE;
					return tag;

				//
				// Column markers
				//
				case Tag.STREAM_TAG_UNKNOWN: 
				case Tag.STREAM_TAG_TODAY: 
				case Tag.STREAM_TAG_0FLD: 
				case Tag.STREAM_TAG_RETNOCHNG: 
					state = END_OF_COLUMN_STATE;
					colLength = 0;
					leftToRead = 0;
					return tag;

				//
				// LOBFIELDREQUEST
				//
				case Tag.STREAM_TAG_4BYTELEN:
					try
					{
						byte byte1 = (byte) stream.ReadByte();
						byte byte2 = (byte) stream.ReadByte();
						byte byte3 = (byte) stream.ReadByte();
						byte byte4 = (byte) stream.ReadByte();
						colLength = Util.extractLong(byte1,byte2, byte3, byte4); // Length of file

						byte1 = (byte) stream.ReadByte();
						byte2 = (byte) stream.ReadByte();
						chunklen = Util.extractShort(byte1, byte2);
					}
					catch (System.IO.IOException ex)
					{
						ExceptionConverter.convertIOException(ex);
					}
					leftToRead = 0;
					state = COLUMN_READING_STATE;
					return tag;
					
				// The header is 38 bytes after the tag: a total length, a chunk length, a second
				// length that replaces colLength, two more 4-byte values and a 20-byte code page
				// name. As with 4BYTELEN, leftToRead stays 0.
				case Tag.STREAM_TAG_LONGCHR:
					try
					{
						byte byte1 = (byte) stream.ReadByte();
						byte byte2 = (byte) stream.ReadByte();
						byte byte3 = (byte) stream.ReadByte();
						byte byte4 = (byte) stream.ReadByte();
						colLength = Util.extractLong(byte1,byte2, byte3, byte4); // Length of file

						byte1 = (byte) stream.ReadByte();
						byte2 = (byte) stream.ReadByte();
						chunklen = Util.extractShort(byte1, byte2);

						byte1 = (byte) stream.ReadByte();
						byte2 = (byte) stream.ReadByte();
						byte3 = (byte) stream.ReadByte();
						byte4 = (byte) stream.ReadByte();
						colLength = Util.extractLong(byte1, byte2, byte3, byte4);

                        // Row id not used yet .
						byte1 = (byte) stream.ReadByte();
						byte2 = (byte) stream.ReadByte();
						byte3 = (byte) stream.ReadByte();
						byte4 = (byte) stream.ReadByte();
						int rowId = Util.extractLong(byte1, byte2, byte3, byte4);

						byte1 = (byte) stream.ReadByte();
						byte2 = (byte) stream.ReadByte();
						byte3 = (byte) stream.ReadByte();
						byte4 = (byte) stream.ReadByte();
						int sequenceLow = Util.extractLong(byte1, byte2, byte3, byte4);

						byte[] codePageBytes = new byte[20];
						String codePage = null;
						for(int i = 0; i < 20; i++)
							codePageBytes[i] = (byte) stream.ReadByte();

						try 
						{
							codePage = new String(Encoding.UTF8.GetChars(codePageBytes, 0, 20));
						}
						catch (Exception e)
						{
							throw new Open4GLError(66,null,e);
						}

						// Only the first five characters are compared, so the name must start with
						// exactly "UTF-8"; any other code page is rejected.
						String cps = codePage.Substring(0, 5);
						String cpstr = "UTF-8";
						if (!cps.Equals(cpstr))
						{
							String s = "Codepage for output LONGCHAR param is not UTF-8";
							throw new Open4GLException(JCMsg.jcMSG038, new Object[]{s}, true); 
						}
					}
					catch (System.IO.IOException ex)
					{
							ExceptionConverter.convertIOException(ex);
					}
					leftToRead = 0;
					state = COLUMN_READING_STATE;
					return tag;

				//
				// Column length tags
				//
				case Tag.STREAM_TAG_2BYTELEN: 
					try
					{
						byte byte1 = (byte) stream.ReadByte();
						byte byte2 = (byte) stream.ReadByte();
						colLength = Util.extractShort(byte1, byte2);
					}
					catch (System.IO.IOException ex)
					{
							ExceptionConverter.convertIOException(ex);
					}
					leftToRead = colLength;
					state = COLUMN_READING_STATE;
					return tag;
                // The header is 27 bytes after the tag: a 4-byte length, a 2-byte chunk length, a
                // flag byte and a 20-byte code page. Unlike 4BYTELEN, leftToRead is set to the
                // full length.
                case Tag.STREAM_TAG_LOB:  //lob data
					try
					{
						byte byte1 = (byte) stream.ReadByte();
						byte byte2 = (byte) stream.ReadByte();
						byte byte3 = (byte) stream.ReadByte();
						byte byte4 = (byte) stream.ReadByte();
						colLength = Util.extractLong(byte1,byte2, byte3, byte4); // Length of Clob on server

						byte1 = (byte) stream.ReadByte();
						byte2 = (byte) stream.ReadByte();
						chunklen = Util.extractShort(byte1, byte2);
						
						byte1 = (byte) stream.ReadByte();
						int lobflag = byte1;

						byte[] codePageBytes = new byte[20];
						String codePage = null;
						for(int i = 0; i < 20; i++)
							codePageBytes[i] = (byte) stream.ReadByte();

						try 
						{
							codePage = new String(Encoding.UTF8.GetChars(codePageBytes, 0, 20));
						}
						catch (Exception e)
						{
							throw new Open4GLError(66,null,e);
						}
						// A zero first byte means no code page was sent, and the check is skipped.
						if(codePageBytes[0] !=0 )
						{
							String cps = codePage.Substring(0, 5);
							String cpstr = "UTF-8";
							if (!cps.Equals(cpstr))
							{
								String s = "Codepage for output CLOB field is not UTF-8";
								throw new Open4GLException(JCMsg.jcMSG038, new Object[]{s}, true); 
							}
						}
					}
					catch (System.IO.IOException ex)
					{
							ExceptionConverter.convertIOException(ex);
					}
					leftToRead = colLength;
					state = COLUMN_READING_STATE;
					return tag;

				//
				// Unknown tag
				//
				default: 
					// Any tag not listed above is an error that carries the tag value.
					ClientException ope = new ClientException(2, JCMsg.jcMSG016, new Object[]{tag.ToString()});
					throw ope;
			}
		}
		
/// <summary> Increment column, returning the new tag value
/// Columns may be incremented when in any state, but not incremented
/// past the end of the stream
/// </summary>
/// <returns> true if moved to new column, false
/// if no new column
/// </returns>
		public virtual bool GetNextColumn()
		{
			// Returns false once a row marker or stream end marker has been read. Further calls
			// keep returning false without reading.
			GetNextItem();
			if (state == END_OF_STREAM_STATE || state == END_OF_ROW_STATE)
				return false;
			else
				return true;
		}


/// <summary> End this row and get ready to read the next row.</summary>
/// <returns> true if successful, false if
/// there is no next row.
/// 
/// </returns>
		public virtual bool GetNextRow()
		{
            trace.print("called StreamReader.GetNextRow()", 7);
			// The row marker was already consumed by GetNextColumn, so only the state changes.
			if (state == END_OF_ROW_STATE)
			{
				state = END_OF_COLUMN_STATE;
				return true;
			}
			
			// Unread column bytes are skipped so that the next byte read is a tag.
			if (state == COLUMN_READING_STATE)
				skipColumn();
			
			
			// Remaining column tags of the current row are consumed until a row marker or an end
			// marker is reached.
			while (true)
			{
				int type = GetNextItem();
				switch (type)
				{
					case -1: // EOF
					case Tag.STREAM_TAG_TABLE: 
					case Tag.STREAM_TAG_EMPTY_TAB: 
					case 82: 
						return false;
					case Tag.STREAM_TAG_ROW: 
					case Tag.STREAM_TAG_EXTENT: 
						state = END_OF_COLUMN_STATE;
						return true;
					case Tag.STREAM_TAG_BIMAGE: 
						state = END_OF_COLUMN_STATE;
						return true;

					//
					// Column markers
					//
					case Tag.STREAM_TAG_UNKNOWN:
					case Tag.STREAM_TAG_TODAY:
					case Tag.STREAM_TAG_0FLD: 
					case Tag.STREAM_TAG_RETNOCHNG: 
						continue;
					
					//
					// Column length tags
					//
					case Tag.STREAM_TAG_2BYTELEN:
					case Tag.STREAM_TAG_4BYTELEN:
						skipColumn();
						continue;
					
					//
					// default: error
					//
					default: 
						ClientException ope = new ClientException(2, JCMsg.jcMSG016, new Object[]{type.ToString()});
						throw ope;
				}
			}
		}

    /// <summary> Length of the current column, as given by its tag.
    /// </summary>
		public virtual int ColumnLength
		{
			get
			{
				return colLength;
			}
			
		}

        /// <summary> The tag of the current column, or the last tag read
        /// from the stream.
        /// </summary>
		public virtual int ColumnType
		{
			get
			{
				return tag;
			}
			
		}
		
		/// <summary> Returns the number of bytes of the column that are left to be read,
		/// i.e. decreases by the number of bytes read.
		/// </summary>
		public virtual int LeftToRead
		{
			get
			{
				return leftToRead;
			}
			
			set
			{
				leftToRead = value;
			}
			
		}

        /// <summary> Getter for responses that use Version 3 schema or newer.  This value will indicate what marshalling
        /// style is used for that response.  A marshalling level of 0 (the default) indicates that data is marshaled in the traditional manner
        /// based upon the schema of the application. A marshalling level of one indicates that data is marshaled in a new manner
        /// based upon ISO and/or XML standards.
        /// </summary>
        public virtual int MarshalLevel
        {
            get
            {
                return m_marshalLevel;
            }
        }

        private void traceTag(int tag)
        {
            string tagstr;
            // The tag byte was already read, so its offset is one less. This is only reached at
            // trace level 7 or above, and it needs a stream that supports Position.
            long offset = (stream.Position - 1);
            tagstr = "TAG [0x" + offset.ToString("X4") +  "] 0x" + tag.ToString("X2") + ": " + Tag.TagString(tag);
            trace.print(tagstr,7);
        }
        /// <summary>
        /// The second argument is ignored.
        /// </summary>
        public StreamReader(System.IO.Stream s, int dummy)
            : this(s)
        {
        }

        public StreamReader(System.IO.Stream s)
        {
            stream = s;
            // Starting in END_OF_COLUMN_STATE lets the first GetNextColumn or GetNextRow read a
            // tag.
            state = END_OF_COLUMN_STATE;
            chunklen = 0;
            gotSchemaHeader = false;
            trace = RunTimeProperties.tracer; 
            m_marshalLevel = 0;
        }
	
/// <summary> close underlying stream</summary>
		public virtual void close()
		{
			try
			{
				stream.Close();
			}
			catch (System.IO.IOException ex)
			{
					ExceptionConverter.convertIOException(ex);
			}
		}
		
/// <summary> Skip through the characters until you get to the next column.
/// This is called when you try to get the next row during reading
/// state, i.e. you haven't read the data in the columns yet and
/// you want to get the next row.
/// </summary>
		public virtual void skipColumn()
		{
			try
			{
				// A -1 from ReadByte here is not detected; it simply counts as a skipped byte.
				for (int i = 0; i < leftToRead; i++)  
					stream.ReadByte();
			}
			catch (System.IO.IOException ex)
			{
				ExceptionConverter.convertIOException(ex);
			}
			
			state = END_OF_COLUMN_STATE;
			leftToRead = 0;
		}
		
/// <summary> Read the column into the buffer, starting at the given position.</summary>
/// <param name="buf">Buffer to write the characters into
/// </param>
/// <param name="pos">Position in the buffer to start storing the characters
/// </param>
/// <param name="howMuch">Number of chars to read
/// 
/// </param>
		public virtual int readColumn(byte[] buf, int pos, int howMuch)
		{
			int howMuchIsLeft;
			int i = 0;
			// Reads are clamped to what the column has left. Example: with 10 left, a request for
			// 4 returns 4 and leaves 6; a request for 100 then returns 6 and ends the column.
			if (howMuch <= leftToRead)
				howMuchIsLeft = howMuch;
			else
				howMuchIsLeft = leftToRead;
			try
			{				
				for (i = pos;howMuchIsLeft > 0;howMuchIsLeft--,i++)
				{
					// buf needs room from pos for the clamped count. A -1 at end of stream is
					// stored as 0xFF.
					buf[i] = (byte) stream.ReadByte();
				}
			}
			catch (System.IO.IOException ex)
			{
				ExceptionConverter.convertIOException(ex);
			}
			howMuch = i - pos;
			leftToRead -= howMuch;
			
			if (leftToRead == 0)
                state = END_OF_COLUMN_STATE;
			
			return howMuch;
		}
	}

}
