/*
 * Implements a client transport that carries broker messages over HTTP or HTTPS instead of a raw
 * socket. openConnection records the target URL and credentials, builds the main HTTPConnection
 * through newHttpConnection (client, server authentication, proxy, timeouts), and probes with an
 * OPTIONS request whether requests may be chunked. Outgoing messages from
 * HttpClientMsgOutputStream go through sendUbMessage, which posts them and queues a
 * UBMessageResponse in m_ubMsgResponses. getUbResponseMessage later takes those responses in send
 * order, reads each body, and learns the connection id from the CONNHDL header; every later post
 * then carries that id. Stop messages travel on a separate short-lived connection driven by
 * SendStopThread, and closeConnection resets all per-connection state so the instance can be
 * opened again.
 */
namespace Progress.UBroker.Client
{
    // A Ubroker network protocol implementation of the network protocol
    // interface.
    // The HTTP protocol described in IETF RFC 2616, 
    // Hypertext Transfer Protocol - HTTP/1.1 [http//www.ietf.org/rfc/rfc2616.txt
    // This implementation is meant to be used to virtualize the Ubroker Agent
    // on an HTTP server. In addition, this protocol implements basic user
    // authentication described in IETF RFC 1945 [http://www.ietf.org/rfc/rfc1945.txt],

    using System;
    using System.Threading;
    using System.Net;
    using System.Text;
    using System.Net.Sockets;
    using System.Collections;
    using System.Collections.Specialized;
    using Progress.Open4GL;
    using Progress.Open4GL.Exceptions;
    using Progress.Open4GL.DynamicAPI;
    using Progress.Common.Util;
    using Progress.UBroker.Util;

    /// <summary>
    /// Holds at most one logical server connection at a time. m_aiaConnectionId stays null until a
    /// response carries a CONNHDL header, and openConnection refuses to run while it is set. The
    /// main connection, the response queue and the chunking web request all live on the instance.
    /// openConnection must run before any send, because the senders and the reconnect path read
    /// m_connectURL, which only openConnection sets and closeConnection clears.
    /// </summary>
    public class HttpClientProtocol : NetworkClientProtocol
    {
        /// <summary>
        /// One name used in three places: the response header that carries the server's connection
        /// id, the request header that sends it back, and the query parameter added to the URL once
        /// the id is known.
        /// </summary>
        protected const System.String CONNECT_ID_IN_HEADER = "CONNHDL";
        /// <summary>
        /// Request header name for the client context id held in m_ccid; the header value is "0"
        /// when no id has been set.
        /// </summary>
        protected static System.String CCID_MSG_ID = "X-CLIENT-CONTEXT-ID";
        /// <summary>
        /// Default for the session HttpTimeout option, where zero is passed on without scaling. The
        /// same string is also compared against the Content-Length header to recognise empty
        /// responses.
        /// </summary>
        protected const System.String HTTP_DEFAULT_TIMEOUT = "0";
        protected static System.Boolean m_HTTPClientInitialized = false;
        /// <summary>
        /// Request header that carries the per-message sequence number, taken from m_aiaMsgId for
        /// normal messages or from m_aiaStopMsgId for stop messages.
        /// </summary>
        protected const System.String AIA_MSG_ID = "AIAMSGID";

        /// <summary>
        /// States stored in m_httpState as a request moves through GET or POST, then header
        /// reading, then body reading, and back to idle in getHttpResponse.
        /// </summary>
        public const int HTTP_STATE_IDLE = 0;
        public const int HTTP_STATE_GET = 1;
        public const int HTTP_STATE_POST = 2;
        public const int HTTP_STATE_GET_RESPONSE_HEADERS = 3;
        public const int HTTP_STATE_GET_RESPONSE_DATA = 4;

        private const int PROTOCOL_TYPE_HTTP = 2;

        private const int LOGLEVEL_ERROR = 1;
        private const int LOGLEVEL_BASIC = 5;
        private const int LOGLEVEL_VERBOSE = 6;

        private const int ERR_IO = 0;
        private const int ERR_PROTOCOL = 2;
        private const int ERR_CANTCONNECT = 4;
        private const int ERR_BADHOST = 7;
        private const int ERR_SERVER = 8;
        private const int ERR_BADCONNECT = 9;
        private const int ERR_GENERAL = 10;
        private const int ERR_BADPROXYAUTH = 13;

        /// <summary>
        /// Request codes compared with HttpClientMsgOutputStream.lastUbMsgRequestCode(). CHANGE,
        /// FETCH and RELEASE make sendUbMessage read the response at once. CHANGE starts a chunked
        /// request sequence and EXECUTE ends it.
        /// </summary>
        private const int UBMSG_REQ_NONE = 0;
        private const int UBMSG_REQ_RELEASE = 3;
        private const int UBMSG_REQ_CHANGE = 4;
        private const int UBMSG_REQ_EXECUTE = 5;
        private const int UBMSG_REQ_FETCH = 6;

        private const int STREAM_TYPE_DEFAULT = 0;
        private const int MSG_BUFFER_SIZE = 10240;
        private const int TRACE_LEVEL_ALL = 1;
        private const short CCID_TLV_TAG = 9;

        protected HTTPConnection m_httpClient = null;
        protected HttpClientMsgInputStream m_msgInputStream = null;
        protected HttpClientMsgOutputStream m_msgOutputStream = null;
        /// <summary>
        /// Count of outstanding getMsgInputStream or getMsgOutputStream calls. The release methods
        /// drop the shared stream only when the matching count returns to zero.
        /// </summary>
        protected int m_msgInputStreamRefCount = 0;
        protected int m_msgOutputStreamRefCount = 0;
        protected SocketConnectionInfoEx m_connectURL = null;
        /// <summary>
        /// FIFO of sent requests whose responses have not yet been handed out. sendUbMessage
        /// appends to it and getUbResponseMessage removes from it, both while locking the vector
        /// itself.
        /// </summary>
        protected Vector m_ubMsgResponses = new Vector();
        /// <summary>
        /// Server-assigned id taken from the first response that has a CONNHDL header; null means
        /// no logical connection yet. evaluateResponseCode also uses it to choose between
        /// ERR_CANTCONNECT and ERR_GENERAL.
        /// </summary>
        protected System.String m_aiaConnectionId = null;
        protected AuthorizationInfo m_serverAuthObject = null;
        /// <summary>
        /// Proxy AuthorizationInfo objects built for connections whose context is this instance.
        /// They are registered under each new connection's context and removed again in
        /// closeHttpConnection.
        /// </summary>
        protected Vector m_proxyAuthObjects = new Vector();
        /// <summary>
        /// Sequence number for normal messages. It is reset to 0 on open and post-incremented per
        /// send, so the first message carries id 0. Stop messages use m_aiaStopMsgId instead, which
        /// counts down from -1, so the two series do not overlap.
        /// </summary>
        protected long m_aiaMsgId = 0;
        protected long m_aiaStopMsgId = -1;
        /// <summary>
        /// Starts as the URL path; getUbResponseMessage extends it with the CONNHDL query parameter
        /// once a connection id arrives.
        /// </summary>
        protected System.String m_connectionIdQuery = null;
        protected System.String m_userId = null;
        protected System.String m_password = null;
        /// <summary>
        /// Set when a connection id is first received. While it is set, sendUbMessage treats a null
        /// id as having no connection and refuses to send.
        /// </summary>
        protected System.Boolean m_logicalConnectionOpen = false;
        /// <summary>
        /// Progress of the current request and the thread performing it. Both return to idle and
        /// null when getHttpResponse finishes reading a body or rejects a status.
        /// </summary>
        protected int m_httpState = HTTP_STATE_IDLE;
        protected Thread m_httpThread = null;
        /// <summary>
        /// Client context id set through setCCID and sent in the header of every first or single
        /// POST.
        /// </summary>
        protected String m_ccid = null;
        // Is Chunking Supported on this agent ...
        private Boolean m_chunkRequests = false;
        // Web Object for this request and its state
        private UBWebRequest m_webRequest = null;

        public HttpClientProtocol()
        {
            // The protocol type code also selects the display name, which is placed into the
            // errors this class raises.
            m_protocolType = PROTOCOL_TYPE_HTTP;
            m_protocolTypeName = (System.String)INetworkProtocol_Fields.m_protocolTypeNames[PROTOCOL_TYPE_HTTP];
        }

