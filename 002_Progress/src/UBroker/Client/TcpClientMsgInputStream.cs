using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Progress.Common.Extra;
using Progress.UBroker.Util;

namespace Progress.UBroker.Client
{
#region .cs
  /// Specialized Message input stream class for SOCKET-based client connections to
  /// a Progress 4GL server. Provides the implementation for reading 4GL Messages
  /// from a TCP network stream.
  /// @see ubMsg
  /// @see ubMsgInputStream
  public class TcpClientMsgInputStream : BufferedInputStream, ubConstants, IubMsgInputStream
  {
    private NetworkClientProtocol m_parentProtocol = null;
    private Logger      m_log;
    private int         m_logDest;
    private int         m_streamTraceLevel;
    private int         m_serverType;
    private int         m_msgBufferSize;
    private int         m_retryCount;
    private int         m_retryInterval;
    private System.Net.Sockets.Socket m_socket = null;

    /// <summary>
    /// Reports only whether data is pending, as 1 or 0, never the actual byte count.
    /// </summary>
    public int available()
    {
       if (DataAvailable)
          return 1;
       return 0;
    }

    /// <summary>
    /// Only removes this stream from the shared mark manager, under that manager's lock; the
    /// underlying stream and socket stay open.
    /// </summary>
    public void close()
    {
      lock (SupportClass.BufferedStreamManager.manager.SyncRoot)
      {
        SupportClass.BufferedStreamManager.manager.Remove(this);
      }
    }

    /// Constructor
    /// @param parentProtocol  NetworkClientProtocol enclosing this stream
    /// @param inStream        Stream buffered from the input stream
    /// @param serverType      type of the server being connected to
    public TcpClientMsgInputStream(NetworkClientProtocol parentProtocol, Stream inStream, int serverType)
       : base(inStream, 10240)
    {
      // Defaults are set before the argument check; the assignments below then override the server
      // type and log destination.
      InitBlock();
      if (parentProtocol == null)
        throw new NullReferenceException("Cannot initialize with a null protocol object");

        m_parentProtocol = parentProtocol;
        m_serverType = serverType;
        m_log = m_parentProtocol.loggingObject();
        m_logDest = m_parentProtocol.loggingDestination();

        // The raw socket object must be either ProSslClient or ProTcpClient; any other type makes
        // the cast in the else branch throw InvalidCastException.
        object proClient = parentProtocol.rawSocket();
        if (proClient is ProSslClient)
        {
            m_socket = ((ProSslClient)proClient).Client;
        }
        else
        {
            m_socket = ((ProTcpClient)proClient).Client;
        }
    }

    private void InitBlock()
    {
      m_logDest   = 0;
      m_streamTraceLevel = 6;
      m_serverType = 0;
      m_msgBufferSize = 10240;
    }

    /// Reads one message from the NetworkProtocol stream.
    /// @return  - the message read else null if the stream has been closed or
    /// cleanly disconnected
    /// @exceptions
    /// <dl>
    /// <dt> MsgFormatException <dt> When the message format is incompatible
    /// with the underlying server.
    /// <dt>java.io.IOException <dt> on stream or protocol error
    public virtual ubMsg readMsg()
    {
      // The lock serializes whole-message reads, so concurrent callers cannot interleave header
      // and body bytes from the stream.
      lock (this)  // synchronized
      {
        ubMsg msg = null;

        if (!m_log.ignore(m_streamTraceLevel))
          m_log.LogMsgln(m_logDest, m_streamTraceLevel, false,
            "readMsg()");
        lock (SupportClass.BufferedStreamManager.manager.SyncRoot)
        {
          // Marks the current position with a 10240-byte limit so readstream can rewind to it if a
          // read is interrupted.
          SupportClass.BufferedStreamManager.manager.MarkPosition(10240, this);
        }

        // Order matters: the fixed header carries the type and the TLV length, so it must be read
        // before the TLV buffer and the server header.
        byte[] ubHdr = readubhdr();
        byte[] tlvBuf = readtlvbuf(ubHdr);
        byte[] srvHdr;

        int ubType = ubMsg.getubType(ubHdr);

        switch (ubType)
        {
          case 2:
            // Type 2 messages are accepted only when the configured server type is 0, 2, 3 or 4;
            // anything else is logged and rejected.
            if (m_serverType != 0 && m_serverType != 4
              && m_serverType != 2 && m_serverType != 3)
            {
              m_log.LogMsgN(m_logDest, 1, true, 8555, new System.Object[] { ubMsg.DESC_UBTYPE[ubType], ubConstants_Fields.STRING_SERVER_TYPES[m_serverType] });
              throw new ubMsg.WrongServerTypeException("ServerType=(" + ubMsg.getubType(ubHdr) + ") not supported for this broker");
            }

            srvHdr = readsrvhdr(ubAppServerMsg.SrvHdrlen);
            msg = new ubAppServerMsg(ubHdr, tlvBuf, srvHdr);
            // The body length is Msglen minus 4, e.g. a Msglen of 104 reads a 100-byte buffer; a
            // Msglen of 4 or less reads no body.
            int msgBufLen = ((ubAppServerMsg)msg).Msglen - 4;
            if (msgBufLen > 0)
                msgBufLen = readMsgbuf(msg, msgBufLen);
            break;
          case 3:
            // Type 3 messages require server type 1, and their body length comes from getwsMsglen
            // with no adjustment.
            if (m_serverType != 1)
            {
              m_log.LogMsgN(m_logDest, 1, true, 8555, new System.Object[] { ubMsg.DESC_UBTYPE[ubType], ubConstants_Fields.STRING_SERVER_TYPES[m_serverType] });
              throw new ubMsg.WrongServerTypeException("ServerType=(" + ubMsg.getubType(ubHdr) + ") not supported for this broker");
            }

            srvHdr = readsrvhdr(ubWebSpeedMsg.SrvHdrlen);
            msg = new ubWebSpeedMsg(ubHdr, tlvBuf, srvHdr);
            msgBufLen = ((ubWebSpeedMsg)msg).getwsMsglen();
            if (msgBufLen > 0)
                msgBufLen = readMsgbuf(msg, msgBufLen);
            break;
          default:
            throw new ubMsg.InvalidServerTypeException("ServerType=(" + ubMsg.getubType(ubHdr) + ") not supported");
        }

        return msg;
      }
    }

