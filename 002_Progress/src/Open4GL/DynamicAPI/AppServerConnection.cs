using System;
using Progress.Common.EhnLog;
using Progress.Open4GL.Broker;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// The connection of a session to the AppServer: the Broker (from
    /// BrokerFactory) it talks through, the CONNECT (session-managed) or XID
    /// (session-free) that opens it, the server version it reports, STOP and
    /// DISCONNECT.
    /// </summary>
    public class AppServerConnection
    {
        private const int SESSION_MODEL_FREE = 1;

        protected Progress.Open4GL.Broker.Broker m_broker;
        protected IPoolProps m_props;
        protected Tracer m_trace = RunTimeProperties.tracer;
        private string m_url;
        private int m_serverMajorVersion = Versions.LOCAL_MAJOR_VERSION;
        private int m_serverMinorVersion = Versions.LOCAL_MINOR_VERSION;

        internal AppServerConnection(string url, IAppLogger log, IPoolProps props)
        {
            m_url = url;
            m_props = props;
            m_broker = BrokerFactory.create(log, props);
        }

        /// <summary>Major version of the connected AppServer (as it reports it on CONNECT).</summary>
        internal int serverMajorVersion
        {
            get { return m_serverMajorVersion; }
        }

        /// <summary>True if the server knows the index format of 11.2 and later (non-unique indexes, UNIQUE).</summary>
        internal bool useNewIndexFormat()
        {
            return m_serverMajorVersion > 11 || (m_serverMajorVersion == 11 && m_serverMinorVersion >= 2);
        }

        /// <summary>
        /// Connects to the AppServer at url: session-free pools (property
        /// PROGRESS.Session.SessionModel = 1) with an XID, the others with a CONNECT.
        /// startMode is the start mode the session pool asks for (1: started by the pool).
        /// </summary>
        public virtual void connect(string requestID, string url, string userId, string password,
                                    string clientInfo, int startMode)
        {
            int connAckFlags;
            m_trace.print("CONNECT " + url + " (start mode " + startMode + ")", 2);
            try
            {
                if (m_props.GetIntProperty("PROGRESS.Session.SessionModel") == SESSION_MODEL_FREE)
                    m_broker.xid(requestID, url, userId, password, clientInfo, out connAckFlags);
                else
                    m_broker.connect(requestID, url, userId, password, clientInfo, out connAckFlags);
            }
            catch (BrokerException e)
            {
                throw ExceptionConverter.convertToConnectException(e);
            }
            m_serverMajorVersion = versionProperty(IPoolProps_Fields.REMOTE_MAJOR_VERSION, m_serverMajorVersion);
            m_serverMinorVersion = versionProperty(IPoolProps_Fields.REMOTE_MINOR_VERSION, m_serverMinorVersion);
        }

        private int versionProperty(string name, int defaultVersion)
        {
            int version;
            return int.TryParse(m_props.GetStringProperty(name), out version) ? version : defaultVersion;
        }

        public virtual bool isConnected()
        {
            return m_broker.isConnected();
        }

        /// <summary>Asks the AppServer to stop the request that runs.</summary>
        public virtual void setStop()
        {
            m_broker.setStop();
        }

        /// <summary>Sends DISCONNECT and closes the connection, if it is open.</summary>
        public virtual void disconnect()
        {
            if (m_broker.isConnected())
                m_broker.disconnect();
        }

        public override string ToString()
        {
            return base.ToString() + "[" + m_url + "]";
        }
    }
}
