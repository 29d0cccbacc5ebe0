/*
 * Holds the connection state shared by client network protocols (socket, logger, tracer, session
 * properties and type codes) and builds message streams over whatever socket a subclass opens.
 * Callers are expected to call init first, so the logger and session properties exist.
 * resolveConnectionInfo can then turn a name-server lookup into a broker host and port, and the
 * subclass's openConnection fills m_appServerSocket. Until that socket exists, getMsgInputStream
 * and getMsgOutputStream return null. setDynamicProtocolProperty writes into the same property set
 * that subclasses read their connection settings from.
 */
using System;
using System.Collections.Specialized;
using System.Net.Sockets;
using Progress.NameServer.Client;
using Progress.Open4GL.DynamicAPI;
using Progress.UBroker.Util;

namespace Progress.UBroker.Client
{
    public abstract class NetworkClientProtocol : INetworkProtocol
    {
        /// <summary>
        /// Set by a subclass's openConnection; while it is null the stream getters below return
        /// null.
        /// </summary>
        protected internal System.Net.Sockets.TcpClient m_appServerSocket = null;
        protected internal Progress.UBroker.Util.Logger m_loggingObj = null;

        protected internal int m_endPointType;
        protected internal int m_protocolType;
        protected internal string m_protocolTypeName;
        protected internal string m_endPointTypeName;
        protected internal int m_loggingDest;
        protected internal int m_progressServerType;
        protected internal Tracer m_trace;
        protected internal IPoolProps m_sessionProperties;

        protected NetworkClientProtocol()
        {
            InitBlock();
        }

        private void InitBlock()
        {
            m_endPointType = 0;
            m_protocolType = 0;
            // The names start as the first entry of the shared name tables, matching the type
            // codes of 0 set just above.
            m_protocolTypeName = INetworkProtocol_Fields.m_protocolTypeNames[0];
            m_endPointTypeName = INetworkProtocol_Fields.m_endPointTypeNames[0];
            m_loggingDest = 0;
            // Default server type; a subclass's openConnection overwrites it, and
            // SslClientProtocol.closeConnection sets it back to 2.
            m_progressServerType = 2;
            m_trace = Progress.Open4GL.RunTimeProperties.tracer;
        }

        public virtual IPoolProps ProtocolProperties
        {
            get { return m_sessionProperties; }
        }

        public virtual void init(IPoolProps protocolOptions, Logger loggingObject, int loggingDestination)
        {
            m_sessionProperties = protocolOptions;
            m_loggingDest = loggingDestination;
            // A null logger is replaced by a fresh Logger, so the error paths below always have
            // something to call LogStackTrace on.
            if (loggingObject == null)
            {
                m_loggingObj = new Logger();
            }
            else
            {
                m_loggingObj = loggingObject;
            }
        }

        public virtual void resolveConnectionInfo(SocketConnectionInfoEx connectInfo)
        {
            // For a direct connection the host and port are kept as given. Otherwise they address
            // a name server, which is asked for the broker registered under connectInfo.Service.
            bool isConnectRequired =
                !connectInfo.isDirectConnect();

            if (isConnectRequired)
            {
                NameServerClient nsc = null;
                NameServerClient.Broker broker = null;
                nsc = new NameServerClient(connectInfo.Host,
                    connectInfo.Port, "AS");
                broker = nsc.getBroker(connectInfo.Service);
                // When no broker is returned, connectInfo is left unchanged, so the later connect
                // goes to the name server's own host and port.
                if (broker != null)
                {
                    connectInfo.Host = broker.Host;
                    connectInfo.Port = broker.Port;
                }
            }
        }

        public virtual void resetConnection()
        {
        }

        public virtual TcpClient rawSocket()
        {
            return m_appServerSocket;
        }