        [CLSCompliant(false)]
        protected void finalize()
        {
            try
            {
                release();
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// Runs the base initialisation first, so logging and session properties exist before any
        /// connection is built. The flag is static, so only the first call across all instances
        /// sets it.
        /// </summary>
        public override void init(IPoolProps protocolOptions, Logger loggingObject, System.Int32 loggingDestination)
        {
            base.init(protocolOptions, loggingObject, loggingDestination);
            if (!m_HTTPClientInitialized)
            {
                m_HTTPClientInitialized = true;
            }
        }

        public override void release()
        {
            // Stop errors are swallowed, so m_httpClient is cleared whatever happens before
            // closeConnection(true) runs.
            if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Releasing (closing) HTTPClientProtocol.");
            try
            {
                try
                {
                    // close any holding protocol connection ...
                    closeHttpConnection(m_httpClient, this);
                }
                catch (System.Exception e) { }
            }
            finally { m_httpClient = null; }
            // close any logical aia connection ...
            closeConnection(true);
        }

        public override void resolveConnectionInfo(SocketConnectionInfoEx connectInfo)
        {
            // Compares case-insensitively, so "HTTPS" passes and "tcp" throws a plain Exception.
            if ( ! connectInfo.Protocol.ToLower().Equals("http")
              && ! connectInfo.Protocol.ToLower().Equals("https"))
            {
                throw new System.Exception("The URL's network protocol must be http");
            }
        }

        public override void openConnection(SocketConnectionInfoEx connectInfo,
                                   System.Int32 progressServerType, 
                                   NameValueCollection connectionOptions,
                                   System.Object userId, System.String password)
        {
            // Rejects a second open while a connection id is still held; closeConnection must
            // clear it first.
            if (m_aiaConnectionId != null)
            {
                throw new NetworkProtocolException((System.Int64)ERR_IO
                    , connectInfo.Protocol, "An AppServer connection already exists.");
            }
            if (!connectInfo.Protocol.ToLower().Equals("http") 
                && !connectInfo.Protocol.ToLower().Equals("https"))
            {
                throw new System.Exception("The URL's network protocol must be http or https");
            }
            // Stores the target and the credentials later used by setupBasicAuthentication. The
            // password is kept only when a user id is given, and a user id that is not a string
            // fails the cast.
            m_connectURL = connectInfo;
            if (userId != null)
            {
                m_userId = (System.String)userId;
                if (password != null)
                    m_password = password;
            }
            m_connectionIdQuery = m_connectURL.Path;
            
            // Resets the message counter, builds the main connection and sends OPTIONS to decide
            // on chunking. No broker message is sent here, and the connection id is learned only
            // from later responses.
            m_aiaMsgId = 0;
            // The main connection uses this instance as its context. setupProxyServer checks that
            // context before storing proxy authorizations.
            m_httpClient = newHttpConnection(this);
            getServerOptions();
        }

        public override void closeConnection(bool forceClose)
        {
            // Does nothing unless a physical connection exists. The forceClose argument does not
            // change the steps below.
            if (m_httpClient != null)
            {
                // Drops each queued response's HTTP response object before the queue itself is
                // emptied in the finally block.
                if (0 < m_ubMsgResponses.size())
                {
                    for (System.Int32 i = 0; i < m_ubMsgResponses.size(); i++)
                    {
                        var ubResponse = (UBMessageResponse)m_ubMsgResponses.elementAt(i);
                        ubResponse.m_ubMsgResponse = null;
                    }
                }

                try
                {
                    try
                    {
                        if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                        {
                            m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Closing the HTTP connection to: " + m_connectURL.Host + ":" + m_connectURL.Port);
                        }
                        // close any holding protocol connection ...
                        try
                        {
                            try
                            {
                                // Stop errors are ignored, and the inner finally clears
                                // m_httpClient either way.
                                closeHttpConnection(m_httpClient, this);
                            }
                            catch (System.Exception e)
                            {
                            }
                        }
                        finally { m_httpClient = null; }
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }
                }
                finally
                {
                    // Runs even if logging or stopping throws. This clears the connection id, URL,
                    // credentials, queues, streams and reference counts, so openConnection can be
                    // called again.
                    m_connectURL = null;
                    m_aiaConnectionId = null;
                    m_connectionIdQuery = null;
                    m_ubMsgResponses.removeAllElements();
                    m_proxyAuthObjects.removeAllElements();
                    m_serverAuthObject = null;
                    m_password = null;
                    m_userId = null;
                    m_logicalConnectionOpen = false;
                    m_msgInputStream = null;
                    m_msgOutputStream = null;
                    m_msgInputStreamRefCount = 0;
                    m_msgOutputStreamRefCount = 0;
                }
            }
        }

        public override TcpClient rawSocket()
        {
            // This transport has no raw socket, so callers always get null.
            return null;
        }

        public override IubMsgInputStream getMsgInputStream(System.Int32 streamType)
        {
            switch (streamType)
            {
                // Only the default stream type is supported. One HttpClientMsgInputStream is
                // created lazily and shared, and each successful call adds a reference that
                // releaseMsgInputStream must balance. Without a physical connection no stream is
                // created, but the count still rises and any stream created earlier is returned.
                case STREAM_TYPE_DEFAULT:
                    {
                        if (m_httpClient != null && m_msgInputStream == null)
                        {
                            m_msgInputStream = new HttpClientMsgInputStream(this);
                        }
                        m_msgInputStreamRefCount++;
                    }
                    break;
                // Any other type is logged, traced and rejected with ERR_IO.
                default:
                    {
                        NetworkProtocolException ioException = 
                            new NetworkProtocolException(ERR_IO
                                , "TCP", "Unsupported Input Stream type requested.");
                        m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", ioException);
                        m_trace.print(ioException, TRACE_LEVEL_ALL);
                        throw ioException;
                    }
            }
            return m_msgInputStream;
        }

        public override Progress.UBroker.Util.IubMsgOutputStream getMsgOutputStream(System.Int32 streamType)
        {
            switch (streamType)
            {
                // Mirrors the input-stream logic for the output side; releaseMsgOutputStream
                // balances the reference count.
                case STREAM_TYPE_DEFAULT:
                    {
                        if (m_httpClient != null && m_msgOutputStream == null)
                        {
                            m_msgOutputStream = new HttpClientMsgOutputStream(this);
                        }
                        m_msgOutputStreamRefCount++;
                    }
                    break;
                default:
                    {
                        NetworkProtocolException ioException = 
                            new NetworkProtocolException(ERR_IO
                                , "TCP", "Unsupported Output Stream type requested.");
                        m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", ioException);
                        m_trace.print(ioException, TRACE_LEVEL_ALL);
                        throw ioException;
                    }
            }
            return m_msgOutputStream;
        }

        // prop is a "valrivia." prefixed property name. Prop has already been checked
        // for validity.
        public override void setDynamicProtocolProperty(System.String propertyName, System.String propertyValue)
        {
            // Hands the property to the base class first, then handles valrivia.http.timeout
            // itself. A non-negative integer goes straight to the live connection's setTimeout,
            // without the seconds-to-milliseconds scaling that setupDefaults applies, and is
            // dropped when no connection exists yet. Negative or non-numeric values are only
            // logged, so this branch raises no exception.
            base.setDynamicProtocolProperty(propertyName, propertyValue);
            if (propertyName.ToLower().Equals("valrivia.http.timeout"))
            {
                if (propertyValue != null && 0 < propertyValue.Length)
                {
                    try
                    {
                        System.Int32 timeout = Convert.ToInt32(propertyValue);
                        if (0 <= timeout)
                        {
                            if (m_httpClient != null)
                            {
                                m_httpClient.setTimeout(timeout);
                            }
                        }
                        else
                        {
                            throw new Exception("Invalid timeout value: " + propertyValue);
                        }
                    }
                    catch (System.Exception e)
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Error setting property valrivia.http.timeout: " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Posts one outgoing message and decides whether its response is kept. For CHANGE, FETCH
        /// and RELEASE the status and body are read at once, and the response is discarded when it
        /// is missing or has Content-Length "0". Every other response is queued unread for
        /// getUbResponseMessage. Failures are logged and rethrown: EOFException becomes ERR_SERVER,
        /// and unexpected exceptions become ERR_GENERAL.
        /// </summary>
        public void sendUbMessage(HttpClientMsgOutputStream outMsg)
        {
            System.Boolean response_required = (new System.Boolean());
            System.Boolean evaluate_response = (new System.Boolean());

            // A set flag together with a null id counts as no connection, so nothing is sent until
            // closeConnection clears the flag.
            if (m_logicalConnectionOpen && m_aiaConnectionId == null)
            {
                throw new NetworkProtocolException(ERR_GENERAL, m_protocolTypeName, "No " + m_protocolTypeName + " connection exists");
            }
            // in case a message is out of order, it would not have a connection id.
            // The connection id gets picked up from the response message.
            if (m_httpClient == null) // aiaConnectionId will be null when HTTP_KEEPALIVE happens
            {
                // After a Connection: stop response, or a release, the main connection is rebuilt
                // here. The rebuild includes a fresh OPTIONS probe, so the chunking setting is
                // refreshed too.
                m_httpClient = newHttpConnection(this);
                getServerOptions();
            }
            try
            {
                evaluate_response = true;
                response_required = false;
                // The id is post-incremented, so successive messages carry 0, 1, 2 and so on,
                // counting from the value reset in openConnection.
                UBMessageResponse response = sendHttpRequest(m_httpClient, outMsg, "AppServer", m_aiaMsgId++);
                if (UBMSG_REQ_CHANGE == response.m_ubMsgRequestCode ||
                    UBMSG_REQ_FETCH == response.m_ubMsgRequestCode ||
                    UBMSG_REQ_RELEASE == response.m_ubMsgRequestCode)
                {
                    response_required = true;
                }
                if (response_required)
                {
                    if (response.m_ubMsgResponse == null)
                    {
                        evaluate_response = false;
                    }
                    else
                    {
                        getHttpResponse(m_httpClient, response);
                        String responseLength = response.m_ubMsgResponse.getHeader("Content-Length");
                        // The comparison is against the string "0". An explicitly empty body is
                        // skipped, while a response with no Content-Length header is kept.
                        if (responseLength != null && responseLength.CompareTo(HTTP_DEFAULT_TIMEOUT) == 0)
                        {
                            evaluate_response = false;
                        }
                    }
                }
                if (evaluate_response)
                {
                    // The lock pairs with the one in getUbResponseMessage, so an entry is fully
                    // added before another thread can take it.
                    lock (this.m_ubMsgResponses)
                    {
                        m_ubMsgResponses.addElement(response);
                    }
                    if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "Queueing http response for message " + response.m_aiaMsgId);
                    }
                }
                else
                {
                    if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "Skipping http response for message " + response.m_aiaMsgId);
                    }
                    // A skipped response is never queued, so getUbResponseMessage cannot return
                    // it.
                    response.m_ubMsgResponse = null;
                    response = null;
                }

            }
            catch (Progress.Open4GL.Exceptions.EOFException e)
            {
                var ex = new NetworkProtocolException(ERR_SERVER, m_protocolTypeName, e.Message, e);
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", ex);
                throw ex;
            }
            catch (System.IO.IOException e)
            {
                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Detected I/O error posting (write) message: " + e.Message);
                throw e;
            }
            catch (NetworkProtocolException e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", e);
                throw e;
            }
            catch (System.Exception e)
            {
                var ex = new NetworkProtocolException(ERR_GENERAL, m_protocolTypeName, e.Message, e);
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", ex);
                throw ex;
            }
        }

        public UBMessageResponse getUbResponseMessage()
        {
            // Takes queued responses in send order, reads each one's status and body, and skips
            // those with Content-Length "0" until a non-empty one is found. It then checks
            // Content-Type, only logging when it is missing or differs from
            // application/octet-stream. The first response carrying a CONNHDL header fixes the
            // connection id. Every failure reaches the caller as NetworkProtocolException with
            // ERR_IO.
            UBMessageResponse ubResponse = null;
            // Requires the main connection; a response queued before closeConnection or release
            // cannot be collected afterwards.
            if (m_httpClient == null)
            {
                throw new NetworkProtocolException(ERR_GENERAL, m_protocolTypeName, "No " + m_protocolTypeName + " connection exists");
            }
            try
            {
                do
                {
                    lock (this.m_ubMsgResponses)
                    {
                        try
                        {
                            if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
                            {
                                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "Obtaining response from the response silo...");
                            }

                            // Any exception while taking the head of the queue becomes an
                            // EOFException, which the outer catch wraps again as ERR_IO.
                            ubResponse = (UBMessageResponse)m_ubMsgResponses.firstElement();
                            m_ubMsgResponses.removeElementAt(0);
                        }
                        catch (System.Exception e)
                        {
                            Progress.Open4GL.Exceptions.EOFException eofException = new Progress.Open4GL.Exceptions.EOFException("A HTTP response is not available", e);
                            m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", eofException);
                            throw eofException;
                        }
                    }
                    // The lock is already released here, so sendUbMessage can queue another
                    // request while this body is read.
                    getHttpResponse(m_httpClient, ubResponse);
                    var responseLength = ubResponse.m_ubMsgResponse.getHeader("Content-Length");
                    if (responseLength != null && responseLength.CompareTo(HTTP_DEFAULT_TIMEOUT) == 0)
                    {
                        if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
                        {
                            m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "Skipping zero length content response for message " + ubResponse.m_aiaMsgId);
                        }
                        ubResponse.m_ubMsgResponse = null;
                        ubResponse = null;
                    }
                    else
                    {
                        if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
                        {
                            m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "Dequeue response for message " + ubResponse.m_aiaMsgId);
                        }
                    }
                }
                while (ubResponse == null);
                String contentType = ubResponse.m_ubMsgResponse.getHeader("Content-Type");
                if (contentType != null)
                {
                    if (contentType.CompareTo("application/octet-stream") != 0)
                    {
                        if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                        {
                            m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Unexpected HTTP Content-Type header: " + contentType);
                        }
                    }
                }
                else
                {
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Warning, missing Content-Type header.");
                    }
                }

