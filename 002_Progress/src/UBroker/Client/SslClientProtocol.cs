/*
 * Implements the network protocol over a ProSslClient. openConnection builds the SSL socket from
 * the host and port in the connection info, plus the timeout, protocol list, server name and
 * verification flags read from the session properties. One protocol object holds at most one
 * connection: a second open throws until closeConnection clears the socket and resets the type
 * codes. release closes forcibly and drops the logger and properties. The remaining methods cast
 * m_appServerSocket to ProSslClient, so they expect a connection opened by this class.
 */
using System;
using System.Collections.Specialized;
using System.Net.Security;
using Progress.UBroker.Util;

namespace Progress.UBroker.Client
{
    public class SslClientProtocol : NetworkClientProtocol, INetworkProtocol
    {
        public SslClientProtocol()
        {
        }

        public override void init(Open4GL.DynamicAPI.IPoolProps protocolOptions, UBroker.Util.Logger loggingObject, int loggingDestination)
        {
            base.init(protocolOptions, loggingObject, loggingDestination);
        }

        public override void openConnection(UBroker.Util.SocketConnectionInfoEx connectInfo, int progressServerType, NameValueCollection connectionOptions,
            object userId, string password)
        {
            string protocols = "";
            string serverName = "";
            if (m_appServerSocket == null)
            {

            	if (connectInfo == null)
                {
                    NullReferenceException e = new NullReferenceException("Cannot initialize with a null Socket Connection Information");
                    m_loggingObj.LogStackTrace(m_loggingDest, 1, true, "", e);
                    m_trace.print(e, 1);
                    throw e;
                }

                try
                {
                    /* Starting SSLClient */
                    if (!m_loggingObj.ignore(5)) {
                        m_loggingObj.LogMsgln(m_loggingDest, 5, false, "Creating new Socket connection..."); 
                    }
                    // All settings come from m_sessionProperties, so init must have run before
                    // openConnection.
                    int connTimeout = m_sessionProperties.GetIntProperty("PROGRESS.Session.ConnectionTimeout");
                    protocols = m_sessionProperties.GetStringProperty("PROGRESS.Session.SSLProtocols");
                    serverName = m_sessionProperties.GetStringProperty("PROGRESS.Session.ServerName");
                    // The literal "Default" or "default" passes a null list, so ProSslClient
                    // authenticates without a protocol restriction; null behaves the same way. Any
                    // other value is parsed as a comma-separated list.
                    if (protocols != null && (protocols.Equals("Default") || protocols.Equals("default")))
                        m_appServerSocket =
                            new ProSslClient(connectInfo.Host, connectInfo.Port, connTimeout, serverName, null,
                                m_sessionProperties.GetBooleanProperty("PROGRESS.Session.NoHostVerify"),
                                m_sessionProperties.GetBooleanProperty("PROGRESS.Session.SSLStrictHostVerify"),
                                m_sessionProperties.GetBooleanProperty("PROGRESS.Session.NoSslSessionReuse"),
                                m_loggingObj);
                    else
                        m_appServerSocket =
                            new ProSslClient(connectInfo.Host, connectInfo.Port, connTimeout, serverName, protocols,
                                m_sessionProperties.GetBooleanProperty("PROGRESS.Session.NoHostVerify"),
                                m_sessionProperties.GetBooleanProperty("PROGRESS.Session.SSLStrictHostVerify"),
                                m_sessionProperties.GetBooleanProperty("PROGRESS.Session.NoSslSessionReuse"),
                                m_loggingObj);
                }
                catch (Exception e)
                {
                    /* Discard the socket if the new SSL connection fails */
                    m_appServerSocket = null;
                    // Resetting the field to null lets a later openConnection try again; the
                    // exception is then rethrown.
                    throw e;
                }

                // The server type is recorded only after the socket exists, so stream wrappers
                // created afterwards pick it up.
                m_progressServerType = progressServerType;
            }
            else
            {
                /* A connection is already open on this protocol object */
                UBroker.Util.NetworkProtocolException e = new UBroker.Util.NetworkProtocolException(10, "TCP", "A connection is already established");
                m_loggingObj.LogStackTrace(m_loggingDest, 1, true, "", e);
                m_trace.print(e, 1);
                throw e;
            }
        }

        public bool isReadableState(int timeout)
        {
            // timeout is in milliseconds and is converted to the microseconds Poll expects, so 5
            // becomes 5000; true means the socket became readable in time.
            return ((ProSslClient)m_appServerSocket).isRecvTimeout(timeout * 1000);
        }

        public override void setDynamicProtocolProperty(string propertyName, String propertyValue)
        {
            base.setDynamicProtocolProperty(propertyName, propertyValue);

            // The base call has already stored the value. For this property name, matched
            // case-insensitively, the value is also applied as the socket's ReceiveTimeout in
            // milliseconds; a non-numeric value is only logged.
            if (propertyName.ToUpper().Equals("valrivia.tcp.sotimeout".ToUpper()))
            {
                if ((null != propertyValue) && (0 < propertyValue.Length))
                {
                    try
                    {
                        int soTimeout = Int32.Parse(propertyValue);
                        if (null != m_appServerSocket)
                        {
                            m_appServerSocket.ReceiveTimeout = soTimeout;
                        }
                    }
                    catch (Exception e)
                    {
                        m_loggingObj.LogMsgln(m_loggingDest, 5, false,
                            "Error setting property valrivia.tcp.sotimeout: " + e.Message);
                    }
                }
            }
        }

        public override void closeConnection(bool forceClose)
        {
            if (m_appServerSocket != null)
            {
                // With forceClose a disposal error is swallowed, so the state reset below still
                // runs; otherwise the error propagates and the socket field stays set.
                try
                {
                    ((ProSslClient) m_appServerSocket).Dispose(true);
                }
                catch (Exception e)
                {
                    if (!forceClose)
                        throw e;
                }

                m_appServerSocket = null;
                m_endPointType = 0;
                // After a close the protocol type becomes 1, whereas InitBlock starts it at 0.
                m_protocolType = 1;
                m_progressServerType = 2;
            }
        }

        public override void release()
        {
            closeConnection(true);
            m_loggingObj = null;
            m_sessionProperties = null;
        }

        public override string getSSLSubjectName()
        {
            int start;
            string subject;
            string cnName = "";
            // Takes everything after "CN=" in the name recorded when the certificate was accepted,
            // and returns "" when there is none. For non-default certificates the text is cut at
            // the first space.
            subject = ((ProSslClient) m_appServerSocket).CertificateName;
            start = subject.IndexOf("CN=");
            if (start > -1)
            {
                cnName = subject.Substring(start + 3);
                if (!((ProSslClient) m_appServerSocket).IsDefaultServerCertificate)
                {
                    start = cnName.IndexOf(" ");
                    if (start > -1) cnName = cnName.Substring(0, start);
                }
            }

            return cnName;
        }

        public string SSLSubjectName
        {
            get { return getSSLSubjectName(); }
        }
    }
}