    /// Helper function used to just read the ubhdr and check for a valid ubVersion
    /// from the input stream.
    /// @return    - message header just read
    /// @exception ubMsg.MsgFormatException
    ///            - if the actual protocol version doesn't match the expected
    /// value
    /// @exception IOException
    ///            - if there is any I/O exception in reading from the stream or
    /// if the server has terminated.
    private byte[] readubhdr()
    {
      // The header is always 20 bytes; reading 2 first means a version mismatch throws with the
      // other 18 bytes still unread on the stream.
      byte[] ubHdr = new byte[20];
      
      /* check the version and complete only if it is compatible */
      readstream(ubHdr, 0, 2);
      
      ubMsg.checkubVer(ubHdr);
      readstream(ubHdr, 2, ubHdr.Length - 2);
      if (!m_log.ignore(m_streamTraceLevel))
        m_log.LogDump(m_logDest, m_streamTraceLevel, false, "readubhdr", ubHdr,
          ubHdr.Length);
      return ubHdr;
    }

    /// Helper function used to read the TLV buffer from the input stream.
    /// @return    - TLV encoded byte buffer just read
    /// @exception ubMsg.MsgFormatException on protocol error
    /// @exception IOException on any I/O exception
    private byte[] readtlvbuf(byte[] ubhdr)
    {
      byte[] buf;
      try
      {
        // A MsgFormatException from the length lookup or the read is swallowed, and null is
        // returned and passed on to the message constructor.
        int buflen = ubMsg.getubTlvBuflen(ubhdr);
        buf = new byte[buflen];
        readstream(buf, 0, buflen);
        if (!m_log.ignore(m_streamTraceLevel))
          m_log.LogDump(2, m_streamTraceLevel, true,
            "readtlvbuf", buf, buf.Length);
      }
      catch (ubMsg.MsgFormatException)
      {
        buf = null;
      }
      return buf;
    }

    /// Helper function used to read the srvhdr from the input stream.
    /// @return    void
    /// @exception ubMsg.MsgFormatException on protocol error
    /// @exception IOException on any I/O exception
    private void readsrvhdr(ubMsg msg)
    {
      readstream(msg.SrvHeader, 0, msg.SrvHeaderlen);
      if (!m_log.ignore(m_streamTraceLevel))
        m_log.LogDump(m_logDest, m_streamTraceLevel, false, "readsrvhdr",
          msg.SrvHeader, msg.SrvHeaderlen);
    }

    /// Helper function used to read the srvhdr from the input stream.
    /// @return    - server header just read
    /// @exception ubMsg.MsgFormatException on protocol error
    /// @exception IOException on any I/O exception
    private byte[] readsrvhdr(int srvhdrlen)
    {
      byte[] srvHdr = new byte[srvhdrlen];
      readstream(srvHdr, 0, srvhdrlen);
      if (!m_log.ignore(m_streamTraceLevel))
        m_log.LogDump(m_logDest, m_streamTraceLevel, false, "readsrvhdr", srvHdr,
          srvhdrlen);
      return srvHdr;
    }

