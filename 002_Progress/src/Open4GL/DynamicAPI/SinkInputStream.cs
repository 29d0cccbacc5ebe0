namespace Progress.Open4GL.DynamicAPI
{
    using System;
    using System.IO;

    using Progress.Open4GL.Broker;

    using Progress.Open4GL.Exceptions;
    using Progress.Common.Extra;

    /// <summary> This input stream reads the data that the connected open4gl
    /// server sends by way of the "broker".
    /// Each time the buffer is used up, the next batch of data is pulled
    /// with a read broker call.  A batch shorter than the buffer is the
    /// last one; once it is used up, the stream reports EOF.
 	/// </summary>

    internal class SinkInputStream : ProStream {
    	/// <summary>
    	/// ReadByte treats any batch shorter than BUFFER_SIZE as the last one, so m_buf must hold
    	/// exactly that many bytes.
    	/// </summary>
    	internal SinkInputStream(Progress.Open4GL.Broker.Broker b) : base(BUFFER_SIZE)
    	{
    		InitBlock();
    		source = b;
    		m_pos = 0;
    	}

        private const int BUFFER_SIZE = 120000;

    	private Progress.Open4GL.Broker.Broker source;
    	private int how_many = 0;
    	private bool last = false;
    	private int num = 0;
    	/*
    	* Close must be called only after no more reads will be
    	* performed because it clears state in the input stream that
    	* is needed for reads.
    	*
    	*/
    	private Tracer tracer;
    	
        private void  InitBlock() {
            tracer = RunTimeProperties.tracer;
        }

    /// <summary> Returns the next byte, pulling the next batch of data
    /// from the broker when the buffer is used up.
    /// If there are broker errors, this
    /// method translates them into something legal to IO.
    /// </summary>
    /// <returns> the next byte.  -1 = EOF = no more data.
    /// 
    /// </returns>
	public override int ReadByte()
	{
		// After Close, reads report EOF instead of throwing.
		if(source == null)
		{
			return - 1;
		}

        // how_many and m_pos both start at 0, so the first call always pulls a batch.
        if (m_pos == how_many && !last)
        {
            try
            {
                // Reset before the read so that if read throws, the next call reads again instead
                // of returning stale bytes.
                m_pos = 0;
                how_many = 0;

                tracer.print("Broker Call: before read()", 4);
                how_many = source.read(m_buf);

                tracer.print("Broker Call: after read()", 4);

                // Example: 250000 bytes arrive as 120000, 120000 and 10000, and only the third
                // sets last. An exact multiple of 120000 ends with a short read, which may be
                // empty.
                if(how_many<BUFFER_SIZE)
                    last = true;
            }
            catch(BrokerException e)
            {
                int errorNum = e.ErrorNum;
                // Error -2 ends the stream without disconnecting. Any other error disconnects
                // first and ignores a failing disconnect, so the original error is the one raised.
                if (errorNum == -2)
                {
                    throw new EndOfStreamException(ExceptionConverter.getProgressMessage(63));
                }
                else
                {
                    try
                    {
                        tracer.print("Broker Call: disconnect()", 4);
                        source.disconnect();
                    }
                    catch (Exception)
                    {
                    }
                    throw ExceptionConverter.convertBrokerException(e);
                }
            }
        }//Read more
        // A read returning -1 sets last, since -1 < BUFFER_SIZE, but m_pos stays 0. In that case
        // the second test is what reports EOF.
        if (m_pos == how_many || (last && how_many==-1))
        {
            //Last Read
            how_many = 0;
            // State is cleared here, so a later call pulls from the broker again unless Close has
            // cleared source.
            last = false;
            m_pos = 0;
            return(-1);
        }
        // Bytes come back as 0..255, so a data byte never collides with -1.
        return m_buf[m_pos++];
    }//read

    /// <summary>Read incoming data until the marked EOF, then close
    /// the input stream </summary>
    ///
    internal virtual void  flushClose()
    {
    	try
    	{
    		// Drains to the end marker. An IOException, including the EndOfStreamException raised
    		// for broker error -2, is only traced, and Close is then skipped.
    		while (ReadByte() != - 1)
    			;
    		Close();
    	}
    	catch (System.IO.IOException ioe)
    	{
    		tracer.print(ioe, 1);
    	}
    }
    
    /// <summary>Close this input stream. Closing an already closed
    /// stream does nothing.</summary>
    public override void Close()
    {
        try
        {
            // validate throws once source is null; swallowing that makes a second Close do
            // nothing.
            validate();
        }
        catch (System.Exception)
        {
            return;
        }
        source = null;
    }

    private void validate()
    {
    	if (source == null)
    		throw new System.IO.IOException(ExceptionConverter.getProgressMessage(64));
    }
}//SinkInputStream

}
