using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Net.Sockets;

using Progress.Message;
using Progress.Open4GL;
using Progress.UBroker.Util;
using Progress.Open4GL.Broker;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Proxy;


namespace Progress.UBroker.Client
{
	public class BrokerSystem : ubConstants, Progress.Open4GL.Broker.Broker, jcMsg
	{
		public const byte GOOD_CLOSE = (byte) 1;
		public const byte BAD_CLOSE = (byte) 2;
		public const byte DATA = (byte) 3;
		public const int BUFSIZE = 8192;
		
		//Internal constants
		internal const byte STATE_IDLE = (byte) 0;
		internal const byte STATE_CONNECTED = (byte) 1;
		internal const byte STATE_ALLOCATED = (byte) 2;
		internal const byte STATE_SENDING = (byte) 3;
		internal const byte STATE_RECEIVING = (byte) 4;
		internal const byte STATE_EOF = (byte) 5;
		internal const byte STATE_STOPPING = (byte) 6;
		internal const byte STATE_ERROR = (byte) 7;
        //Client ASK states
		internal const byte ASKSTATE_INIT = (byte) 0;
		internal const byte ASKSTATE_ACTIVITY_TIMEOUT = (byte) 1;
		internal const byte ASKSTATE_RESPONSE_TIMEOUT = (byte) 2;

        internal const string DEF_LOGFILE_BASE = "ubClient."; //.log appended
		internal const string DEF_LOGFILE = "BrokerSystem.log";
		internal static string[] DESC_STATE = {" STATE_IDLE ", " STATE_CONNECTED ",
												   " STATE_ALLOCATED ", " STATE_SENDING ",
												   " STATE_RECEIVING ", " STATE_EOF ",
												   " STATE_STOPPING ", " STATE_ERROR "};
		internal static string[] DESC_ASKSTATE = {"ASKSTATE_INIT", "ASKSTATE_ACTIVITY_TIMEOUT",
												   "ASKSTATE_RESPONSE_TIMEOUT"};

		internal const bool CONNECT_TO_BROKER = true;
		internal const bool CONNECT_TO_SERVER = false;

        //Socket timeout default if AsbSocketTimeout set to 0
		internal const int SOTIMEOUT = 3000;
        //Http timeout default if AsbSocketTimeout set to 0
		internal const int HTTPTIMEOUT = 0;

		// Test flag for changes not yet approved.
		internal const bool TESTFLAG = false;

		// ASK capability bits
		private const int ASK_CAPS_ALLOWSERVERASK = 1;
		private const int ASK_CAPS_ALLOWCLIENTASK = 2;
		// ASK ping request codes
		private const int UBRQ_ASKPING_RQ = 22;
		private const int UBRQ_ASKPING_RSP = 23;

		//Class members
		internal int current_state;
		internal int serverPort; //Gets the server port returned from CONNECT Response

		internal String serverIP; //Gets the server ip returned from CONNECT Response

		internal String connID;
		internal int os_pos; // Current fill position in buffer.

		internal byte[] os_buf;
		internal ubAppServerMsg imsg;
		internal int is_pos; // Number of bytes in buffer.


		internal Boolean eof; // true = last reply was an EOF.
		internal Boolean stop_sent;
		internal int seqnum; // Increments to send with each packet.
		internal Logger log;
		internal int log_dest;
		internal bool log_dump_full = false;
		internal int log_dump_max = 200;
		internal Progress.Open4GL.DynamicAPI.Tracer trace;
		internal int serverMode;
		internal short ubProtocolVersion;

		internal String m_requestID;
		internal int conn_info_maxlength = 30000 ;
		internal Hashtable m_capabilities;
		internal Progress.Open4GL.DynamicAPI.IPoolProps m_sessionProperties;
		private int m_retryCount; // From property "PROGRESS.Session.TcpClientRetry"
		private int m_retryInterval; // From property "PROGRESS.Session.TcpClientRetryInterval"
		private object writeLock; /* cvs 72.2 */
		public bool m_receiveflag = false;
		private string m_ccid; // Client context ID

		/*protocol Handler */
		 SocketConnectionInfoEx sockInfo = null;
		 String SSLCommonName = null;
		 INetworkProtocol netProtocolHandler = null;
		 IubMsgOutputStream os = null;
		 IubMsgInputStream inStream = null;

		/*
		 * return Value from the last connect or connect Procedure executed
		 */
		private String m_connectionReturnValue ;

		// ASK fields:
		private int m_negotiatedAskVersion ;
		private int m_negotiatedAskCaps ;
		private int m_clientASKActivityTimeout ;  // in seconds
		private int m_clientASKResponseTimeout ;  // in seconds
		private long m_clientASKActivityTimeoutTicks ;  // 100-nanoseconds
		private long m_clientASKResponseTimeoutTicks ;  // 100-nanoseconds
		private bool m_ASKrqstACKsent ;
		private byte m_ASKstate ;
		
		// ASK accessor properties:
		// Negotiated ASK version. This can be 0, notable when connected to 10.1B or lower.
		public virtual int ASKVersion {
			get {
				return m_negotiatedAskVersion ;
			}
			
		}
		// True if ASK "server-initiated ping" is enabled.
		public virtual bool ServerASKEnabled {
			get {
				return (m_negotiatedAskCaps & ASK_CAPS_ALLOWSERVERASK) != 0 ;
			}
			
		}
		// True if ASK "client-initiated ping" is enabled.
		public virtual bool ClientASKEnabled {
			get {
				return (m_negotiatedAskCaps & ASK_CAPS_ALLOWCLIENTASK) != 0 ;
			}
			
		}
		// Current ClientASKActivityTimeout. The current value may not be same as the
		// original requested value (in BrokerURL or socket handler configuration).
		// Specified in seconds. 0 indicates the client-initiated ping is disabled. 
		public virtual int ClientASKActivityTimeout {
			get {
				return m_clientASKActivityTimeout ;
			}
			
		}
		// Current ClientASKResponseTimeout. The current value may not be same as the
		// original requested value (in BrokerURL or socket handler configuration).
		// Specified in seconds. 0 indicates the client may wait indefinitely for PONG.
		public virtual int ClientASKResponseTimeout {
			get {
				return m_clientASKResponseTimeout ;
			}
			
		}
		
		// Time (in ticks) of last access the server
		private long m_tsLastAccess; /* cvs 99.1 */
		public virtual long TsLastAccess {
			get {
				return m_tsLastAccess ;
			}
			
		}
		private String m_sessionID; /* cvs 73.1 */
		
		// Compression fields:
		// Compression capability level: is enabled and is a capabilty common
		// to both the client and the server.
		private int m_compressionCapabilities ;
		// negotiated compression level between the client and the server.
		// compression is applied (between client and server) at this level.
		private int m_compressionLevel ;
		// Compression threshold value (in bytes) that the client passes to the server in
		// the CONNECT operation.  This operation works identically on the server.
		private int m_compressionThreshold ;

		public virtual bool CompressionEnabled {
			get {
				return m_compressionCapabilities != 0 ;
			}			
		}
		
        public virtual int CompressionThreshold {
			get {
				return m_compressionThreshold ;
			}			
		}
		
        public virtual int CompressionCapabilities {
			get {
				return m_compressionCapabilities ;
			}			
		}
		
        public virtual int CompressionLevel {
			get {
				return m_compressionLevel ;
			}			
		}

		public virtual bool receiveFlag {
			get {
				return m_receiveflag ;
			}
		}

		/*
		 * Get the Connection Return Value. 
		 */
		 public string getConnectionReturnValue {
			 get {
			    log.LogMsgln(log_dest, 5, false, "getConnectionReturnValue()");
				return m_connectionReturnValue;
			 } 
		 }
		
		public virtual String ConnectionID {
			get {
				log.LogMsgln(log_dest, 5, false, "getConnectionID()");
				return connID ;
			}
			
		}
		public virtual String RequestID {
			get {
				log.LogMsgln(log_dest, 5, false, "getRequestID()");
				return m_requestID ;
			}
			
		}
		
		public virtual String SSLSubjectName {
			get {
				log.LogMsgln(log_dest, 5, false, "getSSLSubjectName()");
				return SSLCommonName ;
			}
			
		}
		
		public BrokerSystem(Progress.Common.EhnLog.IAppLogger log, Progress.Open4GL.DynamicAPI.IPoolProps sessionProps)
		{
			// Session properties must be assigned before init, which reads them.
			m_sessionProperties = sessionProps;
			InitBlock();
			init(new Logger(log), 2);
			// These run after init, so the session property values replace the RunTimeProperties
			// retry settings.
			m_retryCount = m_sessionProperties.GetIntProperty("PROGRESS.Session.TcpClientRetry");
			m_retryInterval = m_sessionProperties.GetIntProperty("PROGRESS.Session.TcpClientRetryInterval");
			writeLock = new object(); /* cvs 72.2 */
		}
		
		private void  InitBlock()
		{
			trace = RunTimeProperties.tracer;
			m_capabilities = new Hashtable() ;
		}
		
		~BrokerSystem()
		{
			// Every close is wrapped because an exception escaping a finalizer ends the process.
			if (netProtocolHandler != null)
			{
				if (os != null)
				{
					try
					{
						os.close();
					}
					catch (System.Exception)
					{
					}
					os = null;
				}
				
				if (inStream != null)
				{
					try
					{
						inStream.close();
					}
					catch (System.Exception)
					{
					}
					
					inStream = null;
				}
				
				try
				{
					netProtocolHandler.closeConnection(true);
					netProtocolHandler.release();
				}
				catch (Exception)
				{
				}
				
				netProtocolHandler = null;
			}
		}

		// Instantiates and initializes the Logger.
		// Does not handle non default AppServer-Log configurations (log/appLogPath).
		private void  initLogger()
		{
			String lvstr = null; // logging level
			String lfstr = DEF_LOGFILE; // logging file
			int lv = 0; // log level
			if (lvstr != null)
			{
				try
				{
					lv = System.Int32.Parse(lvstr);
					if (lv < 0)
					{
						lv = 0;
					}
					if (lv > 7)
					{
						lv = 7;
					}
					// Level 7 turns on full dumps and adds flag 256.
					if (7 == lv)
					{
						log_dump_full = true;
						lv |= 256;
					}
				}
				catch (System.FormatException)
				{
					lv = 2;
				}
			}
			if (lv==0)
			{
				log = new Logger();
				log_dest = 0;
			}
			else
			{
				// The file name is milliseconds since the Unix epoch plus a random number from 1
				// to 10000.
				lfstr = DEF_LOGFILE_BASE + System.Convert.ToString((- 1) & (int) ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000)) + "-" + System.Convert.ToString((int) (SupportClass.Random.NextDouble() * 10000) + 1) + ".log";
				try
				{
					log = new Logger(lfstr, lv);
					log_dest = 2;
				}
				catch (System.IO.IOException)
				{
					log = new Logger();
					log_dest = 0;
				}
			}
		}

		// Initialize new BrokerSystem instance
		private void  init(Logger log, int dest)
		{
			current_state = STATE_IDLE;
			sockInfo = null;
			
			serverPort = 0;
			connID = null;
			os = null;
			os_pos = 0;
			os_buf = new byte[BUFSIZE];
			imsg = new ubAppServerMsg(ubMsg.MAX_UBVER, 0);
			inStream = null;
			is_pos = 0;
			seqnum = 0;
			eof = false;
			stop_sent = false;
			serverMode = 0;
			this.log = log;
			log_dest = dest;
			ubProtocolVersion = ubMsg.MAX_UBVER;
			m_requestID = null;
			m_connectionReturnValue = null;
			m_retryCount = RunTimeProperties.TcpClientRetry;
			m_retryInterval = RunTimeProperties.TcpClientRetryInterval;
			m_negotiatedAskVersion = 0 ;
			m_negotiatedAskCaps = 0 ;
			// sanity check for client ASK timeout value should have occurred already
			m_clientASKActivityTimeout = m_sessionProperties.GetIntProperty("PROGRESS.Session.ClientASKActivityTimeout") ; 
			m_clientASKResponseTimeout = m_sessionProperties.GetIntProperty("PROGRESS.Session.ClientASKResponseTimeout") ; 
			// int seconds times the long TicksPerSecond gives a long, so large values do not
			// overflow. For example, 60 s gives 600,000,000 ticks.
			m_clientASKActivityTimeoutTicks = m_clientASKActivityTimeout * TimeSpan.TicksPerSecond ;
			m_clientASKResponseTimeoutTicks = m_clientASKResponseTimeout * TimeSpan.TicksPerSecond ;
			m_ASKstate = ASKSTATE_INIT ;    // waiting for activity timer to expire
			m_ASKrqstACKsent = false ;
			m_tsLastAccess = 0 ; /* cvs 99.1 */
			m_sessionID = null ; /* cvs 73.1 */
			m_compressionCapabilities = 0 ;
			m_compressionThreshold = m_sessionProperties.GetIntProperty("PROGRESS.Session.CompressionThreshold") ;
			m_compressionLevel = m_sessionProperties.GetIntProperty("PROGRESS.Session.CompressionLevel") ;
		}
		
		//***********************************************************************
		//* PROGRESS.UBCLNT Interface Methods
		//***********************************************************************
		