    /// Helper function used to read the message buffer from the input stream
    /// @return    - length of the message buffer read from the stream
    /// @exception IOException on any I/O exception
    private int readMsgbuf(ubMsg msg, int buflen)
    {
      byte[] msgbuf;

      byte[] decomp = null;
      int uncompBufLength = buflen;

      msgbuf = new byte[buflen];
      readstream(msgbuf, 0, buflen);
      if (!m_log.ignore(m_streamTraceLevel))
      {
        /* don't do the full dump if the suppress dump option is set */
        if (m_log.isOptSet(256))
        {
          // Dumps at most the first 64 bytes, e.g. a 500-byte buffer logs 64 and a 40-byte buffer
          // logs all 40.
          m_log.LogDump(2, m_streamTraceLevel, true,
            "readMsgbuf[" + buflen + "]", msgbuf, (buflen > 64 ? 64 : buflen));
        }
        else
        {
          m_log.LogDump(2, m_streamTraceLevel, true,
            "readMsgbuf[" + buflen + "]", msgbuf, buflen);
        }
      }

      /* Handle Compressed [Request, Response, Log] messages */
      String bufUncompLen_str = null;
      try {
         // With no TLV field 2 the body is treated as uncompressed; a message version without TLV
         // fields is treated the same way.
         bufUncompLen_str = msg.getTlvField_NoThrow((short)2);
      } catch (ubMsg.InvalidMsgVersionException)
      {
      }

      if (bufUncompLen_str != null)
      {
        try {
            // A non-numeric length is logged and rethrown, which aborts the message read.
            uncompBufLength = Convert.ToInt32(bufUncompLen_str);
        } catch (Exception t) {
          m_log.LogStackTrace(2, 1, true, "COMPRESSION: Exception reading uncompressed length", t);
          throw t;
        }

        try {
          // Any decompression failure is wrapped in CompressionException, so callers see one
          // exception type for all of them.
          decomp = MessageCompressor.UnCompressBytes(msgbuf, 0, msgbuf.Length);
        } catch (Exception t) {
          CompressionException ce = new CompressionException("COMPRESSION: Fatal decompression error occurred", t);
          m_log.LogStackTrace(2, 1, true, t.Message, ce);
          throw ce;
        }
        // If the decompressed size differs from the advertised length, the decompressed bytes are
        // dropped and the raw wire bytes are stored instead.
        if (decomp.Length != uncompBufLength) {
          m_log.LogMsg(2, 1, true, "VIOLATION: Decompression at target resolved " + decomp.Length + " of " + uncompBufLength + " source bytes");
          decomp = null;
        }
      }

      if (decomp != null)
      {
        m_log.LogMsg(2, 3, true, "COMPRESSION: received compressed message length = " + buflen + "; uncompressed length = " + uncompBufLength);
        msg.setMsgbuf(decomp, uncompBufLength);
      }
      else
      {
        /* No decompressed message buffer found; set the original */
        m_log.LogMsg(2, 3, true, "COMPRESSION: received message was not compressed.");
        msg.setMsgbuf(msgbuf, buflen);
      }

      // return actual message length
      return buflen;
    }

    /// readstream
    /// @param msgbuf - Byte array of buffer to hold the data read from the
    /// stream
    /// @return     - None
    /// @exception - IOException on any I/O exception
    private void readstream(byte[] msgbuf, int ofst, int len)
    {
      // Loops until exactly len bytes fill msgbuf from ofst onward, since one ReadInput call may
      // return fewer bytes than requested.
      int savelen = len;
      int readbytes = 0;

      while (savelen > 0)
      {
        try
        {
            m_socket.Blocking = true;
            // The write offset advances with each partial read, e.g. with ofst 0 and len 20, after
            // 8 bytes the next read starts at 8 and asks for 12.
            readbytes = SupportClass.ReadInput(this, ref msgbuf, ofst + len - savelen, savelen);
            m_socket.Blocking = true;
            if (TimeoutOccurred)
              throw new ThreadInterruptedException();
        }
        catch (ThreadInterruptedException interrupted)
        {
          try
          {
            lock (SupportClass.BufferedStreamManager.manager.SyncRoot)
            {
              // Rewinds to the mark set in readMsg so the message can be re-read from its start; a
              // failed reset is only logged before the interrupt is rethrown.
              Position = SupportClass.BufferedStreamManager.manager.ResetMark(this);
            }
          }
          catch (IOException ioe)
          {
            m_log.LogMsgln(m_logDest, 5, false,
            "IOException on reset() : " + ioe + ioe.Message);
          }
          throw interrupted;
        }

        // A count of -1 means the stream has ended; it becomes an EndOfStreamException rather than
        // an endless loop.
        if (readbytes == -1)
          throw new EndOfStreamException();
        savelen -= readbytes;
      }
    }

    /// Fixed size of buffer which can be read from the InputStream at one time.
    public virtual int MsgBufferSize
    {
      get
      {
        return m_msgBufferSize;
      }

      set
      {
        // The buffer only grows; a size at or below the current one leaves both the field and the
        // buffer unchanged.
        if (value > m_msgBufferSize)
        {
          m_msgBufferSize = value;
          byte[] newBuf = new byte[m_msgBufferSize];
          if (newBuf == null) throw new Exception("Cannot extend the stream buffer");
          if (0 < Length)
            System.Array.Copy(buf, 0, newBuf, 0, (int)Length - 1);
          buf = newBuf;
        }
      }

    }

    public virtual int LoggingTraceLevel
    {
      get
      {
        return m_streamTraceLevel;
      }

      set
      {
        m_streamTraceLevel = value;
      }
    }
  }
#endregion .cs
}
