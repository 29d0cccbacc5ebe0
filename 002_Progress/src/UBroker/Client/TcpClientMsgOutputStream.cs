/*
 * Writes protocol messages to a buffered client socket stream and flushes them, retrying failed
 * writes and flushes. writeMsg sends a message in up to four parts in a fixed order: the 20-byte
 * ub header, the TLV buffer, the server header and the message body, each only when present. Every
 * part goes through retryWrite into the buffered base stream, which is built with a size of 8448,
 * and flushMsg pushes the buffered bytes out through retryFlush. The retry count and interval are
 * first taken from RunTimeProperties and then replaced by the parent protocol's properties, and
 * the parent protocol also supplies the logger used throughout.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Progress.Common.Extra;
using Progress.UBroker.Util;

namespace Progress.UBroker.Client
{
#region .cs
  /// Specialized Message output stream class for SOCKET-based client connections
  /// to a Progress 4GL server.
  /// This implementation assumes TCP protocol
  /// @see ubMsg
  /// @see ubMsgOutputStream
  public class TcpClientMsgOutputStream : BufferedOutputStream, ubConstants, IubMsgOutputStream
  {
    private NetworkClientProtocol m_parentProtocol = null;
    private Logger              m_log;
    private int                 m_logDest;
    private int                 m_streamTraceLevel;
    private int                 m_serverType;
    private int                 m_msgBufferSize;
    /// <summary>
    /// This is the number of extra attempts allowed after the first failed write or flush; with a
    /// value of 2, up to three attempts are made in total.
    /// </summary>
    private int                 m_retryCount;
    /// <summary>
    /// This value is the pause between attempts; it is passed to Thread.Sleep, so it is in
    /// milliseconds.
    /// </summary>
    private int                 m_retryInterval;
    private string              m_ccid = null;

    public string CCID { get { return m_ccid; } set { m_ccid = value; } }

    /// <summary>
    /// Reports 1 whatever the buffered or connection state is.
    /// </summary>
    public int available()
    {
        return 1;
    }

    /// <summary>
    /// The body is empty: calling close neither flushes nor closes anything, so pending bytes still
    /// need an explicit flushMsg.
    /// </summary>
    public void close()
    {
    }

    /// Constructor
    /// @param parentProtocol  NetworkClientProtocol enclosing this stream
    /// @param os              Stream buffered to the output stream
    public TcpClientMsgOutputStream(NetworkClientProtocol parentProtocol, Stream os, int serverType) 
        : base(os, 8448)
    {
        // InitBlock runs first so that every field has a default; the retry values it sets are
        // overwritten from the protocol's ProtocolProperties just below.
        InitBlock();
        if (parentProtocol == null)
        {
            throw new NullReferenceException("Cannot initialize with a null protocol object");
        }
        m_parentProtocol = parentProtocol;
        m_serverType = serverType;
        m_log = m_parentProtocol.loggingObject();
        m_logDest = m_parentProtocol.loggingDestination();
        // GetIntProperty results replace the InitBlock defaults unconditionally, so the session
        // properties take precedence over RunTimeProperties.
        m_retryCount = m_parentProtocol.ProtocolProperties.GetIntProperty("PROGRESS.Session.TcpClientRetry");
        m_retryInterval = m_parentProtocol.ProtocolProperties.GetIntProperty("PROGRESS.Session.TcpClientRetryInterval");
    }

    private void InitBlock()
    {
        m_logDest = 0;
        m_streamTraceLevel = 6;
        m_serverType = 0;
        m_msgBufferSize = 10240;
        m_retryCount = Open4GL.RunTimeProperties.TcpClientRetry;
        m_retryInterval = Open4GL.RunTimeProperties.TcpClientRetryInterval;
    }


    /// Writes one message to the connected stream.
    /// @param msg    message to write
    /// @exceptions
    /// <dt> java.io.IOException
    /// <dt> when an I/O error occurs while writing to the connected stream.
    public virtual void writeMsg(ubMsg msg)
    {
        // Locking on the instance keeps the parts of two concurrent messages from interleaving in
        // the buffer; flushMsg takes no lock.
        lock (this)  // synchronized
        {
            if (!m_log.ignore(5))
            {
                m_log.LogMsgln(m_logDest, 5, false, "writeMsg(" + msg + ")");
            }
            // A message without a ub header starts directly with its TLV buffer or a later part.
            if (msg.getubhdr() != null)
                writeubhdr(msg);

            // For ub version 108 the TLV buffer is left out entirely; every other version writes
            // it.
            switch (msg.getubVer())
            {
                case 108:
                    break;
                default:
                    writetlvbuf(msg);
                    break;
            }
            if (msg.SrvHeader != null)
                writeSrvHeader(msg);
            // A body length of zero or less skips the body write.
            if (msg.Buflen > 0)
                writeMsgbuf(msg);
        }
    }

    /// Flushes buffer for that message is send imediatelly
    /// @exceptions
    /// @see java.io.IOException
    public virtual void flushMsg()
    {
        retryFlush();
    }
 
    private void writeSrvHeader(ubMsg msg)
    {
        if (!m_log.ignore(6))
        {
            m_log.LogDump(m_logDest, 6, 
                false, "writeSrvHeader", msg.SrvHeader,
                msg.SrvHeaderlen);
        }

        retryWrite(msg.SrvHeader, 0, msg.SrvHeaderlen);
    }

    private void writeubhdr(ubMsg msg)
    {
        if (!m_log.ignore(6))
        {
            m_log.LogDump(m_logDest, 6,
                false, "writeubhdr", msg.getubhdr(),
                20);
        }

        // The ub header is always written as exactly 20 bytes, starting at the beginning of the
        // array that getubhdr returns.
        retryWrite(msg.getubhdr(), 0, 20);
    }

    private void writetlvbuf(ubMsg msg)
    {
        byte[] tlvBuf = null;

        try
        {
            tlvBuf = msg.getubTlvBuf();
            if (!m_log.ignore(m_streamTraceLevel))
            {
                m_log.LogDump(2, m_streamTraceLevel, true,
                    "writetlvbuf", tlvBuf, tlvBuf.Length);
            }

            retryWrite(tlvBuf, 0, tlvBuf.Length);
        }
        catch (ubMsg.MsgFormatException mfe)
        {
            // A MsgFormatException raised while building the TLV buffer is only logged; writeMsg
            // then goes on to write the server header and the body with no TLV bytes in between.
            m_log.LogStackTrace(2, 1, true,
                "getubTlvBuf() Exception in writetlvbuf : " + mfe.Message, mfe);
        }
    }

    private void writeMsgbuf(ubMsg msg)
    {
        if (!m_log.ignore(7))
        {
            m_log.LogDump(m_logDest, 6, false,
                          "writeMsgbuf", msg.Msgbuf, msg.Buflen);
        }

        // add retry logic to send the message again
        retryWrite(msg.Msgbuf, 0, msg.Buflen);
    }

    private void retryWrite(byte[] buffer, int offset, int count)
    {
        // retryN counts the failures so far. With m_retryCount = 2, the first failure gives 0 < 2
        // and retryN becomes 1, the second gives 1 < 2 and retryN becomes 2, and the third gives 2
        // < 2, which is false. The IOException is therefore rethrown after three attempts and two
        // sleeps. A retry count of 0 or less allows only a single attempt.
        int retryN = 0;
        do
        {
            try
            {
                Write(buffer, offset, count);
                break;
            }
            catch (IOException ioe)
            {
                if (!m_log.ignore(6))
                    m_log.LogMsgln(m_logDest, 6, false,
                        "Failed write on try " + retryN + " : " + ioe.Message);

                // When the IOException wraps a SocketException, that exception's ErrorCode decides
                // whether a retry is allowed.
                if (ioe.InnerException is SocketException)
                {
                    int sec = ((System.Net.Sockets.SocketException)ioe.InnerException).ErrorCode;
                    if (!m_log.ignore(6))
                        if (retryN == 0)
                            m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, 
                                "SOCKET EXCEPTION in retryWrite() !!! ERROR CODE = " + sec);
                    // Error code 10054 ends the loop at once with the original IOException, with
                    // no sleep and no further attempt.
                    if (sec == 10054)
                        throw ioe;
                }

                if (retryN++ < m_retryCount)
                {
                    Thread.Sleep(m_retryInterval);
                    continue;
                }

                if (!m_log.ignore(m_streamTraceLevel))
                    m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, "Failed " + m_retryCount + " attempts to write TcpClientMsgOutputStream");
                throw ioe;
            }
            catch (SocketException soc)
            {
                // A SocketException thrown directly, rather than wrapped in an IOException, is
                // never retried.
                if (!m_log.ignore(6))
                    m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, "SOCKET EXCEPTION in retryWrite() !!! ERROR CODE = " + soc.ErrorCode);
                throw soc;
            }
        } while (true);
    }

    private void retryFlush()
    {
        // Uses the same retry scheme as retryWrite, applied to Flush: error code 10054 and direct
        // SocketExceptions fail at once, while other IOExceptions are retried up to m_retryCount
        // times.
        int retryN = 0;
        do
        {
            try
            {
                Flush();
                break;
            }
            catch (IOException ioe)
            {
                if (!m_log.ignore(6))
                    m_log.LogMsgln(m_logDest, 6, false,
                        "Failed flush on try " + retryN + " : " + ioe.Message);

                if (ioe.InnerException is SocketException)
                {
                    int sec = ((System.Net.Sockets.SocketException)ioe.InnerException).ErrorCode;
                    if (!m_log.ignore(6))
                        if (retryN == 0)
                            m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, 
                                "SOCKET EXCEPTION in retryFlush() !!! ERROR CODE = " + sec);
                    if (sec == 10054)
                        throw ioe;
                }

                if (retryN++ < m_retryCount)
                {
                    Thread.Sleep(m_retryInterval);
                    continue;
                }

                if (!m_log.ignore(m_streamTraceLevel))
                    m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, "Failed " + m_retryCount + " attempts to flush TcpClientMsgOutputStream");
                throw ioe;
            }
            catch (SocketException soc)
            {
                if (!m_log.ignore(6))
                m_log.LogMsgln(m_logDest, m_streamTraceLevel, false, "SOCKET EXCEPTION in retryFlush() !!! ERROR CODE = " + soc.ErrorCode);
                throw soc;
            }
        } while (true);
    }
    
    public virtual int MsgBufferSize
    {
        get
        {
            return m_msgBufferSize;
        }

        set
        {
            // The buffer only grows, and a value at or below the current size is ignored. When it
            // grows, the base class buf array is replaced by one of the requested size, and data
            // is copied from the old array when Length is positive.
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
    
    /// <summary>
    /// This level is used for the TLV dump, the final failure message and the socket error
    /// messages; the header and body dumps use the fixed level 6.
    /// </summary>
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