		// Connects to the Broker or Server given by the URL.
		// @param requestId The request ID originated by the client
		// @param url  URL for the Broker or Server you are connecting to
		// @param username User Name
		// @param password Password for User
		// @param clientInfo Client String (can be null)
		// @param connAckFlags Integer where connAck flags can be written out.
		// @exception BrokerException
		// @exception ConnectException This is thrown the connect is rejected by the
		//                             remote server
		// @exception IOException Thrown if there is a general communications issue
		//                        with the remote broker or server
		public virtual void connect(String requestID, String url, String username, String password, String clientInfo, out int connAckFlags)
		{
			int ret = 0;
			bool fToBroker = false;
			SocketConnectionInfoEx connectionInfo = null ;
			connAckFlags = 0;
			log.LogMsgln(log_dest, 5, false, "connect() url= (" + url + ") username= (" + username + ") password= (********) clientInfo= (" + clientInfo + ")");
			trace.print("BrokerSystem CONNECT: url= (" + url + ")" +
						                        " username= (" + username + ")" +
						                        " password= (********)" +
						                        " clientInfo= (" + clientInfo + ")",
							4);
			
			// use client's session level value if querystring value for AsbSocketTimeout is not specified
			int httptimeout = m_sessionProperties.GetIntProperty("PROGRESS.Session.HttpTimeout");
			if (httptimeout == 0)
			{
				m_sessionProperties.SetIntProperty("PROGRESS.Session.HttpTimeout",HTTPTIMEOUT);
			}
			
			try
			{
				connectionInfo = new SocketConnectionInfoEx(url);
				fToBroker =connectionInfo.isDirectConnect();

				// Upgrade connection to high-security connection if needed.
				// This avoids us forcing application writers to include high security ports
				// in URLs if they connect to non-NameServer connections.
				int ptype = connectionInfo.ProtocolType ;
				// CONNECT rewrites the port for protocol types 1 and 5, while XID does so only for
				// type 1.
				if ((1 == ptype ||
				     5 == ptype) &&
				    fToBroker &&
				    5162 == connectionInfo.Port) {
					// change port no to high-sec NameServer port
					connectionInfo.Port = 3090 ;
				}
				
				// Override TCP Keep-Alive parameters with session properties.
				int tcpKeepAliveTime = m_sessionProperties.GetIntProperty(IPoolProps_Fields.TCP_KEEPALIVE_TIME) ;
				connectionInfo.TcpKeepAliveTime = tcpKeepAliveTime ;
				int tcpKeepAliveInterval = m_sessionProperties.GetIntProperty(IPoolProps_Fields.TCP_KEEPALIVE_INTERVAL) ;
				connectionInfo.TcpKeepAliveInterval = tcpKeepAliveInterval ;
				
			}
			catch (System.UriFormatException bfe)
			{
				BadURLException jfe = new BadURLException(bfe.Message + ": " + url, bfe);
				
				log.LogStackTrace(log_dest, 1, true, "", jfe);
				trace.print(jfe, 1);
				
				throw jfe;
			}
			
			// The URL is parsed before the state check, so a bad URL is reported even when the
			// instance is busy.
			if (STATE_IDLE != current_state)
			{
				InvalidStateException ise = new InvalidStateException("connect",
					                                                   DESC_STATE[current_state]);
				
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise, 1);
				
				throw ise;
			}
			try
			{
				netProtocolHandler = NetworkProtocolFactory.create(
					0, connectionInfo, log, log_dest);
				netProtocolHandler.init(m_sessionProperties, log, log_dest);
				
				if (!fToBroker) {
					netProtocolHandler.resolveConnectionInfo(connectionInfo) ;
				}
			}
			catch (System.UriFormatException bfe)
			{
				BadURLException jfe =
					new BadURLException(bfe.Message + ": " + url, bfe);
				
				log.LogStackTrace(log_dest, 1, true, "", jfe);
				trace.print(jfe, 1);
				
				throw jfe;
			}
			catch (NetworkProtocolException ape)
			{
				BrokerException ubse = new BrokerException(7,
					ape.Message, ape);
				
				log.LogStackTrace(log_dest, 1, true, "", ubse);
				trace.print(ubse, 1);
				
				throw ubse;
			}
			catch (System.Exception wise)
			{
				BrokerException ubse = new BrokerException(wise.ToString(), wise);
				
				log.LogStackTrace(log_dest, 1, true, "", ubse);
				trace.print(ubse, 1);
				
				throw ubse;
			}
			log.LogMsgln(log_dest, 5, false, "connect() host= (" + connectionInfo.Host + ") port= (" + connectionInfo.Port + ") service= (" + connectionInfo.Service + ") ");
			
			trace.print("Connecting to Broker: " +
						"host= (" + connectionInfo.Host + ") " +
						"port= (" + connectionInfo.Port + ") " +
						"service= (" + connectionInfo.Service + ") ",
							4);
			
			// ASK capabilities negotiation may switch off the negotiation
			// in the middle of CONSET process... use function argument for
			// controlling the ASK protocol, not the session property itself.
			String askCapStr = m_sessionProperties.GetStringProperty("PROGRESS.Session.AppServerKeepalive");
			int askClntCaps ;
			// ASK capabilities negotiation is only done for protocol types that support it
			if (askValidateProtocolType(connectionInfo)) {
				askClntCaps = parseAskCapabilities(askCapStr) ;
			}
			else {
				askClntCaps = 0 ;
			}
			if (askClntCaps == 0) {
				trace.print(m_sessionID + "      ASK Disabled.",
							2);
			}
			else {
				trace.print(m_sessionID + "      Requesting ASK Capabilities= " +
							askCapStr,
							2);
			}
			serverPort = 0;
			serverIP = null;
			ubProtocolVersion = ubMsg.MAX_UBVER;
			while (ubProtocolVersion >= ubMsg.MIN_UBVER)
			{
				try
				{
					ret = processConnect(requestID, connectionInfo, username, password, clientInfo, BrokerSystem.CONNECT_TO_BROKER, askClntCaps, out connAckFlags);
					
					log.LogMsgln(log_dest, 5, true, "BrokerSystem processConnect(): got ubver= " + ubProtocolVersion);
				}
				catch (Progress.Open4GL.Exceptions.ConnectAIAException aiae)
				{
					log.LogStackTrace(log_dest, 1, true, "", aiae);
					throw aiae;
				}				
				catch (System.IO.IOException ioe)
				{
					BrokerIOException ubioe = new BrokerIOException(connectionInfo, 
						ioe.ToString(), ioe);
					
					log.LogStackTrace(log_dest, 1, true, "", ubioe);
					throw ubioe;
				}
				catch (Progress.Open4GL.Broker.BrokerException ubse)
				{
					// Only a BrokerException triggers a retry at the next lower protocol version.
					// processConnect wraps most unexpected exceptions as BrokerException, so they
					// also cause a downgrade. The socket is closed first because processConnect
					// opens a new one.
					if (ubProtocolVersion > ubMsg.MIN_UBVER)
					{
						disconnectSocket();
						
						log.LogMsgln(log_dest, 5, true, "BrokerSystem : error on ver= " + ubProtocolVersion);
						ubProtocolVersion--;
						continue;
					}
					throw ubse;
				}
				catch (System.TimeoutException se)
				{
					BrokerIOException ubioe = new BrokerIOException(connectionInfo,
						se.Message, se);
					
					log.LogStackTrace(log_dest, 1, true, "", ubioe);
					throw ubioe;
				}
				catch (Exception ue)
				{
					
					UnknownHostnameException uhe = new UnknownHostnameException(connectionInfo, ue);
					
					log.LogStackTrace(log_dest, 1, true, "", uhe);
					throw uhe;
					
				}
				// A non-zero ret, meaning the server answered but rejected the request, leaves the
				// loop without trying a lower version.
				break;
			}
			if (ret == 0 && serverPort != 0 && serverIP != null)
			{
				disconnectSocket();
				// After the first processConnect, sockInfo refers to this same connectionInfo
				// object. Changing Port and Host here is what redirects the second openConnection.
				connectionInfo.Port=(serverPort);
				connectionInfo.Host=(serverIP);
				serverMode = 1;
				try
				{
					// Passes the already-negotiated caps, not askClntCaps, so the direct server
					// connection requests no more than the broker agreed to, minus client ASK.
					ret = processConnect(requestID, connectionInfo, username, password, clientInfo, BrokerSystem.CONNECT_TO_SERVER, m_negotiatedAskCaps, out connAckFlags);
				}
				catch (System.IO.IOException ioe)
				{
					AppServerIOException ubsioe = new AppServerIOException(connectionInfo, 
						ioe.ToString(), ioe);
					
					log.LogStackTrace(log_dest, 1, true, "", ubsioe);
					throw ubsioe;
				}
				catch (System.TimeoutException se)
				{
					log.LogStackTrace(log_dest, 1, true, "", se);
					BrokerException ubse =
						new BrokerException(7, se.Message);
					throw ubse;
				}
				catch (System.Exception ue)
				{
					UnknownHostnameException uhe = new UnknownHostnameException(connectionInfo,
						ue);
					
					log.LogStackTrace(log_dest, 1, true, "", uhe);
					throw uhe;
				}
			}
			else
			{
				serverMode = 0;
			}
			
			if (ret != 0)
			{
				ConnectFailedException ujfe = new ConnectFailedException(ret, m_connectionReturnValue);
				log.LogStackTrace(log_dest, 1, true, "", ujfe);
				
				throw ujfe;
			}
			