        public virtual IubMsgInputStream getMsgInputStream(int streamType)
        {
            IubMsgInputStream in_Renamed = null;

            switch (streamType)
            {
                // Stream type 0 is the only one handled; any other value is logged, traced and
                // thrown as a NetworkProtocolException.
                case 0:
                {
                    if (m_appServerSocket != null)
                    {
                        System.IO.Stream m_stream = null;
                        System.Type clsType = m_appServerSocket.GetType();
                        // The check uses the runtime type's simple name. An SSL socket must be
                        // read through its SslStream so the data is decrypted, while a plain
                        // TcpClient uses its NetworkStream.
                        if (clsType.Name.Equals("ProSslClient"))
                        {
                            System.Net.Security.SslStream m_baseStream = ((ProSslClient) m_appServerSocket).GetSslStream();
                            m_stream = m_baseStream;
                        }
                        else
                            m_stream = m_appServerSocket.GetStream();
                        // The wrapper captures the current server type, so it should be created
                        // after openConnection has set m_progressServerType.
                        in_Renamed = new TcpClientMsgInputStream(this, m_stream, m_progressServerType);
                    }
                    break;
                }
                default:
                {
                    NetworkProtocolException e =
                        new NetworkProtocolException(0, "TCP",
                            "Unsupported Input Stream type requested.");
                    m_loggingObj.LogStackTrace(m_loggingDest, 1, true, "", e);
                    m_trace.print(e, 1);
                    throw e;
                }
            }
            return in_Renamed;
        }

        public virtual IubMsgOutputStream getMsgOutputStream(int streamType)
        {
            IubMsgOutputStream out_Renamed = null;

            switch (streamType)
            {
                case 0:
                {
                    if (m_appServerSocket != null)
                    {
                        System.IO.Stream m_stream = null;
                        System.Type clsType = m_appServerSocket.GetType();
                        if (clsType.Name.Equals("ProSslClient"))
                        {
                            System.Net.Security.SslStream m_baseStream = ((ProSslClient) m_appServerSocket).GetSslStream();
                            m_stream = m_baseStream;
                        }
                        else
                            m_stream = m_appServerSocket.GetStream();
                        // Mirrors the input side: writes through the SslStream are encrypted, and
                        // writes through the NetworkStream go out unchanged.
                        out_Renamed = new TcpClientMsgOutputStream(this, m_stream, m_progressServerType);
                    }
                    break;
                }
                default:
                {
                    NetworkProtocolException e =
                        new NetworkProtocolException(0, "TCP",
                            "Unsupported Output Stream type requested.");
                    m_loggingObj.LogStackTrace(m_loggingDest, 1, true, "", e);
                    m_trace.print(e, 1);
                    throw e;
                }
            }
            return out_Renamed;
        }

        public abstract void release();

        public abstract void openConnection(SocketConnectionInfoEx connectInfo, int progressServerType,
            NameValueCollection connectionOptions, object userId, string password);

        public abstract void closeConnection(bool forceClose);

        public virtual int endPointType()
        {
            return m_endPointType;
        }

        public virtual int protocolType()
        {
            return m_protocolType;
        }

        public virtual string protocolName()
        {
            return m_protocolTypeName;
        }

        public virtual string endPointName()
        {
            return m_endPointTypeName;
        }

        public virtual string getSSLSubjectName()
        {
            // Plain protocols have no server certificate; SslClientProtocol overrides this.
            return null;
        }

        public virtual Logger loggingObject()
        {
            return m_loggingObj;
        }

        public virtual int loggingDestination()
        {
            return m_loggingDest;
        }

        public virtual int progressServerType()
        {
            return m_progressServerType;
        }


        public virtual void setDynamicProtocolProperty(string propertyName, string propertyValue)
        {
            // A null or empty name is an error. A null value with a valid name is silently ignored
            // and leaves any existing value in place.
            if ((null != propertyName) && (0 < propertyName.Length))
            {
                if (null == propertyValue)
                {
                    return;
                }
                string exists = m_sessionProperties.GetStringProperty(propertyName);
                // An existing value is overwritten only when String.CompareTo reports a
                // difference, so setting an equal value performs no write.
                if (null != exists)
                {
                    string existingValue = m_sessionProperties.GetStringProperty(propertyName);
                    if (existingValue.CompareTo(propertyValue) != 0)
                    {
                        m_sessionProperties.SetStringProperty(propertyName, propertyValue);
                    }
                }
                else
                {
                    m_sessionProperties.SetStringProperty(propertyName, propertyValue);
                }
            }
            else
            {
                // Thrown as a NullReferenceException even for an empty name, after it has been
                // logged and traced.
                NullReferenceException e = new NullReferenceException("Cannot set an unnamed runtime property");
                m_loggingObj.LogStackTrace(m_loggingDest, 1, true, "", e);
                m_trace.print(e, 1);
                throw e;
            }
        }
    }
}
