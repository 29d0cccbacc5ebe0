namespace Progress.Open4GL.DynamicAPI
{

    using System;
    using System.IO;
    using Progress.Open4GL.Broker;
    using OutputStreamMode = Progress.Open4GL.Broker.Broker_Fields;

    using Progress.Open4GL.Exceptions;
    using Progress.Common.Extra;

    /// <summary>   This OutputStream class collects data a block at a time
    /// and writes that data via a broker write().
 	/// </summary>
    internal class SrcOutputStream : ProStream
    {
    	/// <summary>
    	/// Data goes out in full 25000-byte blocks from WriteByte, and Close sends the remainder.
    	/// Example: 60000 bytes are sent as 25000 and 25000, then 10000 on Close.
    	/// </summary>
    	internal SrcOutputStream(Progress.Open4GL.Broker.Broker b)
    	{
    		InitBlock();
    		sink = b;
    		pos = 0;
    		buffer = new byte[BUFFER_SIZE]; 
    	}

        private const int BUFFER_SIZE = 25000;
    	private Progress.Open4GL.Broker.Broker sink;
    	private byte[] buffer;
    	private int pos;
    	private Tracer tracer;
    	
    	private void  InitBlock()
    	{
    		tracer = RunTimeProperties.tracer;
    	}
    	
    	/*********
    		Write Methods
    	**********/
    
    /// <summary>Write a single byte. </summary>
    /// <param name="b">An integer.  The value is converted to a byte.
    /// 
    /// </param>
    /// <exception cref="IOException"> if there is a broker error
    /// </exception>
		public void WriteByte(int b)
		{
			// Every write after any kind of close throws Open4GLError 62.
			validate();
			buffer[pos++] = (byte)b;
			if (pos == BUFFER_SIZE)
			{
				try
				{
					tracer.print("Broker Call: write()", 4);
					sink.write(buffer, 0, BUFFER_SIZE);
				}
				catch(BrokerException e)
				{
					int errorNum = e.ErrorNum;
					// On error -5 the stream is stop-closed and the pending block is dropped.
					// stopClose clears sink even if it throws.
					if (errorNum == -5)
					{
						stopClose();
						pos = 0;
						throw new System.IO.IOException(ExceptionConverter.getProgressMessage(61), e);
					}
					// Other errors disconnect, ignoring a broker failure during the disconnect.
					// The stream is then left closed, so later writes fail in validate.
					try
					{
						tracer.print("Broker Call: disconnect()",
						4);
						sink.disconnect();
					}
					catch(BrokerException )
					{
						//We are trying to close this connection, and this has failed
						//while trying to inform the other process about it.
						//Ignore any problems.
					}
					sink = null;
					pos = 0;
					throw ExceptionConverter.convertBrokerException(e);
				}
				// Reset only after a successful write; the failing paths above reset pos
				// themselves.
				pos = 0;
			}
		}

    /// <summary>Write bytes. </summary>
    /// <param name="buffer">The data.
    /// </param>
    /// <param name="offset">StartingOffset.
    /// </param>
    /// <param name="count">Length.
    /// 
    /// </param>
    /// <exception cref="IOException"> If there is a broker error. </exception>
		public override void Write(byte[] buffer, int offset, int count)
		{
			// Bytes go through WriteByte one at a time, so a broker error midway leaves the
			// earlier bytes already sent or buffered. A count of 0 writes nothing.
			for (int i = 0; i < count; i++)
				WriteByte(buffer[offset + i]);
		}
		
    /// <summary>Write a single byte. </summary>
    /// <param name="b">A byte. </param>
    /// <exception cref="IOException"> if there is a broker error
    /// </exception>
		public override void WriteByte(byte b)
		{
			// The cast selects the int overload; without it this call would recurse into itself.
			WriteByte((int) b);
		}
		
    /*********
    	Close Methods
    **********/
    
    /// <summary>Bad close (abort) </summary>
    /// <exception cref="Open4GLError"> if the output stream is already closed
    /// </exception>
    internal virtual void  badClose()
    {
    	// Buffered bytes are not written before CLOSE_WRITE_BAD is sent. sink is cleared even when
    	// the call fails.
    	validate();
        try
        {
            tracer.print("Broker Call: prepareToReceive(CLOSE_WRITE_BAD)", 
            4);
            sink.prepareToReceive(OutputStreamMode.CLOSE_WRITE_BAD);
        }
        catch(BrokerException e)
        {
            throw ExceptionConverter.convertBrokerException(e);
        }
        finally
        {
            sink = null;
        }
    }

	/// <summary>Stop close </summary>
	/// <exception cref="Open4GLError"> if the output stream is already closed
	/// </exception>
	internal virtual void stopClose()
    {
		validate();
        try
        {
            tracer.print("Broker Call: prepareToReceive(CLOSE_WRITE_STOP)", 
            4);
            sink.prepareToReceive(OutputStreamMode.CLOSE_WRITE_STOP);
        }
        catch(BrokerException e)
        {
            throw ExceptionConverter.convertBrokerException(e);
        }
        finally
        {
            sink = null;
        }
    }
    
    /// <summary> Close this stream, i.e. end writes. Writes
    /// are ended, but there may still be some processing
    /// to do on the source side before the last message
    /// is shipped back.</summary>
    /// <exception cref="IOException"> May be thrown in case of a bad sink.
    /// 
    /// </exception>
    public override void Close()
    {
        validate();
        try
        {
            // An empty remainder is not sent as a zero-length write.
            if (pos == 0)
            {
                tracer.print("Broker Call: prepareToReceive(CLOSE_WRITE_GOOD)", 
                4);
            	sink.prepareToReceive(OutputStreamMode.CLOSE_WRITE_GOOD);
        	}
        	else
        	{
                tracer.print("Broker Call: write()", 4);
                sink.write(buffer, 0, pos);
                tracer.print("Broker Call: prepareToReceive(CLOSE_WRITE_GOOD)", 
                4);
                sink.prepareToReceive(OutputStreamMode.CLOSE_WRITE_GOOD);
            }
        }
        catch(BrokerException e)
        {
            // The finally below runs only after this catch, so sink is still set when stopClose
            // validates it.
            if (e.ErrorNum == -5)
                stopClose();
            else
            throw ExceptionConverter.convertBrokerException(e);
        }
        finally
        {
            // The stream ends closed whether or not Close succeeded.
            sink = null;
        }
    }
    
    /// <summary>Get the status of the output stream. </summary>
    /// <returns> true if open, false if closed.
    /// 
    /// </returns>
    internal virtual bool isOpen()
    {
    	return (sink != null);
    }
    
    /// <summary>Throw Exception if this is a closed output stream. </summary>
    /// <exception cref="Open4GLError"> exception if this is a closed output stream.
    /// 
    /// </exception>
    private void validate()
    {
    	if (sink == null)
			throw new Open4GLError(62, null);
    }
}//SrcOutputStream
}