			if (askClntCaps != 0) {
				trace.print(m_sessionID + "      Negotiated ASK Version= " +
							formatAskVersion(m_negotiatedAskVersion) + 
							"  Capabilities= " +
							formatAskCapabilities(m_negotiatedAskCaps),
							1);
				if ((m_negotiatedAskCaps & ASK_CAPS_ALLOWCLIENTASK) != 0) {
					trace.print(m_sessionID + 
								"      ClientASKActivityTimeout= " +
								m_clientASKActivityTimeout +
								"  ClientASKResponseTimeout= " +
								m_clientASKResponseTimeout,
								1);
				}
			}
			// Negotiate compression capabilities.
			negotiateCompressionCapabilities() ;
		}


		// Negotiate compression capability.
		private void negotiateCompressionCapabilities () {
			
			// Check for client compression requested.
			// By default compression is disabled from client side.
			// Properties:
			//     PROGRESS.Session.EnableCompression ;
			//     PROGRESS.Session.CompressionThreshold ;
			//     PROGRESS.Session.CompressionLevel ;
			if (m_sessionProperties.GetBooleanProperty("PROGRESS.Session.EnableCompression")) {
					
				trace.print(m_sessionID + "      Client compression requested.",
					1);
				
				// Check for common capabilities between client and server.
				short CCS_ENCODING_CAPABILITY = 5 ; // Client compression capability
				try {
					
					String clientAndServerCompressionCapability = getCapability(CCS_ENCODING_CAPABILITY) ;
				
					if (clientAndServerCompressionCapability == null) {
						// Server doesn't support compression.
						// Disable compression.
						
						m_compressionCapabilities = 0 ;				
						
						trace.print(m_sessionID + "      Client compression disabled.  Server compression" +
							" capability was not set.",
							1) ;

					} else {
						
						// The server capability value decides compression. "1" enables it, while
						// "2" or a missing capability disables it. Any other value leaves
						// m_compressionCapabilities as it was.
						if (clientAndServerCompressionCapability.Equals("1")) {
							//* Server supports V10 style compression.
							
							m_compressionCapabilities = 1 ;
							
							trace.print(m_sessionID + "      Client V10 compression enabled.",
								1);
							
						} else if (clientAndServerCompressionCapability.Equals("2")) {
							// Disable compression.
							
							m_compressionCapabilities = 0 ;
							
							trace.print(m_sessionID + "      Client compression disabled.  Compression" +
								" capability only supports V10 or higher servers.",
								1);
						}
						
					}
				} catch(Exception) {
					m_compressionCapabilities = 0 ;
				}
			} else {
				// Compression not requested.
				
				m_compressionCapabilities = 0 ;
				
				trace.print(m_sessionID + "      Client compression disabled.  Compression not requested.",
					1);
			}
		}
		
		public virtual void  xid(System.String requestID, System.String url, System.String username, System.String password, System.String connectionStr, out int connAckFlags)
		{
			int ret = 0;
			bool fToBroker = false;
			SocketConnectionInfoEx connectionInfo = null;
			connAckFlags = 0;
			
			
			log.LogMsgln(log_dest, 5, false, "xid() url= (" + url + ") username= (" + username + ") password= (********) connectionStr= (" + connectionStr + ")");

			trace.print("BrokerSystem XID: url= (" + url + ")" +
						                      " username= (" + username + ")" +
						                      " password= (********)" +
						                      " connectionStr= (" + connectionStr + ")",
							4);
			
			if (m_sessionProperties.GetIntProperty("PROGRESS.Session.HttpTimeout") == 0)
				m_sessionProperties.SetIntProperty("PROGRESS.Session.HttpTimeout",HTTPTIMEOUT);
			
			try
			{
				connectionInfo = new SocketConnectionInfoEx(url);
				fToBroker =connectionInfo.isDirectConnect();

				// Upgrade connection to high-security connection if needed.
				// This avoids us forcing application writers to include high security ports
				// in URLs if they connect to non-NameServer connections.
				int ptype = connectionInfo.ProtocolType ;
				if (1 == ptype &&
				    fToBroker &&
				    5162 == connectionInfo.Port) {
					// change port no to high-sec NameServer port
					connectionInfo.Port = 3090 ;
				}

				// Override TCP Keep-Alive parameters with session properties.
				int tcpKeepAliveTime = m_sessionProperties.GetIntProperty(IPoolProps_Fields.TCP_KEEPALIVE_TIME) ;
				connectionInfo.TcpKeepAliveTime = tcpKeepAliveTime ;
				int tcpKeepAliveInterval = m_sessionProperties.GetIntProperty(IPoolProps_Fields.TCP_KEEPALIVE_INTERVAL) ;
				connectionInfo.TcpKeepAliveInterval = tcpKeepAliveInterval ;
			}
			catch (System.UriFormatException bfe)
			{
				BadURLException jfe = new BadURLException(bfe.Message+": "+url, bfe);
				log.LogStackTrace(log_dest, 1, true, "", jfe);
				trace.print(jfe , 1);
				throw jfe;
			}
			if (current_state != STATE_IDLE)
			{
				InvalidStateException ise= new InvalidStateException("xid", DESC_STATE[current_state]);
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise, 1);
				
				throw ise;
			}
			try
			{
				netProtocolHandler = NetworkProtocolFactory.create(
					0, connectionInfo, log, log_dest);
				netProtocolHandler.init(m_sessionProperties, log, log_dest);
				
				if (!fToBroker) {
					netProtocolHandler.resolveConnectionInfo(connectionInfo) ;
				}
			}
			catch (System.UriFormatException bfe)
			{
				BadURLException jfe =
					new BadURLException(bfe.Message + ": " + url, bfe);
				
				log.LogStackTrace(log_dest, 1, true, "", jfe);
				trace.print(jfe, 1);
				
				throw jfe;
			}
			catch (NetworkProtocolException ape)
			{
				BrokerException ubse = new BrokerException(7,
					ape.Message, ape);
				
				log.LogStackTrace(log_dest, 1, true, "", ubse);
				trace.print(ubse, 1);
				
				throw ubse;
			}
			catch (System.Exception wise)
			{
				BrokerException ubse = new BrokerException(wise.ToString(), wise);
				
				log.LogStackTrace(log_dest, 1, true, "", ubse);
				trace.print(ubse, 1);
				
				throw ubse;
			}
			log.LogMsgln(log_dest, 5, false, "xid() host= (" + connectionInfo.Host + ") port= (" + connectionInfo.Port + ") service= (" + connectionInfo.Service + ") ");
			
			trace.print("XID to Broker: " +
						"host= (" + connectionInfo.Host + ") " +
		                "port= (" + connectionInfo.Port + ") " +
						"service= (" + connectionInfo.Service + ") ",
						4);
			
			// ASK capabilities negotiation may switch off the negotiation
			// in the middle of CONSET process... use function argument for
			// controlling the ASK protocol, not the session property itself.
			String askCapStr = m_sessionProperties.GetStringProperty("PROGRESS.Session.AppServerKeepalive");
			int askClntCaps ;
			// ASK capabilities negotiation is only done for protocol types that support it
			if (askValidateProtocolType(connectionInfo)) {
				askClntCaps = parseAskCapabilities(askCapStr) ;
			}
			else {
				askClntCaps = 0 ;
			}
			if (askClntCaps == 0) {
				trace.print(m_sessionID + "      ASK Disabled.",
							2);
			}
			else {
				trace.print(m_sessionID + "      Requesting ASK Capabilities= " +
							askCapStr,
							2);
			}
			serverPort = 0;
			ubProtocolVersion = ubMsg.MAX_UBVER;
			while (ubProtocolVersion >= 109)
			{
				try
				{
					ret = processXID(requestID, connectionInfo, username, password, connectionStr, askClntCaps, out connAckFlags) ;
					
					
					log.LogMsgln(log_dest, 5, true, "BrokerSystem xid(): got ubver= " + ubProtocolVersion);
				}
				catch (System.IO.IOException ioe)
				{
					BrokerIOException ubioe = new BrokerIOException(connectionInfo,
						ioe.ToString(), ioe);
					
					log.LogStackTrace(log_dest, 1, true, "", ubioe);
					throw ubioe;
				}
				catch (BrokerException ubse)
				{
					// XID stops downgrading at version 109, not at ubMsg.MIN_UBVER as CONNECT
					// does.
					if (ubProtocolVersion > 109)
					{
						disconnectSocket();
						
						log.LogMsgln(log_dest, 5, true, "BrokerSystem : " +
									"error on ver= " +
									ubProtocolVersion);
						
						ubProtocolVersion--;
						continue;
					}
					throw ubse;
				}
				catch (System.TimeoutException se)
				{
					BrokerIOException ubioe = new BrokerIOException(connectionInfo,
						se.Message, se);
					
					log.LogStackTrace(log_dest, 1, true, "", ubioe);
					throw ubioe;
				}
				catch (System.Exception ue)
				{
					UnknownHostnameException uhe = new UnknownHostnameException(connectionInfo, ue);
					
					log.LogStackTrace(log_dest, 1, true, "", uhe);
					throw uhe;
				}
				break;
			}
			serverMode = 3;
			if (ret != 0)
			{
				ConnectFailedException ujfe = new ConnectFailedException(ret);
				
				log.LogStackTrace(log_dest, 1, true, "", ujfe);
				throw ujfe;
			}
			
			if (askClntCaps != 0) {
				trace.print(m_sessionID + "      Negotiated ASK Version= " +
							formatAskVersion(m_negotiatedAskVersion) + 
							"  Capabilities= " +
							formatAskCapabilities(m_negotiatedAskCaps),
							1);
				if ((m_negotiatedAskCaps & ASK_CAPS_ALLOWCLIENTASK) != 0) {
					trace.print(m_sessionID + 
								"      ClientASKActivityTimeout= " +
								m_clientASKActivityTimeout +
								"  ClientASKResponseTimeout= " +
								m_clientASKResponseTimeout,
								1);
				}
			}
			
			negotiateCompressionCapabilities() ;
		}

		/**
		 * Puts broker system in ALLOCATED state.
		 */
		public virtual void  allocate(System.String requestID)
		{
			log.LogMsgln(log_dest, 5, false, "allocate()");
			
			if (STATE_CONNECTED != current_state)
			{
				
				InvalidStateException ise= new InvalidStateException("allocate",
					DESC_STATE[current_state]);
				
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise, 1);
				
				throw ise;
			}
			os_pos = 0;
			is_pos = 0;
			m_requestID = requestID;
			current_state = STATE_ALLOCATED;
		}
		
		
		/**
		 * Sends Request ID to server, changes state to IDLE, and closes the socket.
		 * @exception BrokerException
		 */
		public virtual void  disconnect()
		{
			
			try
			{
				log.LogMsgln(log_dest, 5, false, "disconnect()");
			}
			catch (System.Exception)
			{
			}
			// The disconnect packet is skipped when the instance is IDLE or ERROR, but the socket
			// is always closed.
			if (current_state != STATE_IDLE && current_state != STATE_ERROR)            // do nothing if already IDLE
				disconnectPacket("disconnect(" + connID + ")");
			disconnectSocket();
		}
		/**
		 * Checks if the IOChannelType is of the type Nameserver or AppServer
		 * and not lean client. These channels will do a unconditional
		 * disconnect per req.
		 * @return bValue Returns boolean true, if protocl is Nameserver.
		 */
		private bool isNameServerDisabled(int protocolType)
		{
			// Returns true only for protocol types 2, 3, 4 and 6.
			if ((2 == protocolType) ||
				(3 == protocolType) ||
				(4 == protocolType) ||
				(6 == protocolType))
				return true;
			else
				return false;
		}
		
		/**
		 * This method will force disconnect the client without regard to whether any
		 * exceptions occur. It should be used only as a last resort to disconnect if
		 * the normal disconnect() method is failing with exception.
		 *
		 */
		public virtual void  unconditionalDisconnect()
		{
			log.LogMsgln(log_dest, 5, false, "unconditionalDisconnect()");
			// Only BrokerException is caught here.
			try
			{
				disconnectSocket();
			}
			catch (Progress.Open4GL.Broker.BrokerException wrm)
			{
				log.LogStackTrace(log_dest, 1, true, "", wrm);
				trace.print(wrm, 1);
				
			}
		}
		
		/**
		 * Determines if this broker system instance is connected to a server (AppServer or
		 * NameServer).
		 * @return Boolean indicating whether the current state is neither idle nor error
		 */
		public virtual bool isConnected()
		{
			log.LogMsgln(log_dest, 5, false, "isConnected() : current_state= " + DESC_STATE[current_state]);
			return current_state != STATE_IDLE
			       &&
				   current_state != STATE_ERROR;
		}
		
		/**
		 * Write a byte to the 4GLAppserver.  This method buffers up data until the
		 * AppServer message buffer is full, at which point it will write a message
		 * to the server.
		 * @param b Byte to write
		 * @exception BrokerException Thrown if an error occurs while sending the data to the server.
		 *
		 */
		public virtual void  write(int b)
		{
			
			log.LogMsgln(log_dest, 5, false, "write(" + b + ")");
			byte[] msgBuf = new byte[1];
			msgBuf[0]=(byte) b;
			write(msgBuf,0,msgBuf.Length);
		}

		/**
		 * Write an array of bytes to the 4GLAppserver.  This method buffers up data until
		 * the AppServer message buffer is full, at which point it will write a message to
		 * the server.
		 * @param msgbuf The bytes to write.
		 * @exception BrokerException Thrown if an error occurs while sending the data to the server.
		 *
		 */
		public virtual void  write(byte[] msgbuf)
		{
			
			log.LogMsgln(log_dest, 5, false, "write(msgbuf[])");
			write(msgbuf, 0, msgbuf.Length);
		}
		
		/**
		 * Write a fixed-length by offset from byte array of bytes to the 4GLAppserver.
		 * This method buffers up data until the AppServer message buffer is full, at
		 * which point it will write a message to the server.
		 *
		 * @param msgbuf  The bytes to write.
		 * @param offset  Start-position within msgbuf, The first byte is at zero offset.
		 * @param len     The number of bytes to write.
		 * @exception BrokerException Thrown if an error occurs while sending the data to the server.
		 *
		 */
		public virtual void  write(byte[] msgbuf, int offset, int len)
		{
			int i, n;
			log.LogMsgln(log_dest, 5, false, "write(msgbuf[" + offset + ":" + len + "]) buflen= " + msgbuf.Length);
			// A pending client stop is reported ahead of the state check, so writes after
			// setStop() raise ClientStopException, not InvalidStateException.
			if (current_state == STATE_STOPPING)
			{
				ClientStopException csse = new ClientStopException();
				
				log.LogStackTrace(log_dest, 1, true, "", csse);
				trace.print(csse, 1);
				
				throw csse;
			}
			if (STATE_ALLOCATED!=current_state && STATE_SENDING!=current_state)
			{
				
				InvalidStateException ise= new InvalidStateException("write",
					DESC_STATE[current_state]);
				
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise, 1);
				
				throw ise;
			}
			i = 0;
			while (i < len)
			{
				
				// Data is sent only in full BUFSIZE packets; the remainder stays in os_buf until
				// the next write or prepareToReceive. For example, 10000 bytes written into an
				// empty buffer send one 8192-byte packet and leave 1808 bytes buffered.
				n = (int) (os_buf.Length - os_pos);
				if (n > (len - i))
					n = (len - i);
				
				Array.Copy(msgbuf, offset + i, os_buf, os_pos, n);
				os_pos += n;
				if (os_pos == os_buf.Length)
				{
					
					if (!writePacket(os_buf, os_pos))
					{
						// The buffered bytes are dropped before throwing. writePacket has already
						// put the state into ERROR.
						os_pos = 0;
						throwBrokerException("write() error");
					}
					
					current_state = STATE_SENDING;
					
					os_pos = 0;
				}
				i += n;
			}
			
			// After each write, the input is polled without blocking so that a server STOP is
			// noticed while the client is still sending.
			if (checkStop())
			{
				
				ServerStopException ssse = new ServerStopException();
				
				log.LogStackTrace(log_dest, 1, true, "", ssse);
				trace.print(ssse.ToString() , 1);
				
				throw ssse;
			}
			
		}
		
		/**
		 * Flushes the output buffer to the 4GLAppserver as the last message of the
		 * request and puts the broker system in RECEIVING state.
		 * @param reason reason for message.
		 * @exception BrokerException Thrown if an error occurs while sending the message to the server.
		 *
		 */
		public virtual void  prepareToReceive(int reason)
		{
			
			log.LogMsgln(log_dest, 5, false, "prepareToReceive(reason= " + reason + ")");
			
			if (STATE_ALLOCATED!=current_state && STATE_SENDING!=current_state)
			{
				
				
				InvalidStateException ise= new InvalidStateException("prepareToReceive",
					DESC_STATE[current_state]);
				
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise.ToString(), 1);
				
				throw ise;
			}
			
			log.LogMsgln(log_dest, 5, false, "Setting current state to RECEIVING");
			
			if (!writeLastPacket(reason, os_buf, os_pos))
			{
				os_pos = 0;
				throwBrokerException("prepareToReceive() error");
			}
			
			current_state = STATE_RECEIVING;
			os_pos = 0;
			
		}
		
		/**
		 * Changes state back to CONNECTED, since RequestID has now been used.
		 * @exception BrokerException
		 */
		public virtual void  deallocate()
		{
			log.LogMsgln(log_dest, 5, false, "deallocate()");
			// Deallocation is allowed after EOF or straight from ALLOCATED when nothing was sent.
			if (current_state != STATE_EOF && current_state != STATE_ALLOCATED)
			{
				
				InvalidStateException ise= new InvalidStateException("deallocate",
					DESC_STATE[current_state]);
				
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise.ToString(), 1);
				
				throw ise;
			}
			os_pos = 0;
			is_pos = 0;
			eof = false;
			current_state = STATE_CONNECTED;
		}
		
		/**
		 * Reads bytes from 4GLAppserver.  Read message from AppServer then reads data
		 * from the message buffer until its empty, at which it read new messages
		 * from the server.
		 *
		 * @returns number of bytes read.
		 * @exception BrokerException Thrown if an error occurs while reading the message from the server.
		 *
		 */
		public virtual int read()
		{
			int retlen;
			byte[] msgBuf = new byte[1];
			log.LogMsgln(log_dest, 5, false, "read()");
			retlen = read(msgBuf, 0, msgBuf.Length);
			return retlen;
			
		}
		/**
		 * Reads bytes from 4GLAppserver.  Read message from AppServer then reads data
		 * from the message buffer until its empty, at which it read new messages
		 * from the server. Data is placed in passed in buffer.
		 *
		 * @param buf byte[]
		 * @returns number of bytes read.
		 * @exception BrokerException Thrown if an error occurs while reading the message from the server.
		 *
		 */
		public virtual int read(byte[] msgbuf)
		{
			
			log.LogMsgln(log_dest, 5, false, "read(msgbuf[], len= " + msgbuf.Length + ")");
			int retlen = read(msgbuf,0,msgbuf.Length);
			return retlen;
		}
		
		/**
		 * Gets bytes fro 4GLAppserver.  Read message from AppServer then reads data
		 * from the message buffer until its empty, at which it read new messages
		 * from the server. Data is return by number of bytes in output buffer.
		 *
		 * @param msgbuf byte[]
		 * @param offset index offset to data
		 * @param len length of bytes
		 * @returns number of bytes read, or -1 when no more data.
		 * @exception BrokerException Thrown if an error occurs while reading the message from the server.
		 *
		 */
		public virtual int read(byte[] msgbuf, int offset, int len)
		{
			
			log.LogMsgln(log_dest, 5, false, "read(msgbuf[], offset= " + offset + ", len= " + len + ") msgbuf.length= " + msgbuf.Length);
			if (current_state == STATE_EOF)
			{
				// Each read at EOF returns -1 and clears stop_sent, so a stop can be sent again on
				// the next request.
				stop_sent = false;
				return -1;
			}
			if (STATE_RECEIVING!=current_state && STATE_STOPPING!=current_state)
			{
				
				InvalidStateException ise= new InvalidStateException("read",
					DESC_STATE[current_state]);
				
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise, 1);
				
				throw ise;
			}
			
			int i, n;
			
			i = 0;
			n = 0;
			while (i < len)
			{
				
				n = imsg.Buflen - is_pos;
				if (n > (len - i))
					n = (len - i);
				
				Array.Copy(imsg.Msgbuf, is_pos, msgbuf, offset + i, n);
				
				is_pos += n;
				i += n;
				if (is_pos == imsg.Buflen)
				{
					
					if (readPacket() == -1)
					{
						current_state = STATE_EOF;
						stop_sent = false;
						break;
					}
				}
			}
			
			log.LogMsgln(log_dest, 5, false, "read(msgbuf[" + offset + ":" + i + "]) ");
			
			return i;
		}
		
		/**
		 * Sent stop packet to server.  This causes the 4GLAppserver to end program execution
		 * and return to the Broker portion.
		 *
		 */
		public virtual void  setStop()
		{
			
			log.LogMsgln(log_dest, 5, false, "setStop() from state " + DESC_STATE[current_state]);
			switch (current_state)
			{
				// A stop is sent only while a request is in progress; in other states the call is
				// only logged.
				case STATE_RECEIVING: 
					current_state = STATE_STOPPING;
					if ((2 == netProtocolHandler.protocolType()) ||
						(3 == netProtocolHandler.protocolType()))
					{
					    log.LogMsgln(log_dest, 6, false, "setStop() initiating setStopPacket()");
					}
					setStopPacket();
					
					break;
				
				case STATE_SENDING: 
				case STATE_STOPPING: 
					current_state = STATE_STOPPING;
					setStopPacket();
					
					break;
				
				default: 
					log.LogMsgln(log_dest, 1, true, "setStop:Invalid state: " + DESC_STATE[current_state]);
					trace.print("Non-fatal error - BrokerSystem.setStop:Invalid state: " + DESC_STATE[current_state], 1);
					break;
				
			}
		}
		
		/**
		 * Checks if state is receiving.
		 *
		 * @return Boolean indicating whether the current state is STATE_RECEIVING
		 */
		public virtual bool isReceiving()
		{
			
			log.LogMsgln(log_dest, 6, true, "isReceiving returning current state " + (current_state == STATE_RECEIVING).ToString());
			bool isReceiving = (current_state == STATE_RECEIVING);
			return isReceiving;
		}
		
		/**
		 * Determines if a stop is being sent to the AppServer.
		 *
		 * @return True if the current state is "STATE_STOPPING"
		 */
		public virtual bool isStopping()
		{
			bool state = (current_state == STATE_STOPPING);
			
			log.LogMsgln(log_dest, 6, true, "isStopping returning current state " + (current_state == STATE_STOPPING).ToString());
			return state;
		}
		
		/* -------------------------------- */
		/* client ASK                       */
		/* -------------------------------- */
		
		/*
		 * Answers a pending ASK ping request from the server while the
		 * connection is idle (CONNECTED state).
		 */
		public virtual void  manageASKPingRequest()
		{
			log.LogMsgln(log_dest, 5, true, m_sessionID + " manageASKPingRequest()");

			if (current_state != STATE_CONNECTED)
			{
				InvalidStateException ise= new InvalidStateException("manageASKPingRequest", DESC_STATE[current_state]);
				
				log.LogStackTrace(log_dest, 1, true, "", ise);
				trace.print(ise, 1);
				
				throw ise;
			}

			// Only data already available is read, so this call never blocks. Any message other
			// than a ping request throws.
			if (inStream.available() > 0) {
				ubAppServerMsg msg = (ubAppServerMsg)inStream.readMsg() ;
				m_tsLastAccess = System.DateTime.Now.Ticks;

				if (msg.getubRq() == UBRQ_ASKPING_RQ) {
					trace.print(m_sessionID + " detected ASKPing request", 4);

				  	// It is important to process ASKPING messages on the client
				  	//   to avoid deadlock with the server.
					askPingPacket(UBRQ_ASKPING_RSP);
				}
				else {
					// shouldn't really happen if the caller (ASK thread) is well-behaved
					BrokerException ute ;
					ute = new BrokerException(7, 
						"unexpected request received by ASKWatchDog : ubRq = " + msg.getubRq());
					
					log.LogStackTrace(log_dest, 1, true, "", ute);
					trace.print(ute, 1);
					
					throw ute;
				}
			}
		}

		// Opens the connection and sends the CONNECT request.
		private int processConnect(string requestID, object connectionInfo, string username, string password, string clientInfo, bool fToBroker, int clntAskCaps, out int connAckFlags)
		{
			int ret = 0;
			connAckFlags = 0;
			if (sockInfo == null)
				sockInfo = (SocketConnectionInfoEx) connectionInfo;
			try
			{
				if (netProtocolHandler == null)
				{
					throw new System.NullReferenceException("Null protocol handler");
				}
				// Length limits are checked before any socket is opened.
				validateConnectionInfo(username, password, clientInfo);
				netProtocolHandler.openConnection(sockInfo, 0, null, null, null);
				os = netProtocolHandler.getMsgOutputStream(0);
				inStream = netProtocolHandler.getMsgInputStream(0);
				SSLCommonName = netProtocolHandler.getSSLSubjectName();
				// Each new connection restarts sequence numbers, so CONNECT or XID goes out as 1.
				seqnum = 0;
				ret = connectPacket(requestID, username, password, clientInfo, fToBroker, clntAskCaps, out connAckFlags);
				if (ret != 0)
				{
					disconnectSocket();
				}
				eof = false;
				// A rejected request has already closed the socket here, and the state returns to
				// IDLE.
				current_state = (ret != 0) ? STATE_IDLE : STATE_CONNECTED;
			}
			catch (NetworkProtocolException npe)
			{
				ConnectException ce = null;
				// Known exception IDs map to specific ConnectException subclasses; any other ID
				// becomes ConnectProtocolException.
				switch (npe.exceptionId())
				{
					case 13:
						ce = new ConnectProxyAuthException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					case 12:
						ce = new ConnectAIAException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					case 9:
						ce = new ConnectHttpAuthException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					case 5:
						ce = new ConnectHttpsAuthException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					default:
						ce = new ConnectProtocolException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
				}
				log.LogStackTrace(log_dest, 1, true, "NetworkProtocolException translation: ", ce);
				trace.print(ce, 1);
				throw ce;
			}
			catch (System.TimeoutException te)
			{
				log.LogStackTrace(log_dest, 1, true, "", te);
				trace.print(te, 1);
				throw te;
			}
			catch (System.Exception ex)
			{
				BrokerException ube = new BrokerException(7, ex.Message, ex);
				log.LogStackTrace(log_dest, 1, true, "", ube);
				trace.print(ube, 1);
				throw ube;
			}
			return ret;
		}

		// Opens the connection and sends the XID request.
		private int processXID(string requestID, object connectionInfo, string username, string password, string connectionStr, int clntAskCaps, out int connAckFlags)
		{
			int ret = 0;
			if (sockInfo == null)
				sockInfo = (SocketConnectionInfoEx) connectionInfo;
			try
			{
				if (netProtocolHandler == null)
				{
					throw new System.NullReferenceException("Null protocol handler");
				}
				validateConnectionInfo(username, password, connectionStr);
				netProtocolHandler.openConnection(sockInfo, 0, null, null, null);
				os = netProtocolHandler.getMsgOutputStream(0);
				inStream = netProtocolHandler.getMsgInputStream(0);
				seqnum = 0;
				ret = xidPacket(requestID, username, password, connectionStr, clntAskCaps, out connAckFlags);
				if (ret != 0)
				{
					disconnectSocket();
				}
				eof = false;
				current_state = (ret != 0) ? STATE_IDLE : STATE_CONNECTED;
			}
			catch (NetworkProtocolException npe)
			{
				ConnectException ce = null;
				switch (npe.exceptionId())
				{
					case 13:
						ce = new ConnectProxyAuthException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					case 12:
						ce = new ConnectAIAException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					case 9:
						ce = new ConnectHttpAuthException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					case 5:
						ce = new ConnectHttpsAuthException(npe.jcMsgId(), npe.messageTokens(), npe, true);
						break;
					default:
						ce = new ConnectProtocolException(npe.jcMsgId(), npe.messageTokens(), true);
						break;
				}
				log.LogStackTrace(log_dest, 1, true, "NetworkProtocolException translation: ", ce);
				trace.print(ce, 1);
				throw ce;
			}
			catch (System.TimeoutException te)
			{
				log.LogStackTrace(log_dest, 1, true, "", te);
				trace.print(te, 1);
				throw te;
			}
			catch (System.Exception ex)
			{
				BrokerException ube = new BrokerException(7, ex.Message, ex);
				log.LogStackTrace(log_dest, 1, true, "", ube);
				trace.print(ube, 1);
				throw ube;
			}
			return ret;
		}
		
		// Send request and get response.
		private int connectPacket(
					string requestID,
					string username, string password, string clientInfo,
					bool fToBroker,
					int clntAskCaps, 
					out int connAckFlags
				)
		{
			int returnValue ;
			int writelen = 0;
			byte[] buf;
			byte[] pUsername = null;
			byte[] pPassword = null;
			byte[] pClientInfo = null;
			byte[] pConnectionID = null;
			byte[] pService = null;
			connAckFlags = 0 ;
			log.LogMsgln(log_dest, 5, false, "connectPacket() fToBroker= " + fToBroker);
			
			//* Client charset
			writelen += "utf-8".Length + 3 ;
			
			// Calculate size of request (incoming) connection tokens
			if (username==null){
				writelen += 2;
			} else {
				pUsername = ubMsg.newNetByteArray(username);
				writelen += pUsername.Length + 3 ;
			}
			if (password==null){
				writelen += 2;
			} else {
				pPassword = ubMsg.newNetByteArray(password);
				writelen += pPassword.Length + 3 ;
			}
			if (clientInfo==null){
				writelen += 2;
			} else {
				pClientInfo = ubMsg.newNetByteArray(clientInfo);
				writelen += pClientInfo.Length + 3 ;
			}
			if (connID==null){
				writelen += 2;
			} else {
				pConnectionID = ubMsg.newNetByteArray(connID);
				writelen += pConnectionID.Length + 3 ;
			}
			// The service string is sized here and written below under the same protocol-type
			// condition. Both places must change together, or the buffer size and the body
			// disagree.
			if (2 == sockInfo.ProtocolType ||
				3 == sockInfo.ProtocolType) {
				if (sockInfo.Service==null){
					writelen += 2;
				} else {
					pService = ubMsg.newNetByteArray(sockInfo.Service);
					writelen += pService.Length + 3 ;
				}
			}
			
			ubAppServerMsg msg = new ubAppServerMsg(ubProtocolVersion,
				10, ++seqnum, writelen, writelen);
			msg.setubSrc(3);
			msg.setubRq(3);
			
			// Protocol 108 receives no TLVs, so the request ID, capabilities and properties are
			// left out.
			if (ubProtocolVersion != 108) {
				try {
					msg.appendTlvField (1, requestID) ;

					for (int n = 0; n < ubConstants_Fields.APPSRVCAPINFO_TYPE.Length; n++)
						msg.appendTlvField(ubConstants_Fields.APPSRVCAPINFO_TYPE[n], ubConstants_Fields.APPSRVCAPINFO_VALUE[n]);

					// Append ASK capabilities if enabled
					if (clntAskCaps != 0) {
						// 65536 formats as ASK version "1.0" through formatAskVersion.
						msg.appendTlvField(10, (65536).ToString());
						msg.appendTlvField(11, formatAskCapabilities(clntAskCaps));
					}

					// Append properties to message
					propertiesToTLVBuff (msg, m_sessionProperties) ;
				}
				catch (System.Exception ae) {
					log.LogMsgln(log_dest, 1, true,
					                                "appendTlvField Exception: " + ae.Message);
					BrokerException ube = new BrokerException(7, ae.Message, ae);
					trace.print(ube, 1);
			 		throw ube ;
				}
			}
			
			buf = msg.Msgbuf;
			// Body order is charset, user, password, client info, connection ID, then the optional
			// service. It must match the size computed above.
			writelen = ubAppServerMsg.setNetString(buf, 0, "utf-8");
			writelen = ubAppServerMsg.setNetString(buf, writelen, pUsername);
			writelen = ubAppServerMsg.setNetString(buf, writelen, pPassword);
			writelen = ubAppServerMsg.setNetString(buf, writelen, pClientInfo);
			writelen = ubAppServerMsg.setNetString(buf, writelen, pConnectionID);
			if (2 == sockInfo.ProtocolType ||
				3 == sockInfo.ProtocolType) {
				writelen = ubAppServerMsg.setNetString(buf, writelen, pService);
			}
			
			msg.Buflen = writelen;
			try
			{
				writeMsg(msg, true);
				
				m_tsLastAccess = System.DateTime.Now.Ticks;
				
				msg = null;
				while (msg == null)
				{
					try
					{
						// readMsg only returns a non-null message, so this loop body runs once. An
						// interrupt is turned into TimeoutException, which connect() reports as
						// BrokerIOException.
						msg = readMsg();
					}
					catch (System.Threading.ThreadInterruptedException ie)
					{
						log.LogMsgln(log_dest, 3, true, "Interrupted CONNECT readMsg() IO Exception: " + ie.Message);
						throw new System.TimeoutException("Read Connection TimeOut Exception" , ie);
					}
					catch (System.IO.IOException ioe)
					{
						log.LogMsgln(log_dest, 3, true, "Interrupted CONNECT readMsg() IO Exception: " + ioe.Message);
						throw ioe;
					}
				}
			}
			catch (ubMsg.MsgFormatException mfe)
			{
				log.LogMsgln(log_dest, 1, true, "CONNECT MsgFormatException:  " + mfe.Message + ":" + mfe.Detail);
				trace.print("CONNECT MsgFormatException:  " + mfe.Message + ":" + mfe.Detail, 1);
				// A malformed reply is reported as result 8 rather than thrown. The
				// version-downgrade loop therefore ends and connect() raises
				// ConnectFailedException.
				return 8;
			}
			catch (IOException ioe)
			{
				log.LogMsgln(log_dest, 1, true, "CONNECT write IOException:  " + ioe);
				throw ioe;
			}
			
			returnValue = msg.getubRsp();

			/** store the (optional) return value of the connect/pre-connect proecdure
			 * if the client startup parameter -returnValue is set.
			 */
			m_connectionReturnValue = msg.get4GLErrMsg() ;
			if ( m_connectionReturnValue != null )
			{
				log.LogMsgln(log_dest, 5, false, "connect procedure return value = " +
						m_connectionReturnValue);
			}
			// Success needs a zero response and message code 11. A non-zero 4GL condition code
			// turns a success into result 11.
			if (returnValue == 0 && msg.Msgcode == 11)
			{
				if (msg.get4GLCondCode() != 0){
					log.LogMsgln(log_dest, 1, true, "CONNECT failure(Open4GLCondCode)= " +
									msg.get4GLCondCode());
					trace.print("CONNECT failure(Open4GLCondCode)= " +
									msg.get4GLCondCode(),
							1);
				    return 11 ;
				}
				
				if (fToBroker)
				{
					int msglen = msg.Buflen;
					short len;
					if (msglen >= 5)
						len = ubMsg.getNetShort(msg.Msgbuf, 3);
					else
						len = (short) 0;
					// The connection ID follows a variable-length field whose length is the
					// network short at offset 3. For example, len 10 puts the connection ID at
					// offset 24. When the buffer is shorter than 5 bytes, len is taken as 0.
					// connID stays null unless the message extends past the offset.
					int connIDoffset = len + 14;
					connID = (msglen > connIDoffset)?ubAppServerMsg.getNetString(msg.Msgbuf, connIDoffset):null;
					
					if (connID != null)
						serverIP = connID.Split(new System.String[]{"::"}, System.StringSplitOptions.None)[0]; // cvs 76.5
					
					trace.print("Connection ID= " + connID,
							4);
					trace.print("Server IP= " + serverIP,
							4);
					// The redirect port is the upper 16 bits of the response extension. For
					// example, 0x0BB80000 gives 3000. A zero port means no redirect, so connect()
					// stays on the broker connection.
					serverPort = (int)((msg.getubRspExt() >> 16) & 0xFFFF);
					log.LogMsgln(log_dest, 3, false, "serverPort= " + serverPort);
					trace.print("CONNECT: Reconnecting to AppServer at port "+serverPort);
					connAckFlags = msg.get4GLConnAckFlags() ;
					
					// Process message with version
					negotiateAskCapabilities(msg) ;
				}
				// Read capabilities
				String str ;
				if ((str = msg.getTlvField_NoThrow((short)3001)) != null) {
					// Hashtable keys are boxed shorts. A lookup with an int key would not match,
					// which is why getCapability takes a short.
					m_capabilities[(short)3001] = str ;
				}
				if ((str = msg.getTlvField_NoThrow((short)5)) != null) {
					m_capabilities[(short)5] = str ;
				}
				if ((str = msg.getTlvField_NoThrow((short)2004)) != null) {
					m_capabilities[(short)2004] = str ;
				}
				if ((str = msg.getTlvField_NoThrow((short)2005)) != null) {
					m_capabilities[(short)2005] = str ;
				}
				if ((str = msg.getTlvField_NoThrow((short)2006)) != null) {
					m_capabilities[(short)2006] = str ;
				}
				// * Deliver saved capabilities to properties...
				extractTLVToProperties(msg);
			}
			else
			{
				string details = null ;
				int msglen = msg.Buflen;
				short len;
				if (msglen >= 5)
					len = ubMsg.getNetShort(msg.Msgbuf, 3);
				else
					len = (short) 0;
				if (len > 0)
				{
					// Failure details are read from offset 3, where the length field also starts.
					details = ubAppServerMsg.getNetString(msg.Msgbuf, 3);
				}
				
				String detstr = new string(("CONNECT failure= " + returnValue + " (" +  details + ")").ToCharArray());
				log.LogMsgln(log_dest, 1, true, detstr);
				
				trace.print("CONNECT: Unable to connect - reason= " +
								returnValue,
							1);
			}
			
			return returnValue;
		}
		
		private int xidPacket(
					string requestID,
					string username,
					string password,
					string connectionStr,
					int clntAskCaps, 
					out int connAckFlags
		)
		{
			int returnValue;
			int writelen = 0;
			byte[] buf;
			byte[] pUsername = null;
			byte[] pPassword = null;
			byte[] pConnStr = null;
			byte[] pConnectionID = null;
			byte[] pService = null;

			connAckFlags = 0 ;
			log.LogMsgln(log_dest, 5, false, "xidPacket()");
			
			//* Client charset
			writelen += "utf-8".Length + 3 ;
			
			// Calculate size of request (incoming) xid tokens
			if (username==null){
				writelen += 2;
			} else {
				pUsername = ubMsg.newNetByteArray(username);
				writelen += pUsername.Length + 3 ;
			}
			if (password==null){
				writelen += 2;
			} else {
				pPassword = ubMsg.newNetByteArray(password);
				writelen += pPassword.Length + 3 ;
			}
			if (connectionStr==null){
				writelen += 2;
			} else {
				pConnStr = ubMsg.newNetByteArray(connectionStr);
				writelen += pConnStr.Length + 3 ;
			}
			
			if (connID==null){
				writelen += 2;
			} else {
				pConnectionID = ubMsg.newNetByteArray(connID);
				writelen += pConnectionID.Length + 3 ;
			}
			if (2 == sockInfo.ProtocolType ||
				3 == sockInfo.ProtocolType) {
				if (sockInfo.Service==null){
					writelen += 2;
				} else {
					pService = ubMsg.newNetByteArray(sockInfo.Service);
					writelen += pService.Length + 3 ;
				}
			}
			
			ubAppServerMsg msg = new ubAppServerMsg(ubProtocolVersion,
				70, ++seqnum, writelen, writelen);
			msg.setubSrc(3);
			msg.setubRq(2);
			if (ubProtocolVersion != 108) {
				try {
					msg.appendTlvField (1, requestID) ;
					
					for (int n = 0; n < ubConstants_Fields.APPSRVCAPINFO_TYPE.Length; n++){
							msg.appendTlvField(ubConstants_Fields.APPSRVCAPINFO_TYPE[n],
							ubConstants_Fields.APPSRVCAPINFO_VALUE[n]);
					}
					
					// Append ASK capabilities if enabled
					if (clntAskCaps != 0) {
						msg.appendTlvField(10, (65536).ToString());
						msg.appendTlvField(11,
							formatAskCapabilities(clntAskCaps));
					}
					
					// Append properties to message
					propertiesToTLVBuff (msg, m_sessionProperties) ;
				}
				catch (System.Exception ae) {
					log.LogMsgln(log_dest, 1, true,
					                                "appendTlvField Exception: " + ae.Message);
					BrokerException ube = new BrokerException(7, ae.Message, ae);
					trace.print(ube, 1);
			 		throw ube ;
				}
			}
			
			buf = msg.Msgbuf;
			writelen = ubAppServerMsg.setNetString(buf, 0, "utf-8");
			writelen = ubAppServerMsg.setNetString(buf, writelen, pUsername);
			writelen = ubAppServerMsg.setNetString(buf, writelen, pPassword);
			writelen = ubAppServerMsg.setNetString(buf, writelen, pConnStr);
			writelen = ubAppServerMsg.setNetString(buf, writelen, pConnectionID);
			if (2 == sockInfo.ProtocolType ||
				3 == sockInfo.ProtocolType) {
				writelen = ubAppServerMsg.setNetString(buf, writelen, pService);
			}
			
			msg.Buflen = writelen;
			try
			{
				writeMsg(msg, true);
				
				m_tsLastAccess = System.DateTime.Now.Ticks;
				
				msg = null;
				while (msg == null)
				{
					try
					{
						msg = readMsg();
					}
					catch (System.Threading.ThreadInterruptedException ie)
					{
						log.LogMsgln(log_dest, 3, true, "Interrupted XID readMsg() IO Exception: " + ie.Message); // cvs 76.5
						throw new System.TimeoutException("Read Connection TimeOut Exception", ie);
					}
					catch(System.IO.IOException ioe)
					{
						log.LogMsgln(log_dest, 3, true, "Interrupted XID readMsg() IO Exception: " + ioe.Message);	// cvs 76.5
						throw ioe;
					}
				}
				
			}
			catch (ubMsg.MsgFormatException mfe)
			{
				log.LogMsgln(log_dest, 1, true, "XID MsgFormatException:  " + mfe.Message + ":" + mfe.Detail);
				trace.print("XID MsgFormatException:  " + mfe.Message + ":" + mfe.Detail, 1);
				return 8;
			}
			catch (IOException ioe)
			{
				log.LogMsgln(log_dest, 1, true, "XID write IOException:  " + ioe);
				throw ioe;
			}
			
			returnValue = msg.getubRsp();
			if (returnValue == 0)
			{
				int msglen = msg.Buflen;
				short len;
				if (msglen >= 5)
					len = ubMsg.getNetShort(msg.Msgbuf, 3);
				else
					len = (short) 0;
				
				int connIDoffset = len + 14;
				
				connID = (msglen > connIDoffset)?ubAppServerMsg.getNetString(msg.Msgbuf, connIDoffset):null;
				log.LogMsgln(log_dest, 5, false, "connID= " + connID);
				
				trace.print("Connection ID= " + connID,
							4);
				serverPort = 0;
				
				connAckFlags = msg.get4GLConnAckFlags() ;

				// Process message with version
				negotiateAskCapabilities(msg) ;
				
				try {
					// Read capabilities
					String str ;
					if ((str = msg.getTlvField_NoThrow((short)3001)) != null) {
						m_capabilities[(short)3001] = str ;
					}
					if ((str = msg.getTlvField_NoThrow((short)5)) != null) {
						m_capabilities[(short)5] = str ;
					}
					// * Deliver saved capabilities to properties...
					extractTLVToProperties(msg);
				}
				catch(System.Exception)
				{}
				
			}
			else
			{
				string details = null ;
				int msglen = msg.Buflen;
				short len;
				if (msglen >= 5)
					len = ubMsg.getNetShort(msg.Msgbuf, 3);
				else
					len = (short) 0;
				if (len > 0)
				{
					details = ubAppServerMsg.getNetString(msg.Msgbuf, 3);
				}
				
				String detstr = new string(("XID failure= " + returnValue + " (" +  details + ")").ToCharArray());
				log.LogMsgln(log_dest, 1, true, detstr);
				
				trace.print("XID: Unable to connect - reason= " +
						returnValue,
						1);
			}
			
			return returnValue;
		}

		/**
		 * @param Data to write to 4GLAppserver
		 */
		private bool writePacket(byte[] msgbuf, int len)
		{
			bool retval ;
			ubAppServerMsg msg = new ubAppServerMsg(ubProtocolVersion,
				70, ++seqnum, len, 0);
			msg.setubSrc(3);
			msg.setubRq(4);
			
			if (ubProtocolVersion != 108){
				try {
					msg.appendTlvField (1, m_requestID) ;

					// * Add clntask request as TLV (added to message buffer)
					addASKRequest (msg, true) ;
					
					// * Send properties when allocating -- so server
					//   can pick up parameters used in RUN statement phase.
					if (current_state == STATE_ALLOCATED)	{
						propertiesToTLVBuff (msg, m_sessionProperties) ;
					}
				}
				catch (System.Exception ae) {
					log.LogMsgln(log_dest, 1, true,
					                                "appendTlvField Exception: " + ae.Message);
					BrokerException ube = new BrokerException(7, ae.Message, ae);
					trace.print(ube, 1);
							current_state = STATE_ERROR;
							throw ube ;
				}
				
			}

            setMessageBody(msg,msgbuf,len);
			
			try
			{
				writeMsg(msg, false);
				retval = true;
				
				m_tsLastAccess = System.DateTime.Now.Ticks;
			}
			catch (IOException ioe)
			{
				log.LogMsgln(log_dest, 1, true, "WRITEDATA IOException:  " + ioe);
				trace.print("WRITE: IOException:  " + ioe,
						1);
				current_state = STATE_ERROR;
				retval = false;
			}
			catch (NetworkProtocolException ape)
			{
				log.LogMsgln(log_dest, 1, true, "WRITEDATA NetworkProtocolException:  " + ape);
				trace.print("WRITEDATA : NetworkProtocolException:  " + ape,
						1);
				current_state = STATE_ERROR;
				retval = false;
			}
			eof = false;
			return retval;
		}
		
		private bool writeLastPacket(int reason, byte[] msgbuf, int len)
		{
			bool retval;
			ubAppServerMsg msg = new ubAppServerMsg(
				ubProtocolVersion, 70, ++seqnum, len, 0);

			msg.setubSrc(3);
			msg.setubRq(5);
			
			if (ubProtocolVersion == 108) {
				// Protocol 108 carries no TLVs, so the reason travels only in the request
				// extension. It goes in bits 8–15 with the 0x20000000 bit set; for example, reason
				// 3 gives 0x20000300. Newer versions send 0x300. Only the low 8 bits of reason are
				// used.
				msg.setubRqExt(0x20000000 | ((reason & 0xFF) << 8));
			} else {
				try {
					msg.appendTlvField (1, m_requestID) ;

					// * Add clntask request as TLV (added to message buffer)
					addASKRequest (msg, false) ;
					
					// * Send properties when allocating -- so server
					//   can pick up parameters used in RUN statement phase.
					if (current_state == STATE_ALLOCATED) {
						propertiesToTLVBuff (msg, m_sessionProperties) ;
					}
				}
				catch (System.Exception ae) {
					log.LogMsgln(log_dest, 1, true,
					                                "appendTlvField Exception: " + ae.Message);
					BrokerException ube = new BrokerException(7, ae.Message, ae);
					trace.print(ube, 1);
					current_state = STATE_ERROR;
					throw ube ;
				}

				msg.setubRqExt((reason & 0xFF) << 8);
			}

			setMessageBody(msg,msgbuf,len);

			try
			{
				if (os != null)
				{
					writeMsg(msg, true);
					retval = true;
					m_tsLastAccess = System.DateTime.Now.Ticks;
				}
				else
				{
					retval = false;
				}
			}
			catch (IOException ioe)
			{
				trace.print("WRITELAST: IOException:  " + ioe,
						1);
				current_state = STATE_ERROR;
				retval = false;
			}
			catch (NetworkProtocolException ape)
			{
				log.LogMsgln(log_dest, 1, true, "WRITEDATALAST NetworkProtocolException:  " + ape);
				trace.print("WRITEDATALAST : NetworkProtocolException:  " + ape,
						1);
				current_state = STATE_ERROR;
				retval = false;
			}
			eof = false;
			return retval;
		}


        /**
        * Set the message body, compressing it when compression is enabled
        */
        private void setMessageBody(ubAppServerMsg msg, byte[] msgBuf, int length) 
        {
            int compLevel = CompressionLevel ;
            int compThreshold = CompressionThreshold ;
            bool compEnabled = CompressionEnabled ;

            // Protocol 108 carries no TLVs, so compression cannot be signalled to it.
            if (ubProtocolVersion == 108) {
                compEnabled = false ;
            }

            // Check for client compression is disabled and server supports compression.
            if (CompressionCapabilities == 2) {
                compEnabled = false ;
            }

            /* Check, fill and convert the message buffer parameters */
            if (compEnabled)
            {
                // The level is clamped to 1..9 and the threshold to 0..32767 before both go into
                // fixed-width TLVs. For example, level 12 and threshold 50000 are sent as "09" and
                // "032767".
                if (compLevel < 1)
                {
                    compLevel = 1 ;
                }
                if (compLevel > 9)
                {
                    compLevel = 9 ;
                }
                if (compThreshold < 0)
                {
                    compThreshold = 0 ;
                }
                if (compThreshold > 32767)
                {  // Limit is Short.MAX_VALUE
                    compThreshold = 32767 ;
                }
                msg.appendTlvField(3, string.Format("{0:00}",compLevel)) ;
                msg.appendTlvField(4, string.Format("{0:000000}",compThreshold)) ;
                // TLV 2 holds the original size, or 0 when the body is sent uncompressed. For
                // example, a 500-byte body with threshold 1024 is sent as is with "000000".
                if (length < compThreshold)
                {
                    // Do no compress if below threshold
                    // Mark for no compression - original size = 0
                    msg.appendTlvField(2, string.Format("{0:000000}",0)) ;
                    compEnabled = false ;
                    // Log
                    log.LogMsgln(log_dest, 3, true,
                                 "SEND-COMPRESSION: Message buffer size = " + length 
                                 + " is below minimum compression threshold " 
                                 + compThreshold) ;                        
                }
            }
                
            /* Attempt the compression if enabled and update the msg buffer parameter */
            if (compEnabled) {
                
                byte[] compressedData = null ;
                    
                // Compress and update parameters
                try {
                        compressedData = MessageCompressor.CompressBytes(msgBuf, 0, length, compLevel) ;
                }
                catch (System.Exception ze) {
                     // Compression error
                     compressedData = null ;
                     compEnabled = false ;
                     log.LogStackTrace(log_dest, 2, true, 
                                       "SEND-COMPRESSION: Compression skipped due to ZLIB compression error ", ze) ;
                }
                
                // Compressed output is used only when it is no larger than the input; otherwise
                // the original body is sent with size 0.
                if (compressedData != null && compressedData.Length <= length) {
                    // Compression successful.
                    msg.appendTlvField(2, string.Format("{0:000000}",length)) ;
                    msg.setMsgbuf(compressedData, compressedData.Length);
                    // Message length is the body plus 4.
                    msg.Msglen = compressedData.Length + 4 ; /* new message length */
                    // Optional logging of compression info
                    float gained = (100F - (float)compressedData.Length / ((float)length) * 100F) ;
                    log.LogMsgln(log_dest, 3, true,
                                 "SEND-COMPRESSION: Uncompress header = " + msg.getubhdr().Length
                                 + ";  " + length + " message bytes compressed to "
                                 + compressedData.Length + " at level " + compLevel
                                 + ", Gained: " + gained) ;                        
                }
                else
                {
                    // No compression - original method
                    msg.appendTlvField(2, string.Format("{0:000000}",0)) ;
                    msg.setMsgbuf(msgBuf, length);
                }
            } else {
                // No compression - original method
                msg.setMsgbuf(msgBuf, length);
            }

        }        

     
		private int readPacket()
		{
			
			int msgcode;
			int retlen = 0;
			int retry = 0;
			bool setRetry = false;
			bool isReadableState = true;
			
			if (eof)
			{
				is_pos = 0;
				// Zeroing Buflen leaves imsg empty once EOF is reached, so the first read() of the
				// next request finds is_pos equal to Buflen and fetches a new packet instead of
				// copying the previous reply again.
				imsg.Buflen = 0;
				return -1;
			}

            int tempRetryTimer = m_sessionProperties.GetIntProperty("PROGRESS.Session.SocketTimeout");
 			// Retrying on a read timeout is enabled either by the TCP client retry settings or by
 			// client ASK with no socket timeout. In both cases a zero socket timeout is replaced
 			// by SOTIMEOUT (3000 ms), because an unbounded read would never give ASK a chance to
 			// run.
 			if (Progress.Open4GL.Proxy.Connection.boolTcpClientRetry || Progress.Open4GL.Proxy.Connection.boolTcpClientRetryInterval )
 			{
 				if (tempRetryTimer == 0)
					m_sessionProperties.SetIntProperty("PROGRESS.Session.SocketTimeout",SOTIMEOUT);
 				setRetry = true;
 			}
 			else if(tempRetryTimer == 0 && ClientASKEnabled)
 			{
 				setRetry = true;
 				m_sessionProperties.SetIntProperty("PROGRESS.Session.SocketTimeout",SOTIMEOUT);
 			}

			imsg = null;
			while (imsg == null)
			{				
				try
				{
                   
					// The timeout is pushed to the protocol handler on every pass because the
					// retry branch below changes it between attempts.
					String sockTimeoutStr = m_sessionProperties.GetStringProperty("PROGRESS.Session.SocketTimeout");
					if (sockTimeoutStr != null)
						netProtocolHandler.setDynamicProtocolProperty("PROGRESS.Session.SocketTimeout",sockTimeoutStr);
					
					int sockTimeout = m_sessionProperties.GetIntProperty("PROGRESS.Session.SocketTimeout");
					if (("AppServerDCS" == sockInfo.Protocol || "AppServerS" == sockInfo.Protocol) && sockTimeout > 0)
						isReadableState = ((SslClientProtocol)netProtocolHandler).isReadableState(sockTimeout); //avoid blocking at SSLsocketInputStream.read()
					if (isReadableState){
						imsg = readMsg();
						if (imsg != null) retlen = imsg.Buflen;
					}
					else{
 						newAskEvent();
 						// Without retry, a timed-out read stops the request and fails at once.
 						if (!setRetry)
 						{
 							log.LogMsgln(log_dest, 5, true,
 										"readPacket() calling setStop()");
 							setStop();
							BrokerException u2 = new BrokerException(7, "Read TimeOut Exception ");
 							throw u2;
 						}
					}
				}
				catch (ubMsg.MsgFormatException mfe)
				{
					
					MessageFormatException ubce =
						new MessageFormatException(mfe);
					
					log.LogStackTrace(log_dest, 1, true, "", ubce);
					log.LogMsgln(log_dest, 1, true, mfe.Message + ":" + mfe.Detail);
					trace.print(ubce.ToString() + mfe.Message + ":" + mfe.Detail, 1);
					
					throw ubce;
				}
				catch (System.Threading.ThreadInterruptedException e)
				{
 					//if default Client ASK
 					newAskEvent();
 					if (!setRetry)
 					{
						log.LogMsgln(log_dest, 5, true, "readPacket() calling setStop()");
						setStop();
						BrokerException u2 = new BrokerException(7, "Read TimeOut Exception ", e);
 						throw u2;
 					}
				}
				catch (System.IO.IOException ioe)
				{
					BrokerSystemCommunicationsException bce =
						new BrokerSystemCommunicationsException(ioe);
					
					log.LogStackTrace(log_dest, 1, true, "", bce);
					trace.print(bce, 1);
					
					throw bce;
				}
				catch (Progress.UBroker.Util.NetworkProtocolException ape)
				{
					
					BrokerException ubse = new BrokerException(7,
						ape.Message, ape);
					
					log.LogStackTrace(log_dest, 1, true, "", ubse);
					trace.print(ubse, 1);
					
					throw ubse;
				}
				if (imsg != null)
					retry = 0;
				else if (inStream is TcpClientMsgInputStream)
				{
					// Thread.Sleep takes milliseconds, so m_retryInterval is treated as
					// milliseconds here.
					System.Threading.Thread.Sleep((int) (m_retryInterval));
					retry++;
					int timeout = m_sessionProperties.GetIntProperty("PROGRESS.Session.SocketTimeout");
					// The timeout alternates by 1000 ms between attempts. For example, 3000
					// becomes 2000, then 3000, then 2000. The updated value is written back into
					// the session properties.
					if (retry % 2 != 0)
					{
						timeout -= 1000;
					}
					else
					{
						timeout += 1000;
					}
					m_sessionProperties.SetIntProperty("PROGRESS.Session.SocketTimeout",(int)timeout);
					// A read that returns a message resets retry to 0, so the failure counts only
					// consecutive empty reads.
					if (retry == m_retryCount)
					{
						
						String repstr = "Failed " + m_retryCount + " attempts to read TcpClientMsgInputStream";
						if (!log.ignore(6))
							log.LogMsg(2, 6, true, repstr);
						IOException ex = new System.IO.IOException(repstr);
						
						BrokerSystemCommunicationsException bce = new BrokerSystemCommunicationsException(ex);
						
						log.LogStackTrace(log_dest, 1, true, "", bce);
						trace.print(bce, 1);
						
						throw bce;
					}
				}
			}
			
			msgcode = imsg.getubRq();
			switch (imsg.getubRsp())
			{
				// Only a zero response is accepted. Server-supplied properties are copied back on
				// every good packet, not just at connect time.
				case 0: 
					//* Extract properties (some may be managed by server)
					extractTLVToProperties(imsg) ;
					break;
				
				case 9: 
					stop_sent = false;
					// State is set to EOF before throwing, so deallocate() is still accepted after
					// an abnormal EOF or a no-servers reply.
					current_state = STATE_EOF;
					imsg.print( "Server returned Abnormal EOF", log_dest, 1, log);
					
					BrokerException aeofe =
						new AbnormalEOFException();
					
					log.LogStackTrace(log_dest, 1, true, "", aeofe);
					trace.print(aeofe, 1);
					
					throw aeofe;
				
				case 7: 
					stop_sent = false;
					current_state = STATE_EOF;
					imsg.print( "No available servers", log_dest, 1, log);
					
					BrokerException nase =
						new NoAvailableServersException();
					
					log.LogStackTrace(log_dest, 1, true, "", nase);
					trace.print(nase, 1);
					
					throw nase;
				
				default: 
					imsg.print( "READ error:  " + imsg.getubRsp(), log_dest, 1, log);
					throwBrokerException("read() error= " + imsg.getubRsp());
					break;
				
			}
			
			// A request code of 13 marks the final packet of the reply. The next readPacket call
			// reports end of data without touching the socket.
			eof = (msgcode == 13);
			log.LogMsgln(log_dest, 5, true, "readPacket End: eof = " + (eof?"true":"false") + " : length = " + retlen);
			is_pos = 0;
			if ((retlen == 0) && (!eof))
				imsg.print( "retlen==0 & !eof", log_dest, 5, log);
			// Returns -1 only for an empty packet that is also the last one. A last packet that
			// carries data returns its length; the following call then returns -1 through the eof
			// check at the top.
			return ((retlen == 0) && eof) ? - 1 : retlen;
			
		}
		
		private void  setStopPacket()
		{
			
			// Only one stop is written per request; read() clears stop_sent when EOF is reached.
			if (stop_sent)
				return ;
			
			// The stop message has an empty body.
			ubAppServerMsg msg = new ubAppServerMsg(ubProtocolVersion, 40, ++seqnum, 0, 0);
			msg.setubSrc(3);
			msg.setubRq(7);
			
			try
			{
				log.LogMsgln(log_dest, 5, true, "SETSTOP writeMsg()");
				writeMsg(msg, true);
				log.LogMsgln(log_dest, 5, true, "SETSTOP flush()");
				stop_sent = true;
				
				m_tsLastAccess = System.DateTime.Now.Ticks;
			}
			catch (System.IO.IOException ioe)
			{
				log.LogMsgln(log_dest, 1, true, "SETSTOP IOException:  " + ioe);
				trace.print("SETSTOP: IOException:  " + ioe,
						1);
			}
			catch (NetworkProtocolException ape)
			{
				BrokerException ubse =
					new BrokerException(7,
					ape.Message, ape);
				
				log.LogStackTrace(log_dest, 1, true, "", ubse);
				trace.print(ubse, 1);
				
				throw ubse;
			}
		}
		
        /**
        * Reads the next message from the server; ASK ping requests are answered
        * and ASK ping replies are discarded.
        */
		private ubAppServerMsg readMsg()
		{
			
			ubAppServerMsg msg = null;
			msg = null;
			while (msg == null)
			{
				msg = (ubAppServerMsg) inStream.readMsg();
				m_tsLastAccess = System.DateTime.Now.Ticks;
				// Any message received, including pings, counts as activity and restarts the
				// client ASK activity wait.
				m_ASKstate = ASKSTATE_ACTIVITY_TIMEOUT;  // back to await client ASK activity timeout
					
				// Pings arriving during a read must be answered here, or the read and the server
				// would wait on each other. Ping requests and replies are never returned to the
				// caller.
				if (msg != null && msg.getubRq() == UBRQ_ASKPING_RQ) {
					trace.print(m_sessionID + " detected ASKPing request", 4);
					
					// It is important to process ASKPING messages on the client
					//   during the execution of the read() method to avoid deadlock
					//   with the server.
					askPingPacket(UBRQ_ASKPING_RSP);
					msg = null ;
				}
				
				if (msg != null && msg.getubRq() == UBRQ_ASKPING_RSP) {
					trace.print(m_sessionID + " detected ASKPing reply", 4);
					msg = null ;
				}
			}
			return msg;
		}

		/*
		 * Writes the message and optionally flushes the output stream.
		 */
		private void writeMsg(ubAppServerMsg msg, bool flush = true) 
		{
			string protocol = netProtocolHandler.protocolName();

			/* cvs 72.2
			 * Resolve tunneling communication issues between the AppServer client and 
			 * the web server when sending data(request) to the AppServer Broker.
			 * This creates separate send and sequential read properties
			 * for an http(s) exchange.
			 */
			if (protocol == "http" || protocol == "https")
			{
				m_receiveflag = true;
				int msgcode = msg.getubRq();

				// Request 7 is the stop request built by setStopPacket. On http(s) it skips
				// writeLock so that a stop can go out while another thread is in the middle of a
				// locked write.
				if (msgcode == 7)
				{
					
					os.CCID = m_ccid;
					os.writeMsg(msg);
					
					if(flush)
					  os.flushMsg();
					return;  //send the stop request without waiting for the write lock
				}//if
			}//if

			/* Resolves the Open4GLException exception due to connection sharing */
			lock(writeLock) 
			{
				// The client context ID cached by propertiesToTLVBuff is attached to every
				// outgoing message.
				os.CCID = m_ccid;
				os.writeMsg(msg);
				
				if(flush)
				  os.flushMsg();
			} //lock

			/* cvs 72.2 */
			if(protocol == "http" || protocol == "https")
				m_receiveflag = false;

		}

		
		// Send ASK request / response
		private void askPingPacket(int rqCode) {
			ubAppServerMsg msg = new ubAppServerMsg(ubProtocolVersion,
				70, ++seqnum, 0, 0);
			string rqName ;
			switch (rqCode) {
				case UBRQ_ASKPING_RQ:  rqName = "UBRQ_ASKPING_RQ" ; break ;
				case UBRQ_ASKPING_RSP:  rqName = "UBRQ_ASKPING_RSP" ; break ;
				default:  rqName = "(rqCode=" + rqCode + ")"; break ;
			}
			msg.setubSrc(3) ;
			msg.setubRq(rqCode) ;
			
			try {
				if (rqCode == UBRQ_ASKPING_RSP)
					trace.print(m_sessionID + " sending ASKPing response", 4);
				else
					trace.print(m_sessionID + " sending ASKPing request", 4);
				log.LogMsgln(log_dest, 5, true, rqName + " writeMsg()");
				writeMsg(msg, true);
				log.LogMsgln(log_dest, 5, true, rqName + " flush()");
					
				m_tsLastAccess = System.DateTime.Now.Ticks ;
			}
			catch (System.IO.IOException ioe) {
				BrokerException ube = new BrokerException(0,
					ioe + " [" + ioe.Message + "]", ioe) ;
				
				log.LogStackTrace(log_dest, 1, true, "", ube);
				trace.print(ube, 1);
				
				throw ube ;
			}
			catch (NetworkProtocolException ape) {
				
				BrokerException ube = new BrokerException(7,
					ape + " [" + ape.Message + "]", ape) ;
				
				log.LogStackTrace(log_dest, 1, true, "", ube);
				trace.print(ube, 1);
				
				throw ube ;
			}
		}
		
		/**
		 * Checks whether the server has sent a STOP. ASK ping requests that
		 * arrive meanwhile are answered.
		 */
		private bool checkStop()
		{
			try
			{
				log.LogMsgln(log_dest, 6, true, "Checking for server STOP");

				if (inStream == null)
				{
					return false ;
				}
				
				if (inStream.available() > 0)
				{
					// This branch reads only if data is already available, so the check never
					// blocks.
					ubAppServerMsg msg = (ubAppServerMsg)inStream.readMsg() ;
					m_tsLastAccess = System.DateTime.Now.Ticks;
					m_ASKstate = ASKSTATE_ACTIVITY_TIMEOUT;  // back to await client ASK activity timeout
						
					// process whatever is contained in the data from the 4gl appserver
					if (msg.getubRq() == UBRQ_ASKPING_RQ) {
						log.LogMsgln(log_dest, 5, true,
						                      "Server sent an ASKPING request");
						trace.print(m_sessionID + " Server sent an ASKPING request", 1);
						
						askPingPacket(UBRQ_ASKPING_RSP);
						
						return false;
					}
					if (msg.getubRq() == UBRQ_ASKPING_RSP) {
						log.LogMsgln(log_dest, 5, true,
						                      "Server sent an ASKPING reply");
						trace.print(m_sessionID + " Server sent an ASKPing reply", 1);
						
						return false;
					}
					else if (msg.Msgcode == 40)
					{
						log.LogMsgln(log_dest, 5, true,
						                      "Server sent a STOP");
						trace.print("Server sent a STOP", 1);
						
						return true;
					}
				}
				else
					return false;
				
			}
			catch (ubMsg.MsgFormatException mfe)
			{
				MessageFormatException ubce =
					new MessageFormatException(mfe);
				
				log.LogStackTrace(log_dest, 1, true, "", ubce);
				log.LogMsgln(log_dest, 1, true, mfe.Message + ":" + mfe.Detail);
				trace.print(ubce, 1);
				
				throw ubce;
			}
			catch (System.IO.IOException ioe)
			{
				BrokerSystemCommunicationsException bce =
					new BrokerSystemCommunicationsException(ioe);
				
				log.LogStackTrace(log_dest, 1, true, "", bce);
				trace.print(bce, 1);
				
				throw bce;
			}
			catch (Progress.UBroker.Util.NetworkProtocolException ape)
			{
				BrokerException ubse = new BrokerException(7,
					ape.Message, ape);
				
				log.LogStackTrace(log_dest, 1, true, "", ubse);
				trace.print(ubse, 1);
				
				throw ubse;
			}
			return false;
		}

		/**
		 * @param String
		 * @return boolean
		 */
		private bool disconnectPacket(System.String requestID)
		{
			
			bool retval;
			byte[] buf;
			int writelen = 0;
			
			//* Send client charset
			writelen += "utf-8".Length + 3 ;
			writelen += 4 ;   // instead of extended -- added in fork.
			
			// The size is 12: 8 for "utf-8" (5 bytes plus 3) and 2 for each of the two null
			// strings.
			ubAppServerMsg msg = new ubAppServerMsg(ubProtocolVersion,
				20, ++seqnum, writelen, writelen);
			msg.setubSrc(3);
			msg.setubRq(6);
			
			if (ubProtocolVersion != 108){
				try {
					msg.appendTlvField (1, requestID) ;
					
					// Append properties to message
					propertiesToTLVBuff (msg, m_sessionProperties) ;
				}
				catch (System.Exception ae) {
					log.LogMsgln(log_dest, 1, true,
					                                "appendTlvField Exception: " + ae.Message);
					// A TLV failure is only logged, and the disconnect is still sent.
					BrokerException ube = new BrokerException(7, ae.Message, ae);
					trace.print(ube, 1);
				}
			}
			
			buf = msg.Msgbuf;
			writelen = ubAppServerMsg.setNetString(buf, 0, "utf-8");
			writelen = ubAppServerMsg.setNetString(buf, writelen, (String) null);   //passing ext as null
			writelen = ubAppServerMsg.setNetString(buf, writelen, (String) null);   //passing X-REQ_EXTENDED header
			msg.Buflen = writelen;
			
			
			// Send to Broker
			try
			{
				writeMsg(msg, true);
				
				m_tsLastAccess = System.DateTime.Now.Ticks;
			}
			catch (System.IO.IOException ioe)
			{
				log.LogMsgln(log_dest, 1, true, "DISCONNECT IOException:  " + ioe);
				trace.print("DISCONNECT: IOException:  " + ioe,
						1);
				return false;
			}
			catch (NetworkProtocolException ape)
			{
				log.LogMsgln(log_dest, 1, true, "DISCONNECT NetworkProtocolException:  " + ape);
				trace.print("DISCONNECT: NetworkProtocolException:  " + ape,
						1);
				return false;
			}
			
			//* Read last message while previous response buffered by current message
			msg = null;
			while (msg == null)
			{
				try
				{
					msg = readMsg();
					
					
					extractTLVToProperties(msg);
				}
				catch (ubMsg.MsgFormatException mfe)
				{
					log.LogMsgln(log_dest, 1, true, "DISCONNECT MsgFormatException:  " + mfe.Message + ":" + mfe.Detail);
					trace.print("DISCONNECT: MsgFormatException:  " + mfe.Message + ":" + mfe.Detail, 1);
					return false;
				}
				catch (System.Threading.ThreadInterruptedException ie)
				{
					log.LogMsgln(log_dest, 1, true, "DISCONNECT InterruptedIOException:  " + ie);
				}
				catch (System.IO.IOException ioe)
				{
					log.LogMsgln(log_dest, 1, true, "DISCONNECT IOException:  " + ioe);
					return false;
				}
				catch (NetworkProtocolException ape)
				{
					log.LogMsgln(log_dest, 1, true, "DISCONNECT NetworkProtocolException:  " + ape);
					trace.print("DISCONNECT: NetworkProtocolException:  " + ape,
							1);
					return false;
				}
			}
			
			// The disconnect counts as acknowledged only when the reply has message code 21.
			// connID is cleared whenever a reply is read.
			retval = (msg.Msgcode == 21);
			connID = null;
			return retval;
		}
		
		private void  disconnectSocket()
		{
            try {
                log.LogMsgln(log_dest, 5, false, "Disconnecting from the AppServer...");
                if (netProtocolHandler != null)
                {
                    try {
                        if (os != null) { os.close() ; os = null ; }
                    } catch (System.Exception) {
                    }
                    try {
                        if (inStream != null) { inStream.close() ; os = null ; }
                    } catch (System.Exception) {
                    }
                    try {
                        // Close failures are logged and swallowed, then resetConnection is called
                        // so the handler can be opened again.
                        netProtocolHandler.closeConnection(true);
                    }
                    catch (NetworkProtocolException ape)
                    {
                        BrokerException ubse = new BrokerException(7, ape + " : " + ape.Message, ape);

                        log.LogStackTrace(log_dest, 1, true, "", ubse);
                        trace.print(ubse, 3);

                        trace.print("ignoring (" + ape + ") on disconnect", 1);
                        netProtocolHandler.resetConnection();
                    }
                    catch (System.Exception e)
                    {
                        BrokerException ubse = new BrokerException(7, e + e.Message, e);

                        log.LogStackTrace(log_dest, 1, true, "", ubse);
                        trace.print(ubse, 3);

                        trace.print("ignoring (" + e + ") on disconnect", 1);
                        netProtocolHandler.resetConnection();
                    }
                }

                os = null ;
                inStream = null ;
                eof = false;
                current_state = STATE_IDLE;

			} finally {
				os = null;
				inStream = null;
				eof = false;
				current_state = STATE_IDLE;
				m_requestID = null ;
			}
		}
		
		
		/**
		 * Throws BrokerException with the given message
		 */
		private void  throwBrokerException(System.String exceptionMsg)
		{
			BrokerException ubse = new BrokerException(exceptionMsg);
			
			log.LogStackTrace(log_dest, 1, true, "", ubse);
			throw ubse;
		}
		
		
		private void  throwBrokerException(int ubrsp, System.String exceptionMsg)
		{
			BrokerException ubse = new BrokerException(ubrsp, 
				exceptionMsg + " (" + ubMsg.getubRspDesc(ubrsp) + ")");
			
			log.LogStackTrace(log_dest, 1, true, "", ubse);
			throw ubse;
		}
		
		// Negotiate capability based on result of CONNECT / CONNACK.
		private void  negotiateAskCapabilities(ubMsg msg) 
		{
			int connAskCaps ;
			int connAskVersion ;
			// Zero will be used when the TLVs are not found.
			try {
				String tlvstr = msg.getTlvField_NoThrow((short)10) ;
				connAskVersion = (tlvstr == null ? 0 : Int32.Parse(tlvstr)) ;
			}
			catch (System.Exception) {
				connAskVersion = 0 ;
			}
			// A missing or unparsable version TLV disables all ASK, whatever capabilities were
			// requested.
			if (connAskVersion == 0) {
				// It means the server does not support negotiating ASK capabilities,
				// ASK is fully disabled.
				m_negotiatedAskVersion = 0 ;
				m_negotiatedAskCaps = 0 ;
			}
			else {
				m_negotiatedAskVersion = connAskVersion ;
				// As long as the server reported a version, it should report the
				// negotiated ASK capabilities in the CONNACK on every connection attempts.
				try {
					String tlvstr = msg.getTlvField_NoThrow((short)11) ;
					connAskCaps = (tlvstr == null ? 0 : parseAskCapabilities(tlvstr)) ;
				}
				catch (System.Exception) {
					connAskCaps = 0 ;
				}
				m_negotiatedAskCaps = connAskCaps ;
				// When connected through a redirected server port the client-initiated
				// ping is not supported. Server-initiated ping remains allowed.
				if (ClientASKEnabled && serverPort != 0) {
					m_negotiatedAskCaps &= ~ASK_CAPS_ALLOWCLIENTASK ;
					trace.print(m_sessionID + " ClientASK Protocol is not supported - ClientASK disabled.",
								2) ;
				}
			}
			
		}

		// Ask communication framework utility functions:
		
		// Return the integer representation of ASK request/capabilities.
		// If caps_str is null, allowServerASK has to be assumed to comply with the backward
		// compatible behavior.
		private int parseAskCapabilities(String caps_str) {
			// Null, empty or unmatched text yields server ASK only.
			int askCaps = ASK_CAPS_ALLOWSERVERASK ; // always allowserverask by default.
			if (caps_str == null) return askCaps ;
			
			String msg = caps_str.ToUpper() ;
			
			// deny* entries override allow* entries
			if (msg.IndexOf("ALLOWSERVERASK") >= 0) askCaps |= ASK_CAPS_ALLOWSERVERASK ; 
			if (msg.IndexOf("ALLOWCLIENTASK") >= 0) askCaps |= ASK_CAPS_ALLOWCLIENTASK ;
			if (msg.IndexOf("DENYSERVERASK") >= 0) askCaps &= ~ASK_CAPS_ALLOWSERVERASK ; 
			if (msg.IndexOf("DENYCLIENTASK") >= 0) askCaps &= ~ASK_CAPS_ALLOWCLIENTASK ;
			
			return askCaps ;
		}
		
		// Returns the string representation of ASK request/capabilities.
		private String formatAskCapabilities(int caps) {
			// For example, 3 formats as "allowServerASK,allowClientASK" and 0 as
			// "denyServerASK,denyClientASK".
			String msg =
				((caps & ASK_CAPS_ALLOWSERVERASK) > 0 ? 
				 "allowServerASK" : "denyServerASK") + "," + 
			((caps & ASK_CAPS_ALLOWCLIENTASK) > 0 ? 
				"allowClientASK" : "denyClientASK") ;
			return msg ;
		}

		// Returns the string representation of ASK version.
		private String formatAskVersion(int askVer) {
			// Major is the upper 16 bits and minor the lower 16. For example, 65536 gives "1.0"
			// and 65538 gives "1.2".
			int major = (askVer >> 16) & 0xFFFF ;
			int minor = askVer & 0XFFFF ;
			return major + "." + minor ;
		}

		/**
		 * addASKRequest
		 * Adds an ASK ping request to the outgoing message if the client ASK
		 * activity timeout has been exceeded and no request was added yet
		 * for the current message sequence.
		 */
		private void addASKRequest(ubAppServerMsg msg,
				bool morePacketsToGo) {
			
			long tsCur = System.DateTime.Now.Ticks;
			long tsLst = m_tsLastAccess; /* cvs 99.1 */
			long tsElpsd= tsCur - tsLst;
			
			// At most one ASK request is added per request message sequence. The first data packet
			// may carry it and then sets m_ASKrqstACKsent. Middle and last packets are blocked by
			// the flag. The last packet (morePacketsToGo false) clears it. A single-packet
			// request, which has only the last packet, may still carry one.
			if (ClientASKEnabled && !m_ASKrqstACKsent && tsElpsd > m_clientASKActivityTimeoutTicks) {
				trace.print(m_sessionID + " ASKPING request added to message", 4);
				// * Write the response timeout value for the server
				msg.appendTlvField(12, Convert.ToString(m_clientASKResponseTimeout));
				m_ASKstate = ASKSTATE_RESPONSE_TIMEOUT;
			}

			// Morepackets are coming; don't ask again until we close the message boundary..
			m_ASKrqstACKsent = morePacketsToGo;
		}


		//* --------------------
		// This function is called when a read does not complete, to resolve whether
		// an ASK request (ping) should be sent or the connection dropped.
		private void newAskEvent() {
			
			if (ClientASKEnabled) {
				
				long tsCur = System.DateTime.Now.Ticks;
				long tsLst = m_tsLastAccess; /* cvs 99.1 */
				long tsElpsd= tsCur - tsLst;
				
				// ASKSTATE_INIT does nothing here. readMsg and checkStop move the state to
				// ACTIVITY_TIMEOUT when any message arrives.
				switch (m_ASKstate) {
					case ASKSTATE_ACTIVITY_TIMEOUT :
						// Elapsed time is measured from m_tsLastAccess, which every send and
						// receive refreshes. The ping sent by processASKActivityTimeout also
						// refreshes it, so the response timeout counts from the ping.
						if (tsElpsd > m_clientASKActivityTimeoutTicks) {
							processASKActivityTimeout() ;
						}
						break ;
					
					case ASKSTATE_RESPONSE_TIMEOUT :
						if (tsElpsd > m_clientASKResponseTimeoutTicks) {
							processASKResponseTimeout() ;
						}
						break ;
					
					// ASKSTATE_INIT do nothing
				}
			}
		}

		// Request from server has not been received within Client ASK activity timeout
		// value (when asked) - initiate Client ASK.
		private void processASKActivityTimeout() {
			trace.print(m_sessionID + " clientASKActivityTimeout has occurred - Issuing ASKPING request to the server",
			             4);
			
			log.LogMsgln(log_dest, 5, true,
			                       "No messages have been received from the " +
			                       "server within the clientASKActivityTimeout period" +
			                       " ... issuing an ASKPing request to the server.");
			m_ASKstate = ASKSTATE_RESPONSE_TIMEOUT;
			askPingPacket(UBRQ_ASKPING_RQ);
		}
		
		// ubMessage client has timed out waiting for a server response.  Disconnect from the server.
		private void processASKResponseTimeout() {
			// The socket is closed before the exception is thrown, so the caller finds the
			// instance IDLE.
			unconditionalDisconnect();
			m_ASKstate = ASKSTATE_ACTIVITY_TIMEOUT;
			
			trace.print(m_sessionID + " clientASKResponseTimeout has occurred - disconnecting from server",
						4);
			log.LogMsgln(log_dest, 5, true,
			                       "No messages were received from the server " +
			                       "within the clientASKResponseTimeout interval." + 
			                       "  The connection " + 
			                       " to the server has been terminated.");
			throwBrokerException(0,
			                    "clientASKResponseTimeout has occurred, disconnecting from server");
		}

		public void  setSessionID (String id) {
		 	m_sessionID = id ;
		}
		
		public String getCapability(short key) {
			String value = null ;
			try {
				// A missing key returns null; a value that is not a string is caught and also
				// gives null.
				value = ((string) m_capabilities[key]) ;
			}
			catch(Exception e) {
			    System.Console.WriteLine(e.Message);
			}
			
			return value ;
		}

		// Checks the specified uri for a valid protocol for negotiating ASK capabilities.
		private bool askValidateProtocolType(SocketConnectionInfoEx connInfo) {
			int protocolType = connInfo.ProtocolType ;
			String connProtocol = connInfo.Protocol ;
			BrokerException bre ;
			bool retVal = true;
			
			// Check for protocols that will not support ASK Ping.
			switch (protocolType) {
   			  case 1:
			    break;
  			  case 4:
			    break;
  			  default:
				bre = new BrokerException(7,
							JCMsg.jcMSG193, new Object [] {
									connProtocol }, true );
				trace.print(m_sessionID + " " + bre.ErrorMessage, 2);
				retVal = false ;
			    break;
			}
			return retVal ;
		}
		
		// Rejects connection information that exceeds the maximum length
		private void validateConnectionInfo(string username,
			string password, string clientInfo) {
			int msgSize = 0 ;
			
			// Calculate size of request (incoming) tokens
			if (username != null) {
				// Character counts are summed here, not encoded byte lengths.
				msgSize += username.Length ;
			}
			if (password != null) {
				msgSize += password.Length ;
			}
			if (clientInfo != null) {
				msgSize += clientInfo.Length ;
			}
			if (msgSize > conn_info_maxlength) {
				trace.print("NetworkProtocolException: Connect message size too long: exceeds " +
								conn_info_maxlength + " bytes.",
								1);
			throw new NetworkProtocolException
				("AppServer",
				 "Connection string length " + msgSize + " exceeds " + 
				 conn_info_maxlength + " bytes.");
			}
		}
		
		// Push connection properties to the TLV Buffer.
		private void propertiesToTLVBuff(ubAppServerMsg connMsg,
			IPoolProps props) {
			string prop_val ;
			short prop_type ;
			
			// * Major number
			try {
				prop_val = props.GetStringProperty(IPoolProps_Fields.LOCAL_MAJOR_VERSION);
				// A null property is sent as an empty string. The duplicate check keeps a field
				// from being added twice to the same message. Each field has its own try, so one
				// failure skips only that field.
				if (prop_val == null) prop_val = "";
				prop_type = ubConstants_Fields.APPSRVCAPINFO_TYPE[ 4 ] ;
				if (! connMsg.checkForPropertyInTLVBuf(prop_type, prop_val)) {
					connMsg.appendTlvField(prop_type, prop_val);
				}
			}
			catch (ubMsg.TlvFieldAlreadyExistsException) {
			}
			catch(Exception) {}
			
			// * Minor number
			try {
				prop_val = props.GetStringProperty(IPoolProps_Fields.LOCAL_MINOR_VERSION);
				if (prop_val == null) prop_val = "";
				prop_type = ubConstants_Fields.APPSRVCAPINFO_TYPE[ 5 ] ;
				if (! connMsg.checkForPropertyInTLVBuf(prop_type, prop_val)) {
					connMsg.appendTlvField(prop_type, prop_val);
				}
			}
			catch (ubMsg.TlvFieldAlreadyExistsException) {
			}
			catch(Exception) {}
			
			// * Maint number
			try {
				prop_val = props.GetStringProperty(IPoolProps_Fields.LOCAL_MAINT_VERSION);
				if (prop_val == null) prop_val = "";
				prop_type = ubConstants_Fields.APPSRVCAPINFO_TYPE[ 6 ] ;
				if (! connMsg.checkForPropertyInTLVBuf(prop_type, prop_val)) {
					connMsg.appendTlvField(prop_type, prop_val);
				}
			}
			catch (ubMsg.TlvFieldAlreadyExistsException) {
			}
			catch(Exception) {}
			
			// * Client type
			try {
				prop_val = props.GetStringProperty(IPoolProps_Fields.LOCAL_CLIENT_TYPE);
				if (prop_val == null) prop_val = "";
				prop_type = ubConstants_Fields.APPSRVCAPINFO_TYPE[ 8 ] ;
				if (! connMsg.checkForPropertyInTLVBuf(prop_type, prop_val)) {
					connMsg.appendTlvField(prop_type, prop_val);
				}
			}
			catch (ubMsg.TlvFieldAlreadyExistsException) {
			}
			catch(Exception) {}
			
			// * Client context ID
			try {
				prop_val = props.GetStringProperty(IPoolProps_Fields.CLIENT_CONTEXT_ID);
				if (prop_val == null) prop_val = "";
				// The context ID is cached for writeMsg, which sets it on the stream for each
				// message.
				m_ccid = prop_val; // Client context ID
				prop_type = 9 ;
				if (! connMsg.checkForPropertyInTLVBuf(prop_type, prop_val)) {
					connMsg.appendTlvField(prop_type, prop_val);
				}
			}
			catch (ubMsg.TlvFieldAlreadyExistsException) {
			}
			catch(Exception) {}
			
		}
		
			// Extract capabilities from CONNACK... AppObject and Client
		private void extractTLVToProperties (ubAppServerMsg connMsg) {
			try {
				String str ;
				if ((str = connMsg.getTlvField_NoThrow((short)2004)) != null) {
					m_sessionProperties.SetStringProperty(IPoolProps_Fields.REMOTE_MAJOR_VERSION, str) ;
				}
				if ((str = connMsg.getTlvField_NoThrow((short)2005)) != null) {
					m_sessionProperties.SetStringProperty(IPoolProps_Fields.REMOTE_MINOR_VERSION, str) ;
				}
				if ((str = connMsg.getTlvField_NoThrow((short)2006)) != null) {
					m_sessionProperties.SetStringProperty(IPoolProps_Fields.REMOTE_MAINT_VERSION, str) ;
				}
				if ((str = connMsg.getTlvField_NoThrow(ubConstants_Fields.APPSRVCAPINFO_TYPE[ 8 ])) != null) {
					m_sessionProperties.SetStringProperty(IPoolProps_Fields.REMOTE_CLIENT_TYPE, str) ;
				}
				// A server-supplied context ID replaces the session value, so later requests send
				// the server's ID.
				if ((str = connMsg.getTlvField_NoThrow((short)9)) != null) {
					m_sessionProperties.SetStringProperty(IPoolProps_Fields.CLIENT_CONTEXT_ID, str) ;
				}
			}
			catch(ubMsg.MsgFormatException){}
			catch(Exception) {}
		}
				
 		public virtual String getProtocolType() {
 			String protocol = netProtocolHandler.protocolName();
 			
 			// Returns an empty string for any protocol other than http or https.
 			if (protocol == "http" || protocol == "https")
 				return protocol;
 			
 			return "";
 		}
		public virtual void  setState(int state)
		{
			current_state = state;
		}
		
		public class InvalidStateException:BrokerException
		{
			public InvalidStateException(string action, string currentState): 
			   base(-4, JCMsg.jcMSG072, new object []{action, currentState}, true)
			{
			}
		}

		public class ClientStopException : BrokerException
		{
			public ClientStopException():
				base(-5, JCMsg.jcMSG075, (object[]) null, true)
			{ }
		}
		
		public class ServerStopException:BrokerException
		{
			public ServerStopException():
				base(-5, JCMsg.jcMSG076, (object[]) null, true)
			{ }
		}
		
		public class MessageFormatException : BrokerException
		{
			public MessageFormatException():
				base(-3, JCMsg.jcMSG095, (object[]) null, true)
			{ }
			public MessageFormatException(Exception innerException):
				base(-3, JCMsg.jcMSG095, (object[]) null, innerException, true)
			{ }
		}
		
		public class BrokerSystemCommunicationsException : BrokerException
		{
			public BrokerSystemCommunicationsException(System.Exception t):
				base(-3,
				JCMsg.jcMSG096,
				new Object [] {t.Message}, true)
			{ }
		}
		
		public class AbnormalEOFException : BrokerException
		{
			public AbnormalEOFException():
				base(-2, "AppServer returned AbnormalEOF.")
			{ }
		}
		
		public class NoAvailableServersException : BrokerException
		{
			public NoAvailableServersException():
				base(-7, "No servers available to process request")
			{ }
		}
	}
}