                // If the AIA has shut down (HTTP_KEEPALIVE) it will return without a
                // connection id.  Just continue in this case so the next messages will
                // reopen a new server connection.

                String tmpCONNECT_ID_IN_HEADER = ubResponse.m_ubMsgResponse.getHeader(CONNECT_ID_IN_HEADER);
                // Only the first id received is kept; a later, different CONNHDL value leaves
                // m_aiaConnectionId unchanged. A missing or empty header is only logged, so later
                // posts keep any id already held.
                if (tmpCONNECT_ID_IN_HEADER != null && 0 < tmpCONNECT_ID_IN_HEADER.Length)
                {
                    if (m_aiaConnectionId == null)
                    {
                        m_aiaConnectionId = tmpCONNECT_ID_IN_HEADER;
                        // Builds the query form of the path, e.g. path "/svc" and id "17" give
                        // "/svc?CONNHDL=17".
                        String actualPath = m_connectURL.Path;
                        actualPath = actualPath + '?';
                        actualPath += CONNECT_ID_IN_HEADER;
                        actualPath = actualPath + '=';
                        actualPath += m_aiaConnectionId;
                        m_connectionIdQuery = actualPath;
                        m_logicalConnectionOpen = true;
                    }
                }
                else
                {
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Detected aia resetting connection id to null.");
                    }
                    if (!m_ubMsgResponses.isEmpty())
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Detected null connection id with responses pending.");
                    }
                }
            }
            catch (System.Exception e)
            {
                NetworkProtocolException ex = new NetworkProtocolException(ERR_IO, m_protocolTypeName, e.Message, e);
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", ex);
                throw ex;
            }
            return ubResponse;
        }

        public System.Int32 available()
        {
            // Sums getLength() over every queued response, reading the vector without taking its
            // lock. Queued lengths 100 and 40 give 140, and an empty queue gives 0. If an
            // exception stops the loop, the total up to the last completed entry is returned.
            System.Int32 bytesAvailable = 0;
            UBMessageResponse ubResponse = null;
            try
            {
                Int32 responseLength = 0;
                IEnumerator iterator = m_ubMsgResponses.elements();
                while (iterator.MoveNext())
                {
                    ubResponse = (UBMessageResponse)iterator.Current;
                    responseLength = responseLength + ubResponse.getLength();
                    bytesAvailable = responseLength;
                }
            }
            catch (System.Exception e)
            {
            }
            return bytesAvailable;
        }

        public void sendStopMessage(HttpClientMsgOutputStream outMsg)
        {
            // A stop needs an established connection id. Without one, it fails with ERR_GENERAL
            // before any connection is made.
            if (m_aiaConnectionId == null)
            {
                throw new NetworkProtocolException(ERR_GENERAL,
                     m_protocolTypeName, "No " + m_protocolTypeName + " connection exists");
            }
            DateTime dt = DateTime.Now;
            // Dividing ticks by ticks per millisecond gives a millisecond count. That value,
            // boxed, is the context for the stop connection, which keeps its authorization
            // registrations apart from those keyed on this instance.
            System.Int64 stopMsgId = dt.Ticks / TimeSpan.TicksPerMillisecond;
            HTTPConnection stopHttpObject = null;
            try
            {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Creating new Http connection to send stop message.");
                }
                // Uses a second connection separate from m_httpClient. If creating it fails, the
                // error is logged and rethrown as is, and no stop thread is started.
                stopHttpObject = newHttpConnection(stopMsgId);
            }
            catch (NetworkProtocolException e)
            {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Error creating new http stop connection: " + e.Message);
                }
                throw e;
            }
            try
            {
                HttpClientProtocol tmpPtr = this;
                HTTPConnection tmpPtr2 = stopHttpObject;
                HttpClientMsgOutputStream tmpPtr3 = outMsg;

                // Create a thread object that calls SendStopThread.Run

                SendStopThread stopThreadTask = new SendStopThread(tmpPtr, tmpPtr2, tmpPtr3, m_aiaStopMsgId--);
                Thread stopThread = new Thread(stopThreadTask.run);

                // kick off the thread
                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Starting Http stop thread operation.");
                stopThread.Start();
                // hold this thread (this protocol class instance's Thread) to wait until the other (SendStopThread) Thread object has stopped
                stopThread.Join();
                // if we are here the thread did complete
                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Http stop thread operation finished.");

                // null out so the finalizer can operate
                stopThread = null;
                stopThreadTask = null;

                // Runs only after Join, so the input stream is told to stop once the stop request
                // and its response have been handled. SendStopThread swallows its own errors, so
                // this also runs when the stop post failed.
                if (m_msgInputStream != null)
                {
                    m_msgInputStream.setStop();
                }
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", e);
                NetworkProtocolException e3 = new NetworkProtocolException(ERR_GENERAL, m_protocolTypeName, e.Message, e);
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", e3);
                throw e3;
            }
            finally
            {
                // Runs on success and on failure. A close error is only logged, so it cannot
                // replace an exception already thrown from the try.
                if (stopHttpObject != null)
                {
                    try
                    {
                        closeHttpConnection(stopHttpObject, stopMsgId);
                    }
                    catch (System.Exception e)
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Error closing http connection: " + e.Message);
                    }
                }
            }
        }

        public void releaseMsgInputStream()
        {
            // Decrements but never below zero, and forgets the shared stream once the count
            // reaches zero. Two gets followed by one release keep the stream; a second release
            // drops it. Does nothing when no stream exists.
            if (m_msgInputStream != null)
            {
                if (0 < m_msgInputStreamRefCount)
                {
                    m_msgInputStreamRefCount--;
                }
                if (m_msgInputStreamRefCount == 0)
                {
                    m_msgInputStream = null;
                }
            }
        }

        public void releaseMsgOutputStream()
        {
            // Same counting rule as releaseMsgInputStream, applied to the output stream.
            if (m_msgOutputStream != null)
            {
                if (0 < m_msgOutputStreamRefCount)
                {
                    m_msgOutputStreamRefCount--;
                }
                if (m_msgOutputStreamRefCount == 0)
                {
                    m_msgOutputStream = null;
                }
            }
        }

        protected void setupBasicAuthentication(HTTPConnection httpClient, System.Object context)
        {
            // Credentials are set up only when no server AuthorizationInfo exists. When one
            // exists, the final block registers it under the context instead.
            if (m_serverAuthObject == null)
            {
                String realm = "";
                String uid = m_userId;
                String pwd = m_password != null ? m_password : null;
                String host = null;

                // Credentials are tried in order: those passed to openConnection, then the user
                // info in the URL, then the session UserId and Password properties.
                if (uid == null)
                {
                    try
                    {
                        // Reading the URL's user info may throw. That case is logged and clears
                        // uid, so the session properties are used next.
                        uid = m_connectURL.UserId;
                        if (uid != null)
                        {
                            pwd = m_connectURL.UserPassword;
                        }
                    }
                    catch (System.Exception e)
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Attempt to use a authentication user-id without a password");
                        uid = null;
                    }
                }
                if (host == null)
                {
                    host = m_connectURL.Host;
                }

                if (uid == null)
                {
                    uid = m_sessionProperties.GetStringProperty("PROGRESS.Session.UserId");
                    pwd = m_sessionProperties.GetStringProperty("PROGRESS.Session.Password");
                }
                if (uid != "" && pwd != "")
                {
                    // The "uid:pwd" pair is Base64-encoded over its ASCII bytes; for example "u"
                    // and "p" give "u:p", which encodes to "dTpw".
                    string tmpResults = string.Format("{0}:{1}", uid, pwd);
                    byte[] encodingReadyBytes = Encoding.ASCII.GetBytes(tmpResults);
                    string base64EncodedString = Convert.ToBase64String(encodingReadyBytes);

                    // With HTTPClient, the credentials are provded in this way, not via the setAuthorization
                    httpClient.setUserAuthCredentials(base64EncodedString);
                }
                if (uid != null)
                {
                    // A null password is encoded as an empty string, so setUserCredentials always
                    // receives a Base64 value, here with an empty realm.
                    byte[] encodingReadyBytes = Encoding.ASCII.GetBytes(pwd ?? string.Empty);
                    string base64EncodedPassword = Convert.ToBase64String(encodingReadyBytes);

                    httpClient.setUserCredentials(uid, base64EncodedPassword, realm);
                    pwd = string.Empty;
                }
            }
            if (m_serverAuthObject != null)
            {
                AuthorizationInfo.addAuthorization(m_serverAuthObject, context);
            }
        }

        protected void setupProxyServer(HTTPConnection httpClient, System.Object context)
        {
            // A proxy is configured only when the ProxyHost session property is non-empty.
            // ProxyPort is then required, and the host must resolve through DNS; otherwise a
            // NetworkProtocolException with ERR_PROTOCOL is logged and rethrown. The stored proxy
            // authorizations are registered for the context whether or not a proxy host is set.
            String proxyhost = m_sessionProperties.GetStringProperty("PROGRESS.Session.ProxyHost");
            String proxyport = null;

            if (proxyhost != null && proxyhost.Length > 0)
            {
                try
                {
                    AuthorizationInfo proxyAuthObject = null;

                    proxyport = m_sessionProperties.GetStringProperty("PROGRESS.Session.ProxyPort");
                    if (proxyport != null)
                    {
                        if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                        {
                            m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Using HTTP Proxy server: " + proxyhost + ":" + proxyport);
                        }
                        try
                        {
                            // The resolved entry is not kept; the lookup only checks that the name
                            // resolves before the connection is pointed at it.
                            System.Net.IPHostEntry proxyInetAddress = System.Net.Dns.GetHostByName(proxyhost);
                        }
                        catch (System.Exception e)
                        {
                            throw new NetworkProtocolException(ERR_PROTOCOL, m_protocolTypeName, "Unknown proxy host " + proxyhost, e);
                        }

                        httpClient.setCurrentProxy(proxyhost, proxyport);
                        // further refine the proxy auth, if any.
                        String proxyuid = m_sessionProperties.GetStringProperty("PROGRESS.Session.ProxyUserId");
                        String proxyrealm = "";
                        // A ProxyUserId requires a ProxyPassword. The pair is handed to the
                        // connection and also stored as a Basic AuthorizationInfo for path "/"
                        // with an empty realm.
                        if (proxyuid != null)
                        {
                            String proxypassword = m_sessionProperties.GetStringProperty("PROGRESS.Session.ProxyPassword");
                            if (proxypassword != null)
                            {
                                httpClient.setProxyAuth(proxyuid, proxypassword);

                                byte[] encodingReadyBytes = Encoding.ASCII.GetBytes(proxyuid + ":" + proxypassword);
                                string base64EncodedString = Convert.ToBase64String(encodingReadyBytes);
                                // A non-numeric ProxyPort throws from Convert.ToInt32 here. That
                                // exception type is not caught by the handler below, so it
                                // propagates as is.
                                proxyAuthObject = new AuthorizationInfo(proxyhost, Convert.ToInt32(proxyport), "Basic", proxyrealm, base64EncodedString);
                                proxyAuthObject.addPath("/");
                                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                                {
                                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Authenticating to HTTP Proxy server: " + (proxyrealm == null ? "" : proxyrealm + ":") + proxyuid + ":xxxxxxx");
                                }
                                // Reference comparison. Only connections created with this
                                // instance as context add to m_proxyAuthObjects, so stop
                                // connections set proxy credentials without adding entries.
                                if ((System.Object)this == context)
                                {
                                    // Save the authorization object in the HttpClientProtocol.
                                    m_proxyAuthObjects.addElement(proxyAuthObject);
                                }
                            }
                            else
                            {
                                throw new NetworkProtocolException(ERR_PROTOCOL, m_protocolTypeName, "Bad proxy [realm:]uid:pwd format");
                            }
                        }
                    }
                    else
                    {
                        throw new NetworkProtocolException(ERR_PROTOCOL, m_protocolTypeName, "Bad proxy host:port format");
                    }
                }
                catch (NetworkProtocolException e)
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Invalid proxy option: " + proxyhost + ":" + proxyport + " (" + e.Message + ")");
                    throw e;
                }
            }
            // Every stored proxy authorization is registered under this connection's context;
            // closeHttpConnection removes them under the same context.
            if (!m_proxyAuthObjects.isEmpty())
            {
                AuthorizationInfo proxyAuth = null;
                System.Collections.IEnumerator e9 = m_proxyAuthObjects.elements();
                while (e9.MoveNext())
                {
                    proxyAuth = (AuthorizationInfo)e9.Current;
                    AuthorizationInfo.addAuthorization(proxyAuth, context);
                }
            }

            try
            {
                // Called on the HTTPConnection class rather than on httpClient. Any failure is
                // reported as ERR_PROTOCOL.
                HTTPConnection.dontProxyFor("localhost");
                HTTPConnection.dontProxyFor("127.0.0.1");
            }
            catch (System.Exception e)
            {
                throw new NetworkProtocolException(ERR_PROTOCOL, m_protocolTypeName, "Failure removing localhost from proxy list: " + e.Message, e);
            }
        }

        protected void setupDefaults(HTTPConnection httpClient, System.Object context)
        {
            //It can be configured to allow user interaction whenever authorization is requested, or 
            //to throw an IOException. The default behaviour is to disable user interaction.
            httpClient.setAllowUserInteraction(false);

            // This is the timeout for each I/O to the HTTP socket not timeout for the entire operation
            String timeout = m_sessionProperties.GetStringProperty("PROGRESS.Session.HttpTimeout");
            if (timeout == null)
            {
                timeout = HTTP_DEFAULT_TIMEOUT;
            }
            try
            {
                // Only the part before the first comma is used, so "30,10" becomes "30"; a comma
                // at index 0 keeps the whole string, which then fails to convert. Values are in
                // seconds: 30 becomes 30000 ms, a negative value falls back to 0, and 0 is passed
                // unscaled. A non-numeric value is only logged, and setTimeout is then not called.
                int index = timeout.IndexOf(",");
                if (index > 0) timeout = timeout.Substring(0,index);
                System.Int32 timeoutInMilliSec = Convert.ToInt32(timeout);
                if (0 > timeoutInMilliSec)
                {
                    timeoutInMilliSec = Convert.ToInt32(HTTP_DEFAULT_TIMEOUT);
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "ignoring negative timeout, setting default http timeout option: " + HTTP_DEFAULT_TIMEOUT);
                    }
                }
                else
                {
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "setting http timeout option: " + timeout);
                    }
                }
                if (timeoutInMilliSec != 0)
                {
                    // The timeout option is given in seconds; convert it to milliseconds.
                    timeoutInMilliSec *= 1000;
                }
                httpClient.setTimeout(timeoutInMilliSec);
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Invalid http timeout option: " + timeout);
            }

            httpClient.setDefaultHeaders(new NVPair[0]);

            // new property for SNI
            String serverNameParm = m_sessionProperties.GetStringProperty("PROGRESS.Session.ServerName");
            if (serverNameParm != null)  httpClient.setSNI(serverNameParm);

        }

        protected HTTPConnection newHTTPClient(System.Object context)
        {
            // Builds the connection from the stored URL's protocol, host and port plus the
            // NoHostVerify and SSLStrictHostVerify session flags. It tags the connection with the
            // context, which getHttpResponse reads back through getContext when closing. Any
            // failure becomes ERR_CANTCONNECT.
            HTTPConnection httpClient = null;
            try
            {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Connecting to HTTP server: " + m_connectURL.ToString());
                }
                httpClient = new HTTPConnection(m_connectURL.Protocol, m_connectURL.Host, m_connectURL.Port, m_sessionProperties.GetBooleanProperty("PROGRESS.Session.NoHostVerify"), m_sessionProperties.GetBooleanProperty("PROGRESS.Session.SSLStrictHostVerify"));
                httpClient.setContext(context);
            }
            catch (System.Exception e)
            {
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_CANTCONNECT, m_protocolTypeName, e.Message, e);
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", networkProtocolExceptionObj);
                throw networkProtocolExceptionObj;
            }
            return httpClient;
        }

        public HTTPConnection newHttpConnection(System.Object context)
        {
            // Builds a ready connection in a fixed order: create, server authentication, proxy,
            // then timeouts and other defaults. Only a NetworkProtocolException triggers cleanup
            // with the same context before being rethrown; other exception types pass through
            // without cleanup.
            HTTPConnection httpClient = null;
            try
            {
                httpClient = newHTTPClient(context);
                setupBasicAuthentication(httpClient, context);
                setupProxyServer(httpClient, context);
                setupDefaults(httpClient, context);
            }
            catch (NetworkProtocolException e)
            {
                try
                {
                    closeHttpConnection(null, context);
                }
                catch (System.Exception e1)
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Error closing http connection: " + e1.Message);
                }
                throw e;
            }
            return httpClient;
        }

        public void closeHttpConnection(HTTPConnection httpConnection, System.Object context)
        {
            // Passing null means the main connection. Proxy authorizations are removed for the
            // context, skipped when the context is null, and the server authorization is removed
            // as well. Only then is the connection stopped; a stop failure is logged and rethrown.
            HTTPConnection httpClient = httpConnection == null ? m_httpClient : httpConnection;
            if (context != null)
            {
                if (!m_proxyAuthObjects.isEmpty())
                {
                    var iterator = m_proxyAuthObjects.elements();
                    while (iterator.MoveNext())
                    {
                        var proxyAuth = (AuthorizationInfo)iterator.Current;
                        AuthorizationInfo.removeAuthorization(proxyAuth, context);
                    }
                }
            }
            if (m_serverAuthObject != null)
            {
                AuthorizationInfo.removeAuthorization(m_serverAuthObject, context);
            }
            if (httpClient != null)
            {
                try
                {
                    httpClient.stop();
                }
                catch (System.Exception e)
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, false, "Error stopping http connection: " + e.Message);
                    throw e;
                }
            }
        }

        protected UBMessageResponse processHttpRequest(HTTPConnection connection, HttpClientMsgOutputStream outMsg, System.String operationName, System.Int64 aiaMsgId)
        {
            // Sends and reads in one step, without queueing, using the single-request sender.
            // SendStopThread calls this, so a stop's response is read on its own connection.
            UBMessageResponse ubResponse = null;
            ubResponse = sendHttpRequest_prev(connection, outMsg, operationName, aiaMsgId);
            getHttpResponse(connection, ubResponse);
            return ubResponse;
        }

        protected UBMessageResponse sendHttpRequest_prev(HTTPConnection connection, HttpClientMsgOutputStream outMsg, System.String operationName, System.Int64 aiaMsgId)
        {
            // Sends one message without chunking. With no data it issues a GET of the base URL.
            // Otherwise it POSTs the whole buffer with three headers (message id, connection id or
            // "0", client context id or "0") through whatever m_webRequest is current. The status
            // and body are left for getHttpResponse.
            UBMessageResponse ubResponse = new UBMessageResponse();
            ubResponse.m_ubMsgRequestCode = outMsg != null ? outMsg.lastUbMsgRequestCode() : UBMSG_REQ_NONE;
            ubResponse.m_httpOperationName = operationName;
            ubResponse.m_aiaMsgId = aiaMsgId;
            byte[] msgbuf = outMsg != null ? outMsg.getData() : null;
            string ccid = m_ccid;

            try
            {
                if (msgbuf == null)
                {
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "GET (" + ubResponse.m_httpOperationName + ") message from aia.");
                    }
                    m_httpState = HTTP_STATE_GET;
                    m_httpThread = Thread.CurrentThread;
                    ubResponse.m_ubMsgResponse = connection.Get(m_connectURL.URL);

                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "GET " + ubResponse.m_httpOperationName + " operation complete.");
                    }
                }
                else
                {
                    NVPair[] headers = new NVPair[3];
                    headers[0] = new NVPair(AIA_MSG_ID, Convert.ToString(ubResponse.m_aiaMsgId));
                    headers[1] = new NVPair(CONNECT_ID_IN_HEADER, m_aiaConnectionId == null ? "0" : m_aiaConnectionId);
                    // then we need to post the message evne if it is an initial connect message ...
                    headers[2] = new NVPair(CCID_MSG_ID, ccid == null ? "0" : ccid);
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "POST " + ubResponse.m_httpOperationName + " message " + Convert.ToString(ubResponse.m_aiaMsgId) + " to aia, " + msgbuf.Length + " bytes sent.");
                    }
                    m_httpState = HTTP_STATE_POST;
                    m_httpThread = Thread.CurrentThread;
                    
                    ubResponse.m_ubMsgResponse = connection.Post(msgbuf, headers, m_webRequest);
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "POST " + ubResponse.m_httpOperationName + " operation complete.");
                    }
                }
                m_httpState = HTTP_STATE_GET_RESPONSE_HEADERS;
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "General Exception in sendHttpMessage()", e);
                ubResponse = null;
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_IO, m_protocolTypeName, e.Message, e);
                throw networkProtocolExceptionObj;
            }
            return ubResponse;

        }

        protected UBMessageResponse sendHttpRequest(HTTPConnection connection, HttpClientMsgOutputStream outMsg, System.String operationName, System.Int64 aiaMsgId)
        {
            // Routes a message. No data means a GET. Data means a POST through the chunking state
            // kept in m_webRequest.RQCHUNKINGSTATE. Every failure reaches the caller as
            // NetworkProtocolException; exceptions of other types are wrapped with ERR_IO.
            UBMessageResponse ubResponse = null;
            byte[] msgbuf = outMsg != null ? outMsg.getData() : null;

            try
            {
                if (msgbuf == null) {
                    ubResponse = sendHttpRequest_GET(connection, outMsg, operationName, aiaMsgId);
                } else {
                    // A new request object is made only between sequences. While the state is
                    // CHUNK_NEXT, later posts go through the same object.
                    if( m_webRequest == null || m_webRequest.RQCHUNKINGSTATE == UBWebRequest.UBRQ_CHUNK_NONE){
                        String urlstr = m_connectURL.getURLString();
                        // add the connection i.d. queryparm as well as the existing header
                        if(m_aiaConnectionId != null){
                            // Appends with "&" when the URL already has a query and with "?"
                            // otherwise. Path "/svc" with id "17" gives "/svc?CONNHDL=17", and
                            // "/svc?a=1" gives "/svc?a=1&CONNHDL=17".
                            urlstr = urlstr + (urlstr.Contains("?")?"&":"?") + "CONNHDL=" + m_aiaConnectionId;
                        }
                        m_webRequest = UBWebRequest.Create(urlstr);
                    }
                    int lastUBCode = outMsg.lastUbMsgRequestCode();
                    // Trace with chunking on. A CHANGE message creates a new request, marks it
                    // FIRST, posts it with headers and leaves it in NEXT. Each further non-EXECUTE
                    // message posts without headers and stays in NEXT. The EXECUTE message is
                    // posted as LAST, then the state returns to NONE, so the next message starts a
                    // new request. With chunking off, every POST takes the CHUNK_NONE branch with
                    // its own request object.
                    switch(m_webRequest.RQCHUNKINGSTATE)
                    {
                    case UBWebRequest.UBRQ_CHUNK_NONE:
                        // chunkRequests() reads the session property on each call, both before and
                        // after the first post.
                        if( (lastUBCode == UBMSG_REQ_CHANGE) && chunkRequests())
                        {
                            m_webRequest.RQCHUNKINGSTATE = UBWebRequest.UBRQ_CHUNK_FIRST;
                        }
                        ubResponse = sendHttpRequest_only_first(connection, outMsg, operationName, aiaMsgId);
                        if( (lastUBCode == UBMSG_REQ_CHANGE) && chunkRequests())
                        {
                            m_webRequest.RQCHUNKINGSTATE = UBWebRequest.UBRQ_CHUNK_NEXT;
                        }
                        break;
                    case UBWebRequest.UBRQ_CHUNK_NEXT:
                        if( lastUBCode == UBMSG_REQ_EXECUTE)
                        {
                            m_webRequest.RQCHUNKINGSTATE = UBWebRequest.UBRQ_CHUNK_LAST;
                        }
                        ubResponse = sendHttpRequest_middle_last(connection, outMsg, operationName, aiaMsgId);
                        if( lastUBCode == UBMSG_REQ_EXECUTE)
                        {
                            m_webRequest.RQCHUNKINGSTATE = UBWebRequest.UBRQ_CHUNK_NONE;
                        }
                        break;
                    default:
                        // Any other state is logged, traced and rejected with ERR_GENERAL.
                        NetworkProtocolException ex = new NetworkProtocolException(ERR_GENERAL,
                                m_protocolTypeName, "Unexpected RQCHUNKINGSTATE= " + m_webRequest.RQCHUNKINGSTATE);
                        m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", ex);
                        m_trace.print(ex, TRACE_LEVEL_ALL);
                        throw ex;
                    }
                }
                m_httpState = HTTP_STATE_GET_RESPONSE_HEADERS;
            }
            catch (NetworkProtocolException e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "NetworkProtocolException in sendHttpMessage()", e);
                ubResponse = null;
                throw e;
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "General Exception in sendHttpMessage()", e);
                ubResponse = null;
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_IO, m_protocolTypeName, e.Message, e);
                throw networkProtocolExceptionObj;
            }
            return ubResponse;
        }

        protected UBMessageResponse sendHttpRequest_GET(HTTPConnection connection, HttpClientMsgOutputStream outMsg, System.String operationName, System.Int64 aiaMsgId)
        {
            // Issues a GET of the stored URL and records state and thread the same way the POST
            // senders do; the body is left for getHttpResponse.
            UBMessageResponse ubResponse = new UBMessageResponse();
            // With no output stream the request code is UBMSG_REQ_NONE, so sendUbMessage queues
            // the response instead of reading it at once.
            ubResponse.m_ubMsgRequestCode = outMsg != null ? outMsg.lastUbMsgRequestCode() : UBMSG_REQ_NONE;
            ubResponse.m_httpOperationName = operationName;
            ubResponse.m_aiaMsgId = aiaMsgId;
            try {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "GET (" + ubResponse.m_httpOperationName + ") message from aia.");
                }
                m_httpState = HTTP_STATE_GET;
                m_httpThread = Thread.CurrentThread;
                ubResponse.m_ubMsgResponse = connection.Get(m_connectURL.URL);

                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "GET " + ubResponse.m_httpOperationName + " operation complete.");
                }
                m_httpState = HTTP_STATE_GET_RESPONSE_HEADERS;
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "General Exception in sendHttpRequest_GET()", e);
                ubResponse = null;
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_IO, m_protocolTypeName, e.Message, e);
                throw networkProtocolExceptionObj;
            }
            return ubResponse;
        }

        protected NVPair[] build_post_headers(String aiaConnectionId, String ccid, String aiaMsgId)
        {
            // Builds the three headers sent with the first or only POST of a request: message id,
            // connection id and client context id, with "0" sent for an absent id.
            NVPair[] headers = new NVPair[3];
            headers[0] = new NVPair(AIA_MSG_ID, aiaMsgId);
            headers[1] = new NVPair(CONNECT_ID_IN_HEADER, m_aiaConnectionId == null ? "0" : m_aiaConnectionId);
            headers[2] = new NVPair(CCID_MSG_ID, ccid == null ? "0" : ccid);

            return headers;
        }

        protected UBMessageResponse sendHttpRequest_only_first(HTTPConnection connection, HttpClientMsgOutputStream outMsg, System.String operationName, System.Int64 aiaMsgId)
        {
            // Posts a single message, or the first chunk of a sequence, with the full header set.
            // outMsg must be non-null because its data is read before the try. Errors are logged
            // and wrapped as ERR_IO.
            UBMessageResponse ubResponse = new UBMessageResponse();
            ubResponse.m_ubMsgRequestCode = outMsg != null ? outMsg.lastUbMsgRequestCode() : UBMSG_REQ_NONE;
            ubResponse.m_httpOperationName = operationName;
            ubResponse.m_aiaMsgId = aiaMsgId;
            byte[]  msgbuf = outMsg.getData();
            
            try
            {
                NVPair[] postHeaders = build_post_headers(m_aiaConnectionId, m_ccid, Convert.ToString(aiaMsgId));
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "POST " + ubResponse.m_httpOperationName + " message " + Convert.ToString(aiaMsgId) + " to aia, " + msgbuf.Length + " bytes sent.");
                }
                m_httpState = HTTP_STATE_POST;
                m_httpThread = Thread.CurrentThread;
                
                ubResponse.m_ubMsgResponse = connection.Post(msgbuf, postHeaders, m_webRequest);
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "POST " + ubResponse.m_httpOperationName + " operation complete.");
                }
                m_httpState = HTTP_STATE_GET_RESPONSE_HEADERS;
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "General Exception in sendHttpRequest_only_first()", e);
                ubResponse = null;
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_IO, m_protocolTypeName, e.Message, e);
                throw networkProtocolExceptionObj;
            }
            return ubResponse;
        }

        protected UBMessageResponse sendHttpRequest_middle_last(HTTPConnection connection, HttpClientMsgOutputStream outMsg, System.String operationName, System.Int64 aiaMsgId)
        {
            // Posts a later chunk with no headers. The message id, connection id and context id
            // travel only with the first chunk. As with the first-chunk sender, outMsg must be
            // non-null.
            UBMessageResponse ubResponse = new UBMessageResponse();
            ubResponse.m_ubMsgRequestCode = outMsg != null ? outMsg.lastUbMsgRequestCode() : UBMSG_REQ_NONE;
            ubResponse.m_httpOperationName = operationName;
            ubResponse.m_aiaMsgId = aiaMsgId;

            byte[] msgbuf = outMsg.getData();

            try
            {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "POST " + ubResponse.m_httpOperationName + " message " + Convert.ToString(aiaMsgId) + " to aia, " + msgbuf.Length + " bytes sent.");
                }
                m_httpState = HTTP_STATE_POST;
                m_httpThread = Thread.CurrentThread;

                ubResponse.m_ubMsgResponse = connection.Post(msgbuf, null, m_webRequest);
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "POST " + ubResponse.m_httpOperationName + " operation complete.");
                }
                m_httpState = HTTP_STATE_GET_RESPONSE_HEADERS;
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "General Exception in sendHttpRequest_middle_last()", e);
                ubResponse = null;
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_IO, m_protocolTypeName, e.Message, e);
                throw networkProtocolExceptionObj;
            }
            return ubResponse;
        }

        protected void getHttpResponse(HTTPConnection connection, UBMessageResponse ubResponse)
        {
            // Completes a sent request. It reads the status, lets evaluateResponseCode decide
            // whether it is an error, and on success reads the body at once before returning the
            // state to idle. A Connection header equal to "stop", in any case, closes that
            // physical connection, and close errors are ignored. Every failure, including the
            // status error built here, leaves as ERR_IO because the outer catch wraps it again.
            try
            {
                // m_ubMsgResponse must be set. A missing response object fails here and is
                // reported as ERR_IO.
                ubResponse.m_sendMsgResponseCode = ubResponse.m_ubMsgResponse.getStatusCode();
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Obtained " + ubResponse.m_httpOperationName + " response for message " + ubResponse.m_aiaMsgId + " from aia: " + ubResponse.m_sendMsgResponseCode);
                }
                bool errors = evaluateResponseCode(ubResponse);

                if (errors)
                {
                    // restore m_httpState to HTTP_STATE_IDLE
                    m_httpState = HTTP_STATE_IDLE;
                    m_httpThread = null;
                    NetworkProtocolException e = new NetworkProtocolException((System.Int64)ubResponse.m_sendMsgExceptionMsgCode, ubResponse.m_sendMsgExceptionErrorDetail);
                    m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", e);
                    throw e;
                }
                else
                {
                    m_httpState = HTTP_STATE_GET_RESPONSE_DATA;
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Obtaining " + ubResponse.m_httpOperationName + " response data for message " + ubResponse.m_aiaMsgId + " ...");
                    }
                    // It is important to obtain the entity immediately for persistent connections.
                    ubResponse.m_ubMsgResponse.getData();
                    // restore m_httpState to HTTP_STATE_IDLE
                    m_httpState = HTTP_STATE_IDLE;
                    m_httpThread = null;
                    if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Obtained " + ubResponse.getLength() + " data bytes from aia for message " + ubResponse.m_aiaMsgId + " .");
                    }
                    if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
                    {
                        // The header dump runs only when verbose logging is enabled.
                        ICollection responseHeaders = ubResponse.m_ubMsgResponse.listHeaders();
                        if (responseHeaders != null)
                        {
                            foreach(string tag in responseHeaders) {
                                string content = ubResponse.m_ubMsgResponse.getHeader(tag);
                                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "AIA response message " + ubResponse.m_aiaMsgId + " header: " + tag + " = '" + content + "'");
                            }
                        }
                        else
                        {
                            m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "No AIA response headers found in message " + ubResponse.m_aiaMsgId + " .");
                        }
                    }
                    String connectionState = ubResponse.m_ubMsgResponse.getHeader("Connection");
                    if (connectionState != null)
                    {
                        if (connectionState.ToLower().Equals("stop"))
                        {
                            try
                            {
                                if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
                                {
                                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "Closing HTTP connection due to response message " + ubResponse.m_aiaMsgId + " Connection header containing STOP.");
                                }
                                // Uses the connection's own context, so the authorizations
                                // registered for that connection are removed.
                                closeHttpConnection(connection, connection.getContext());
                            }
                            catch (System.Exception e) { }
                            finally { connection = null; }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "General Exception in sendHttpMessage()", e);
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_IO, m_protocolTypeName, e.Message, e);
                throw networkProtocolExceptionObj;
            }
        }

        protected System.Boolean evaluateResponseCode(UBMessageResponse response)
        {
            // Only status 100 and 200 pass. Every other code adds a description after the protocol
            // name, which marks the response as an error and fills its exception code and detail
            // array. The code defaults to ERR_CANTCONNECT before a connection id is known and
            // ERR_GENERAL after; 401, 407, 408 and 500 to 504 override it. For example, 404 after
            // connecting yields ERR_GENERAL with detail [protocol name, "HTTP client error (404):
            // Not found"].
            Vector errorDetails = new Vector();
            bool errors = false;
            int errorcode = 0;

            /*
             * Most responses seem to have no body (i.e Content-Length = 0) so no data is normally sent back. (Not even an EOF).
             */
            errorDetails.addElement(m_protocolTypeName);

            if (m_aiaConnectionId == null)
            {
                errorcode = ERR_CANTCONNECT;
            }
            else
            {
                errorcode = ERR_GENERAL;
            }

            switch (response.m_sendMsgResponseCode)
            {
                //
                // These codes should not be seen !
                //
                case 100:
                    break;
                case 101:
                    errorDetails.addElement("Invalid HTTP information (101): Switch protocols");
                    break;

                case 200: // These are the only acceptable response codes ... !
                    break;
                case 201:
                    errorDetails.addElement("Invalid HTTP response (201): Resource Created");
                    break;
                case 202:
                    errorDetails.addElement("Invalid HTTP response (202): Request Accepted");
                    break;
                case 203:
                    errorDetails.addElement("Invalid HTTP response (203): Non-Authoritive Information");
                    break;
                case 204:
                    errorDetails.addElement("Invalid HTTP response (204): No content");
                    break;
                case 205:
                    errorDetails.addElement("Invalid HTTP response (205): Reset content");
                    break;
                case 206:
                    errorDetails.addElement("Invalid HTTP response (206): Partial content");
                    break;

                case 300:
                    errorDetails.addElement("Invalid HTTP Redirection (300): Multiple choice");
                    break;

                case 301:
                    errorDetails.addElement("Invalid HTTP redirection (301): Moved permanently");
                    break;

                case 302:
                    errorDetails.addElement("Invalid HTTP redirection (302): Moved temporarily");
                    break;
                case 303:
                    errorDetails.addElement("Invalid HTTP redirection (303): See other");
                    break;
                case 304:
                    errorDetails.addElement("Invalid HTTP redirection (304): Not modified");
                    break;
                case 305:
                    errorDetails.addElement("Invalid HTTP redirection (305): Use proxy");
                    break;

                case 400:
                    errorDetails.addElement("HTTP client error (400): Bad requrest");
                    break;
                case 401:
                    // For 401 the detail holds two entries after the protocol name, and the code
                    // becomes ERR_BADCONNECT whether or not a connection id is known.
                    errorDetails.addElement("client");
                    errorDetails.addElement("HTTP server returned Unauthorized (401)");
                    errorcode = ERR_BADCONNECT;
                    break;
                case 402:
                    errorDetails.addElement("HTTP client error (402): Payment required");
                    break;
                case 403:
                    errorDetails.addElement("HTTP client error (403): Forbidden");
                    break;
                case 404:
                    errorDetails.addElement("HTTP client error (404): Not found");
                    break;
                case 405:
                    errorDetails.addElement("HTTP client error (405): Method not allowed");
                    break;
                case 406:
                    errorDetails.addElement("HTTP client error (406): Not acceptable");
                    break;
                case 407:
                    errorDetails.addElement("HTTP proxy server returned authentication required (407)");
                    errorcode= ERR_BADPROXYAUTH;
                    break;

                case 408:
                    // Host and port are joined into one detail entry, as in the 500 to 504 cases.
                    errorDetails.addElement(m_connectURL.Host + m_connectURL.Port);
                    errorcode = ERR_BADHOST;
                    break;
                case 409:
                    errorDetails.addElement("HTTP client error (409): Conflict");
                    break;
                case 410:
                    errorDetails.addElement("HTTP client error (410): Gone");
                    break;
                case 411:
                    errorDetails.addElement("HTTP client error (411): Length required");
                    break;
                case 412:
                    errorDetails.addElement("HTTP client error (412): Precondition failed");
                    break;
                case 413:
                    errorDetails.addElement("HTTP client error (413): Request entity too large");
                    break;
                case 414:
                    errorDetails.addElement("HTTP client error (414): Request-URI too long");
                    break;
                case 415:
                    errorDetails.addElement("HTTP client error (415): Unsupported media type");
                    break;


                case 500:
                    errorDetails.addElement(m_connectURL.Host + m_connectURL.Port);
                    errorDetails.addElement("HTTP server error (500): Internal error");
                    errorcode = ERR_SERVER;
                    break;
                case 501:
                    errorDetails.addElement(m_connectURL.Host + m_connectURL.Port);
                    errorDetails.addElement("HTTP server error (501): Not implemented");
                    errorcode = ERR_SERVER;
                    break;
                case 502:
                    errorDetails.addElement(m_connectURL.Host + m_connectURL.Port);
                    errorDetails.addElement("HTTP server error (502): Bad gateway");
                    errorcode = ERR_SERVER;
                    break;
                case 503:
                    errorDetails.addElement(m_connectURL.Host + m_connectURL.Port);
                    errorDetails.addElement("HTTP server error (503): Service unavailable");
                    errorcode = ERR_SERVER;
                    break;
                case 504:
                    errorDetails.addElement(m_connectURL.Host + m_connectURL.Port);
                    errorDetails.addElement("HTTP server error (504): Gateway timeout");
                    errorcode = ERR_SERVER;
                    break;
                case 505:
                    errorDetails.addElement("HTTP server error (505): HTTP version not supported");
                    break;

                default:
                    errorDetails.addElement("HTTP status response code: " + response.m_sendMsgResponseCode);
                    break;
            }
            // Element 0 is always the protocol name, so a size above 1 means some case added a
            // description.
            if (1 < errorDetails.size()) // 1st element is type !
            {
                response.m_sendMsgExceptionMsgCode = errorcode;
                response.m_sendMsgExceptionErrorDetail = new Object[errorDetails.size()];
                errorDetails.CopyTo(response.m_sendMsgExceptionErrorDetail);
                errors = true;
            }
            else
            {
                errorDetails = null;
            }
            return errors;
        }

        protected void testProtocolConnection()
        {
            // Sends a GET of the URL path on the main connection and checks only the status;
            // errors while reading the body are ignored. A bad status is thrown with the code
            // chosen by evaluateResponseCode.
            UBMessageResponse response = new UBMessageResponse();
            try
            {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Test Connection message to aia: " + m_connectURL.Path);
                }
                
                response.m_ubMsgResponse = m_httpClient.Get(m_connectURL.Path);
                response.m_sendMsgResponseCode = response.m_ubMsgResponse.getStatusCode();

                try {
                    response.m_ubMsgResponse.getData();
                }
                catch (Exception e) { }
            }
            catch (System.IO.IOException e)
            {
                String strInfo = e.Message;
                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Detected I/O error on Get (testConnection) message: " + strInfo);
                // Java specific removal.
                if (strInfo.StartsWith("java.net."))
                {
                    strInfo = strInfo.Substring(9);
                }
                else if (strInfo.StartsWith("java.io."))
                {
                    strInfo = strInfo.Substring(8);
                }
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_CANTCONNECT, m_protocolTypeName, strInfo);
                throw networkProtocolExceptionObj;
            }
            catch (System.Exception e)
            {
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(ERR_GENERAL, m_protocolTypeName, e.Message, e);
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", networkProtocolExceptionObj);
                throw networkProtocolExceptionObj;
            }
            Boolean errors = evaluateResponseCode(response);

            if (errors)
            {
                NetworkProtocolException networkProtocolExceptionObj = new NetworkProtocolException(response.m_sendMsgExceptionMsgCode, response.m_sendMsgExceptionErrorDetail);
                m_loggingObj.LogStackTrace(m_loggingDest, LOGLEVEL_ERROR, true, "", networkProtocolExceptionObj);
                throw networkProtocolExceptionObj;
            }
            else
            {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "Test Connection message to aia succeeded.");
                }
            }
        }

        protected void getServerOptions()
        {
            // Sends OPTIONS to the full URL on the main connection, so m_httpClient must already
            // exist. m_chunkRequests becomes true only when the call succeeds, the status passes
            // evaluateResponseCode, and Transfer-Encoding is exactly "chunked" (case-sensitive).
            // Any exception or error status leaves chunking off.
            UBMessageResponse response = new UBMessageResponse();
            String urlstr = m_connectURL.getURLString();
            
            try
            { 
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "sending OPTIONS request to " + urlstr);
                // request query information.
                response.m_ubMsgResponse = m_httpClient.Options(urlstr); 
                response.m_sendMsgResponseCode = response.m_ubMsgResponse.getStatusCode();
                try {
                    response.m_ubMsgResponse.getData();
                }
                catch (Exception e) { }
            }
            catch (System.Exception e)
            {
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "OPTIONS request returned exception " + e + " : " + e.Message);
                response = null;
            }
            // unknown result used default values - every correct answer should set them explicitely.
            if(response == null) {
                m_chunkRequests = false;
            }else if (evaluateResponseCode(response)) {
                // unknown result used default values - probably should never get here ...
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC))
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, "OPTIONS request returned error status code "
                        + response.m_sendMsgExceptionMsgCode + " : " + response.m_sendMsgExceptionErrorDetail );
                m_chunkRequests = false;
            }else {
                //this is a known answer so lets parse it ...
                Boolean chunking = false;
                String chunk_hdr = response.m_ubMsgResponse.getHeader("Transfer-Encoding");
                chunking = chunk_hdr != null && chunk_hdr.Equals("chunked");
                if (!m_loggingObj.ignore(LOGLEVEL_BASIC)) {
                    m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, 
                        "OPTIONS request succeeded.  chunking=" + chunking);
                }
                m_chunkRequests = chunking;

            }
            if(!m_loggingObj.ignore(LOGLEVEL_BASIC)){
                 m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_BASIC, true, 
                    "OPTIONS : chunking="+m_chunkRequests);
            }
            return;
        }

        private System.String extractCCID(System.Byte[] msgbuf)
        {
            System.String ccid = null;
            if (msgbuf != null)
            {
                try
                {
                    var tmpStream = new MsgInputStream((System.IO.Stream)new System.IO.MemoryStream(msgbuf, 0, msgbuf.Length), MSG_BUFFER_SIZE, STREAM_TYPE_DEFAULT, loggingObject());
                    tmpStream.copyFromStreamBuff();
                    ubMsg tmpUbMsgObject = tmpStream.readMsg();
                    if (tmpUbMsgObject != null)
                    {
                        ccid = tmpUbMsgObject.getTlvField(CCID_TLV_TAG);
                    }
                }
                catch (System.Exception ex)
                {
                    ccid = null;
                }
            }
            return ccid;
        }

        public void setCCID(String ccid)
        {
            // The stored id is sent in the client context header of later first or single POSTs;
            // null sends "0".
            m_ccid = ccid;
        }

        private bool chunkRequests()
        {
            
            // Combines the SendChunks session setting with the OPTIONS result. A value of 2 forces
            // chunking, 0 follows m_chunkRequests, and any other value, such as 1, disables it.
            // With m_chunkRequests true, values 0 and 2 chunk and 1 does not.
            System.Int32 tmpChunkingOpt = m_sessionProperties.GetIntProperty("PROGRESS.Session.SendChunks");
            System.Boolean tmpOldStuff = (tmpChunkingOpt == 2) || ((tmpChunkingOpt == 0) && m_chunkRequests);
            if (!m_loggingObj.ignore(LOGLEVEL_VERBOSE))
            {
                m_loggingObj.LogMsgln(m_loggingDest, LOGLEVEL_VERBOSE, true, "chunkRequests() : chunkingOpt= " 
                    + tmpChunkingOpt + "  CHUNKREQUESTS= " + m_chunkRequests + "  doChunking= " + tmpOldStuff);
            }
            return tmpOldStuff;
        }

        //create a thread class to send the stop message in.  
        // the connect and read must be outstanding with the write 
        // so we have to start a different thread.
        public class SendStopThread
        {
            /// <summary>
            /// References handed in by sendStopMessage. Closing the connection is left to
            /// sendStopMessage, not to this thread.
            /// </summary>
            private HTTPConnection m_httpConnection = null;
            private HttpClientMsgOutputStream m_msgOutputStream = null;
            private System.Int64 m_aiaMsgId = -1;
            private HttpClientProtocol m_httpClient = null;

            public SendStopThread(HttpClientProtocol httpClient, HTTPConnection stopHttpObject, HttpClientMsgOutputStream msgOutputStream, System.Int64 stopMsgId)
            {
                m_httpClient = httpClient;
                m_httpConnection = stopHttpObject;
                m_msgOutputStream = msgOutputStream;
                m_aiaMsgId = stopMsgId;
            }

            public void run()
            {
                // Sends the stop message and reads its response through processHttpRequest on the
                // dedicated connection. Every exception is caught and only logged, so the thread
                // joining in sendStopMessage does not see the failure. The response object is
                // dropped afterwards.
                m_httpClient.loggingObject().LogMsgln(m_httpClient.loggingDestination(), LOGLEVEL_BASIC, true, "Send Stop Thread sending stop message.");
                UBMessageResponse stopUbResponse = null;
                try
                {
                    stopUbResponse = m_httpClient.processHttpRequest(m_httpConnection, m_msgOutputStream, "stop", m_aiaMsgId);
                }
                catch (System.Exception e)
                {
                    m_httpClient.loggingObject().LogMsgln(m_httpClient.loggingDestination(), LOGLEVEL_BASIC, true, "Send Stop Thread detected an I/O error posting (write) message: " + e.Message);
                }
                finally
                {
                    if (stopUbResponse != null)
                    {
                        try
                        {
                            stopUbResponse.m_ubMsgResponse = null;
                            stopUbResponse = null;
                        }
                        catch (System.Exception e)
                        {
                            m_httpClient.loggingObject().LogMsgln(m_httpClient.loggingDestination(), LOGLEVEL_BASIC, true, "Send Stop Thread detected an I/O error closing response: " + e.Message);
                        }
                    }
                }
            }
        }
    }
}
