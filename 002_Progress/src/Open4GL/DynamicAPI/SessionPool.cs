/*
 * Pools connected sessions to application server brokers: it hands them out, takes them back and
 * prunes them within limits read from the pool properties. SessionPool keeps two maps that all its
 * parts share: broker ID to BrokerSessionList, and session ID to the BrokerSessionList that owns
 * that session. With a direct-connect URL, or in local mode, the constructor pins a single list in
 * m_dcBroker; otherwise a PickList pulls brokers from a name server, and a list is created for
 * each broker on first use. SessionPool.reserveSession passes each request to a broker list, which
 * reuses an available session, creates and connects a new one, or waits on the base pool. Each
 * constructor also starts an IdleSessionWatchdog, which periodically removes expired sessions and
 * trims idle ones down to the configured minimums.
 */
using System;
using System.Collections;
using System.Threading;
using System.Text;
using Progress.Common.Util;
using Progress.Common.EhnLog;
using Progress.Java.Text;
using Progress.Message;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
using Progress.NameServer.Client;

namespace Progress.Open4GL.DynamicAPI
{
    public class SessionPool : ObjectPool, jcMsg
    {
        /// <summary>
        /// Pool states of a Session: INIT from creation until its connect succeeds, AVAILABLE while
        /// idle in a list, and BUSY while handed out. The busy counters change only when a session
        /// moves into or out of BUSY.
        /// </summary>
        public const int STATE_INIT = 0;
        public const int STATE_AVAILABLE = 1;
        public const int STATE_BUSY = 2;

        private const int SM_MIN_SESSIONS = 1;
        private const int SM_MAX_SESSIONS = 1;
        private const int SM_INITIAL_SESSIONS = 1;

        private const string SERVERTYPE_APPSERVER = "AS";

        private const bool REFRESH_LIST = true;
        private const bool NO_REFRESH_LIST = false;
        private const bool RESERVE_SESSION = false;
        private const bool CREATE_SESSION = true;

        /// <summary>
        /// Session models read from PROGRESS.Session.SessionModel. LOCAL pins the pool to one
        /// broker and fixes min, max and initial sessions at 1. MULTIPLEX spreads sessions over the
        /// brokers the name server returns, and it is the only mode in which the first createPool
        /// passes the pool to properties.AddReference.
        /// </summary>
        private const int SESSION_MODE_LOCAL = 0;
        private const int SESSION_MODE_MULTIPLEX = 1;

        /// <summary>
        /// Levels passed to ifLoggingSessionPool. Basic watchdog and expiry messages use level 2;
        /// the detailed trace uses level 4.
        /// </summary>
        private const int LOG4GL_LEVEL_BASIC = 2;
        private const int LOG4GL_LEVEL_EXTENDED = 4;

        private const int SUBSYSTEM_ID_WSA = 0;
        private const int SUBSYSTEM_ID_O4GL = 2;

        /// <summary>
        /// Log entry masks, each paired with its bit index: 16 is bit 4, 32 is bit 5 and 128 is bit
        /// 7. initializeLogging copies them into the instance only for the O4gl log context; any
        /// other context gets zero masks and indexes.
        /// </summary>
        private const long LOG4GL_GENERAL = 4L;
        private const long LOG4GL_SESSION_MGR = 16L;
        private const int LOG4GL_SESSION_MGR_INDEX = 4;
        private const long LOG4GL_SESSION_REFCNT = 32L;
        private const int LOG4GL_SESSION_REFCNT_INDEX = 5;
        private const long LOG4GL_WATCHDOG = 128L;
        private const int LOG4GL_WATCHDOG_INDEX = 7;

        /// <summary>
        /// Base of the pool's exceptions. The detail string is passed as the single argument of the
        /// "SessionPool : %s" message, so callers can catch this type to handle every pool failure
        /// at once.
        /// </summary>
        public class SessionPoolException : Open4GLException
        {
            /// <summary>
            /// Reads message argument 0, which the detail constructors set to their detail string.
            /// </summary>
            public virtual string Detail
            {
                get
                {						// detail message
                    return (string) getArgument(0);
                }
                
            }
            public SessionPoolException():base()
            {
            }
            public SessionPoolException(string detail):base("SessionPool : %s", new Object[]{detail})
            {
            }
            public SessionPoolException(string detail, System.Exception innerException):base("SessionPool : %s", new Object[]{detail}, innerException)
            {
            }
        }
        /// <summary>
        /// Thrown when a session ID is missing from the table being searched. The detail is
        /// wrapped, so ID abc becomes SessionNotFound[abc].
        /// </summary>
        public class SessionNotFoundException:SessionPoolException
        {
            public SessionNotFoundException(string detail):base("SessionNotFound[" + detail + "]")
            {
            }
        }
        /// <summary>
        /// Signals that no session could be reserved or removed. SessionPool.reserveSession catches
        /// it to fail over to another broker, and the watchdog catches it to end its trimming loop
        /// quietly.
        /// </summary>
        public class NoAvailableSessionsException:SessionPoolException
        {
            public NoAvailableSessionsException():base()
            {
            }
            public NoAvailableSessionsException(string detail):base("NoAvailableSessions[" + detail + "]")
            {
            }
            public NoAvailableSessionsException(string detail, System.Exception innerException):base("NoAvailableSessions[" + detail + "]", innerException)
            {
            }
        }
        /// <summary>
        /// Wraps its detail as InvalidProperties[detail], in the same form as the other pool
        /// exceptions.
        /// </summary>
        public class InvalidPropertiesException:SessionPoolException
        {
            public InvalidPropertiesException():base()
            {
            }
            public InvalidPropertiesException(string detail):base("InvalidProperties[" + detail + "]")
            {
            }
        }

    /// <summary>
    /// Ordered queue of brokers for one service, fetched from a name server whose host, port,
    /// service and scheme come from the pool URL. Each nextBroker call consumes the head entry, so
    /// successive reservations walk the brokers in the order the name server returned them. A new
    /// lookup happens only when the list runs dry and the caller allows it.
    /// </summary>
    private class PickList
    {
        private void  InitBlock(SessionPool enclosingInstance)
        {
            this.enclosingInstance = enclosingInstance;
        }
        public SessionPool Enclosing_Instance
        {
            get
            {
                return enclosingInstance;
            }
            
        }
        /// <summary>
        /// Pool whose properties supply the name server client settings and whose logger receives
        /// this list's trace.
        /// </summary>
        private SessionPool enclosingInstance;
        
        private string m_url;
        private string m_serviceName;
        private string m_protocol;
        private NameServerClient m_nsClient;
        private ArrayList m_brokerInfo;
        /// <summary>
        /// Stamp of the last fetch, taken at construction and on each refill in nextBroker. It is
        /// DateTime ticks shifted by a fixed offset and divided by 10000, so it counts
        /// milliseconds.
        /// </summary>
        private long m_tsPickList;

        /// <summary>
        /// Parses the URL for service and scheme and opens the name server client. A
        /// UriFormatException from any of these steps becomes BadURLException. The broker list
        /// starts empty, so the first nextBroker(true) triggers the lookup.
        /// </summary>
        public PickList(SessionPool enclosingInstance, string url)
        {
            InitBlock(enclosingInstance);

            m_url = url;
            try
			{
                m_serviceName = new ValriviaURLParser(url).Service;
                m_protocol = new ValriviaURLParser(url).Scheme;
                m_nsClient = createNameServerClient(url);
            }
            catch (System.UriFormatException murle)
            {
                throw new BadURLException(url, murle);
            }
            m_brokerInfo = new ArrayList();
            m_tsPickList = (DateTime.Now.Ticks - 621355968000000000)/10000;
        }
        public virtual int size()
        {
            int size = (m_brokerInfo == null) ? 0 : m_brokerInfo.Count;
		    return size;
		}
        public virtual bool isEmpty()
        {
            bool empty = (m_brokerInfo == null) || (m_brokerInfo.Count == 0);
		    return empty;
        }
        /// <summary>
        /// Returns and removes the head broker, or returns null when the list is still empty after
        /// the optional refill. Example: list [A, B] gives A, then B; the third call performs a new
        /// lookup when fRefreshIfEmpty is true and returns null when it is false. The lock on the
        /// pick list keeps two callers from getting the same entry.
        /// </summary>
        public virtual NameServerClient.Broker nextBroker(bool fRefreshIfEmpty)
        {
			lock (this)
			{
				NameServerClient.Broker nextBroker = null;

                if ((isEmpty()) & fRefreshIfEmpty)
                {
                    // Replaces the whole list with the new lookup result. A ConnectException from
                    // the name server propagates to the caller of nextBroker.
                    m_brokerInfo = nsLookupService(m_serviceName);
                    m_tsPickList = (DateTime.Now.Ticks - 621355968000000000)/10000;
                    enumerate("fetched new picklist");
                }

                if (isEmpty())
                    nextBroker = null;
                else 
                {
                    nextBroker = (NameServerClient.Broker)m_brokerInfo[0];
                    m_brokerInfo.RemoveAt(0);
                }

                return nextBroker;
			}
		}
        /// <summary>
        /// Unconditional refill. The failover path in SessionPool.reserveSession calls it before
        /// dropping the broker that just failed.
        /// </summary>
        public virtual void refresh()
        {
			lock (this)
			{
				m_brokerInfo = nsLookupService(m_serviceName);
			}
		}
        /// <summary>
        /// Removes by ArrayList equality. Removing a broker that is not in the list, such as one
        /// already popped by nextBroker, leaves the list unchanged.
        /// </summary>
        public virtual void removeBroker(NameServerClient.Broker broker)
        {
			lock (this)
			{
				m_brokerInfo.Remove(broker);
			}
		}
        public virtual string getProtocol()
        {
			return m_protocol;
	    }
	    
	    /// <summary>
	    /// Builds the client from the URL's host and port, using the pool's NsClient port range,
	    /// retry count and retry interval. A ConnectException is logged at the extended level and
	    /// rethrown, so the PickList constructor fails with it.
	    /// </summary>
	    private NameServerClient createNameServerClient(string url)
	    {
			NameServerClient nsClient = null;

            ValriviaURLParser srvURL = new ValriviaURLParser(url);

			int minPort 			= Enclosing_Instance.nsClientMinPort();
			int maxPort 			= Enclosing_Instance.nsClientMaxPort();
			int retryInterval 		= Enclosing_Instance.nsClientRetryInterval();
			int retryCount 			= Enclosing_Instance.nsClientRetry();

			try {
				nsClient = new NameServerClient(srvURL.Host, 
				                                srvURL.Port,
                                                SERVERTYPE_APPSERVER,
                                                minPort, maxPort,
				                         	    retryCount, retryInterval);
			} catch(ConnectException nse) {
                if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) &&
                    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
                {
                	Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + " error accessing to " + url + " : " + nse);
				}
				throw nse;
			}
			return nsClient;
	    }
	    
	    /// <summary>
	    /// Queries the name server for the service, passing NsClientPicklistSize as the size
	    /// argument, and keeps the returned brokers in their original order. A ConnectException is
	    /// logged and rethrown.
	    /// </summary>
	    private ArrayList nsLookupService(string serviceName)
	    {
			ArrayList brokerList;
			NameServerClient.Broker[] brkers;
			try
			{
				brkers = m_nsClient.getBrokerList(serviceName, 
				                                Enclosing_Instance.nsClientPickListSize());
                brokerList = arrayToVector(brkers);
			}
			catch (ConnectException nse)
			{
				brkers = null;
                if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
                    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + " error looking up " + serviceName + " : " + nse);
				}
				throw nse;
			}
			
			return brokerList;

		}
        /// <summary>
        /// Copies the brokers element by element into an ArrayList, because the pick list later
        /// shrinks with RemoveAt and Remove, which a fixed array does not support.
        /// </summary>
        private ArrayList arrayToVector(object[] obj)
        {
            ArrayList v = new ArrayList();

            for (int i = 0; i < obj.Length; i++)
                v.Add(obj[i]);

            return v;
        }
        /// <summary>
        /// Logs the size of the pick list, then one line per broker with a six-digit index such as
        /// [000000]. It writes only when extended session manager logging is on.
        /// </summary>
        private void enumerate(string msg)
        {
			lock(this)
			{
                if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
                    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
                {
	                Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + " PickList (size= " + 
					m_brokerInfo.Count + " ) : " + msg);

					for(int i=0; i < m_brokerInfo.Count; i++)
					{
		                Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
						Enclosing_Instance.m_poolName +
						" [" + SessionPool.fmt6.FormatLong(i) + 
						"] : " + m_brokerInfo[i].ToString());
					}
				}
			}
	    }
    }

    /// <summary>
    /// Holds the sessions connected to one broker URL, keyed by session ID, together with this
    /// list's own busy and peak-busy counters. It creates, connects, reserves and removes sessions,
    /// and writes each new session ID into the pool's m_brokerBySessionID as well, so both maps
    /// must always change together. Most public methods lock on the list and update
    /// m_tsLastAccessed.
    /// </summary>
    private class BrokerSessionList
    {
        private void  InitBlock(SessionPool enclosingInstance)
        {
            this.enclosingInstance = enclosingInstance;
        }
        public SessionPool Enclosing_Instance
        {
            get
            {
                return enclosingInstance;
            }
            
        }
        private SessionPool enclosingInstance;
        
        private string m_brokerID; 	// Broker UUID
        private string m_url;
        /// <summary>
        /// Session ID to Session for this broker only. The pool-wide session map points back at
        /// this list for the same IDs.
        /// </summary>
        private Hashtable m_sessionList;
        private long m_tsCreated;
        private long m_tsLastAccessed;
        private int m_numBusy;	// number of sessions in use in the system this session pool knows about
        private int m_maxBusy;	// max number of sessions in use since last reset

        /// <summary>
        /// Starts empty with both counters at zero. Sessions enter the list only through
        /// newSession.
        /// </summary>
        public BrokerSessionList(SessionPool enclosingInstance, string brokerID, string url, IAppLogger log)
        {
            InitBlock(enclosingInstance);
            m_brokerID = brokerID;
            m_url = url;
            m_sessionList = new Hashtable();
            m_tsCreated = (DateTime.Now.Ticks - 621355968000000000)/10000;
            m_numBusy = 0;
            m_maxBusy = 0;
        }
        /// <summary>
        /// Called by SessionPool.findSession. Any session returned is already marked BUSY and
        /// counted by this list.
        /// </summary>
        public virtual object findAvailableObject()
        {
            return findSession();
        }
        /// <summary>
        /// Decrements this list's busy count only when the session is BUSY, so a second call for
        /// the same session does not decrement again. SessionPool.makeObjectAvailable calls this
        /// before it sets the state itself, which is why both its counter and this one drop.
        /// </summary>
        public virtual void makeObjectAvailable(object obj)
        {
			Session session = (Session) obj;
			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
			{
				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				Enclosing_Instance.m_poolName + "[" +
				m_url + "] " +
				" : makeObjectAvailable(" + session.SessionID + ")");
			}
			if (session.PoolState == STATE_BUSY)
				m_numBusy--;
			session.PoolState = STATE_AVAILABLE;
		}
        /// <summary>
        /// Updates the access stamp, then looks the session up. An unknown ID raises
        /// SessionNotFoundException through getBySessionID.
        /// </summary>
        public virtual Session getSession(string sessionID)
        {
			lock(this)
			{
				m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
				
				Session session = getBySessionID(sessionID);
				return session;
			}
	    }
        /// <summary>
        /// Disconnects one idle session for the watchdog path. findSession marks the session BUSY
        /// and increments m_numBusy, and deleteSessionFromList decrements it again because the
        /// state is BUSY, so the counter ends where it started; only the peak may rise by one.
        /// </summary>
        public virtual void removeAvailableSession()
        {
			Session session;
			
			m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
			
			lock(this)
			{
				// With no AVAILABLE session the caller gets NoAvailableSessionsException. The
				// watchdog uses this to stop its removal loop.
				if ((session = findSession())==null)
				{
					if (session == null)
						throw new NoAvailableSessionsException("unable to find available session");
				}
                else
                {
					// The reference is dropped before the session leaves both maps. Errors from
					// deleteReference are logged and swallowed, so the removal always completes.
					deleteSessionReference(session);
					deleteSessionFromList(session);
				
					if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
					    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
					{
						Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
						Enclosing_Instance.m_poolName + "[" +
						m_url + "] " +
						" : removed(" + session.SessionID + ")");
					}
				}
			}
		}
        /// <summary>
        /// Handles three cases. When fCreateNewSession is true, it creates a session if the list is
        /// below maxSessions and otherwise throws "session pool full". When it is false, it first
        /// reuses an AVAILABLE session and returns it at once, and otherwise creates one if there
        /// is room. If neither produced a session, the call waits on the base pool's reserve for
        /// requestWaitTimeout. Only a newly created session goes on to connect.
        /// </summary>
        public virtual Session reserveSession(bool fCreateNewSession)
        {
			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,
			    Enclosing_Instance.m_mgmtLogIndex))
			{
				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				Enclosing_Instance.m_poolName + "[" + m_url + "]" +
				" reserveSession(" + fCreateNewSession.ToString() + ")");
			}
			
			m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
			
			Session session;
			lock(this)
			{
				if (fCreateNewSession)
				{
					if (size() < Enclosing_Instance.maxSessions())
					{
						session = newSession();
					}
                    else
                    {
						if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
						    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
						{
							Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
							Enclosing_Instance.m_poolName + "[" + m_url + "]" +
							" : reserveSession() : FULL on create");
						}
						
						throw new NoAvailableSessionsException("session pool full");
					}
				}
                else if ((session = findSession())==null)
				{
					if (size() < Enclosing_Instance.maxSessions())
					{
						session = newSession();
					}
				}
                else
                {
					if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
					    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
					{
						Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
						Enclosing_Instance.m_poolName + "[" + m_url + "]" +
						" : reserved(" + session.SessionID + ")");
					}
					
					return session;
				}
			}
			
			// Reached only when no session was free and the list is at maxSessions. A null result
			// from the base pool's reserve becomes NoAvailableSessionsException.
			if (session == null) // no sessions available, wait for one to become available
			{
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + 
					"[" + m_url + "]" +
					" : maximum sessions already started ... waiting at most " +
					Enclosing_Instance.requestWaitTimeout() + 
					" secs for one to become available");
				}
				
				
				session = (Session) Enclosing_Instance.reserve(Enclosing_Instance.requestWaitTimeout());
				
				if (session == null)
					throw new NoAvailableSessionsException("unable to get session after waiting " +
							Enclosing_Instance.requestWaitTimeout() + " seconds, or cancelled.");
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" +
					m_url + "]" +
					" : got session " + session.SessionID + " after waiting");
				}
				
				return session;
			}
			
			// connect session
			try
			{
				// Connects using the pool's request ID, credentials and client info. The reference
				// and the switch to BUSY come only after connect returns, so a session that never
				// connected stays INIT and holds no reference.
				int startMode = 1;
				session.connect(Enclosing_Instance.m_requestID, 
							m_url, 
							Enclosing_Instance.m_userId,
							Enclosing_Instance.m_password, 
							Enclosing_Instance.m_clientInfo, 
							startMode);
				addSessionReference(session);
				
				session.PoolState = STATE_BUSY;
				// Counts the new session as busy and raises the peak when needed. The watchdog
				// reads the peak later to decide how many idle sessions to keep.
				lock(this) { m_numBusy++; if (m_numBusy > m_maxBusy) m_maxBusy = m_numBusy; }
			}
			catch (ConnectException ce)
			{
				deleteSessionFromList(session);
				NoAvailableSessionsException ue = new NoAvailableSessionsException(ce.Message,ce);
				if (ce.ProcReturnString != null)
				{
					ue.ProcReturnString = ce.ProcReturnString;
				}
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" + m_url + "]" +
					" : reserveSession() connect failed " + ue);
				}
				
				throw ue;
			}
			catch (SystemErrorException sse)
			{
				deleteSessionFromList(session);
				NoAvailableSessionsException ue = new NoAvailableSessionsException(sse.Message,sse);
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" +
					m_url + "]" +
					" : reserveSession() connect failed " + ue);
				}
				
				throw ue;
			}
			
			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
			{
				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				Enclosing_Instance.m_poolName + "[" +
				m_url + "]" +
				" : reserved(" + session.SessionID + ")");
			}
			
			return session;
		}
        /// <summary>
        /// Passes the session to the base pool's release and returns it. An unknown ID raises
        /// SessionNotFoundException before release is called.
        /// </summary>
        public virtual Session releaseSession(string sessionID)
        {
			lock(this)
			{
				m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
				
	            if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
	                Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
	            {
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" + m_url + "]" +
					" : releaseSession(" + sessionID + ")");
	            }
	            
				Session session = getBySessionID(sessionID);
				
				Enclosing_Instance.release(session);
				
				return session;
			}
	    }
        /// <summary>
        /// Drops the session's reference, then removes the session from this list and from the
        /// pool's session map. An unknown ID throws before anything changes.
        /// </summary>
        public virtual void removeSession(string sessionID)
        {
			lock(this)
			{
				m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,
				    Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" + m_url + "]" +
					" : removeSession(" + sessionID + ")");
				}
				
				Session session = getBySessionID(sessionID);
        
				deleteSessionReference(session);
				deleteSessionFromList(session);
			}
		}
        /// <summary>
        /// SessionPool.removeAll calls this for each broker list when the pool's last reference is
        /// deleted.
        /// </summary>
        public virtual void release()
        {
			lock(this)
			{
				m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,
				    Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" + m_url + "]" +
					" : release()");
				}
				
				removeAll();
			}
		}
        /// <summary>
        /// Unlike release, this stops, shuts down and disposes every session that has got past
        /// INIT.
        /// </summary>
        public virtual void shutdown()
        {
			lock(this)
			{
				m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,
				    Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" + m_url + "]" +
					" : shutdown()");
				}
				
				shutdownAll();
			}
		}
        /// <summary>
        /// Sends a stop to every BUSY session. Sessions stay in the list and keep their state.
        /// </summary>
        public virtual void cancelAllRequests()
        {
			lock(this)
			{
				m_tsLastAccessed = (DateTime.Now.Ticks - 621355968000000000)/10000;
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,
				    Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + "[" + m_url + "]" +
					" : cancelAllRequests()");
				}
				
				cancelAll();
			}
		}
        public virtual int size()
        {
			int size = (m_sessionList == null) ? 0 : m_sessionList.Count;
			return size;
		}
        public virtual bool isEmpty()
        {
            bool empty = (m_sessionList == null) || (m_sessionList.Count == 0);
		    return empty;
        }
        public override string ToString()
        {
			String str = Enclosing_Instance.m_poolName + "[" + 
					m_url + "]";
            return str;
        }
        public virtual int maxBusy()
        {
			return m_maxBusy;
		}
        /// <summary>
        /// Returns the peak since the previous reset and sets it to zero, so each watchdog interval
        /// measures its own peak.
        /// </summary>
        public virtual int resetMaxBusy()
        {
			int result = m_maxBusy;
			m_maxBusy = 0;
			return result;
		}
        /// <summary>
        /// Counts only sessions in state AVAILABLE; INIT and BUSY sessions are excluded.
        /// </summary>
        public virtual int availableSessions()
        {
			lock(this)
			{
				Session session = null;
				int result = 0;
				IEnumerator sessionSet = m_sessionList.Values.GetEnumerator();
				
				while (sessionSet.MoveNext())
				{
					session = (Session) (sessionSet.Current);
					if (session.PoolState == STATE_AVAILABLE)
					{
						result++;
					}
				}
				return result;
			}
		}
	   
        /// <summary>
        /// Returns the first AVAILABLE session in Hashtable order and claims it inside the lock, by
        /// setting BUSY and raising the busy count and peak. Two threads therefore cannot claim the
        /// same session. Returns null when every session is INIT or BUSY.
        /// </summary>
        private Session findSession()
        {
			lock(this)
			{
				Session session = null;
				IEnumerator sessionSet = m_sessionList.Values.GetEnumerator();
		
				while (sessionSet.MoveNext())
				{
					session = (Session) (sessionSet.Current);
					if (session.PoolState == STATE_AVAILABLE)
					{
						m_numBusy++;
                        if (m_numBusy > m_maxBusy) m_maxBusy = m_numBusy;
						session.PoolState = STATE_BUSY;
						if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
						    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
						{
							Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
							Enclosing_Instance.m_poolName + "[" + m_url + "]" +
							" : findSession() = " + session);
						}
						
						return session;
					}
				}
				
				return null;
			}
		}   
        /// <summary>
        /// Creates the Session with this list's URL and the pool properties, starts it in INIT, and
        /// registers it in both maps before any connect attempt. The reserve path removes it again
        /// if connect fails.
        /// </summary>
        private Session newSession()
        {
			Session session;

			session = new Session(m_url, Enclosing_Instance.m_log, Enclosing_Instance.Properties);

			session.PoolState = STATE_INIT;
			
			string sessionID = session.SessionID;
			
			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
			{
				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				Enclosing_Instance.m_poolName + "[" + m_url + "]" +
				" : newSession() = " + sessionID);
			}
			
			addSessionToList(session);
			
			return session;
		}
        /// <summary>
        /// Writes the ID into this list and into the pool-wide map, pointing at this list.
        /// SessionPool.size counts that pool-wide map, so a session that is still connecting
        /// already counts there.
        /// </summary>
        private void addSessionToList(Session session)
        {
			string sessionID = session.SessionID;
	
			lock(this)
			{
				SupportClass.PutElement(m_sessionList, sessionID, session);
				SupportClass.PutElement(Enclosing_Instance.m_brokerBySessionID, sessionID, this);
			}
		}
        /// <summary>
        /// Decrements the busy count only for BUSY sessions, so removing INIT or AVAILABLE sessions
        /// leaves the count alone. The session's state itself is not changed here.
        /// </summary>
        private void deleteSessionFromList(Session session)
        {
			lock(this)
			{
				if (session.PoolState == STATE_BUSY)
					m_numBusy--;
				m_sessionList.Remove(session.SessionID);
				Enclosing_Instance.m_brokerBySessionID.Remove(session.SessionID);
			}
		}
        /// <summary>
        /// Deletes references only for sessions past INIT, because a reference is added only after
        /// a successful connect; then it clears this list. The pool-wide session map is cleared by
        /// SessionPool.removeAll, this method's caller.
        /// </summary>
        private void removeAll()
        {
			Session session;
	
			IEnumerator sessionSet = m_sessionList.Values.GetEnumerator();
			while (sessionSet.MoveNext())
			{
				session = (Session) sessionSet.Current;
				if (session.PoolState != STATE_INIT)
					deleteSessionReference(session);
			}
			m_sessionList.Clear();

			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
			{
				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				Enclosing_Instance.m_poolName + 
				" : removeAll() : removed all sessions from List");
			}
		}
        /// <summary>
        /// Iterates over a clone because shutdownSession removes each session from m_sessionList,
        /// and changing a Hashtable while enumerating it makes the enumerator throw. INIT sessions
        /// are not shut down; the final Clear drops them from this list only.
        /// </summary>
        private void shutdownAll()
        {
			Session session;
	
			Hashtable tmpSessionList = (Hashtable) m_sessionList.Clone();
			IEnumerator sessionSet = tmpSessionList.Values.GetEnumerator();
			
			while (sessionSet.MoveNext())
			{
				session = (Session) sessionSet.Current;
				if (session.PoolState != STATE_INIT)
					shutdownSession(session);
			}
			m_sessionList.Clear();

			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
			{
                Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				Enclosing_Instance.m_poolName + 
				" : shutdownAll() : removed all sessions from List");
			}
		}
        /// <summary>
        /// Enumerates the live table directly, since cancelSession only calls setStop and never
        /// changes the table.
        /// </summary>
        private void cancelAll()
        {
			Session session;
	
			IEnumerator sessionSet = m_sessionList.Values.GetEnumerator();

			while (sessionSet.MoveNext())
			{
				session = (Session) sessionSet.Current;
				if (session.PoolState == STATE_BUSY)
					cancelSession(session);
			}
		}
        /// <summary>
        /// A missing ID is logged and reported as SessionNotFoundException rather than returned as
        /// null, so callers can use the result directly.
        /// </summary>
        private Session getBySessionID(string sessionID)
        {
			if(!m_sessionList.ContainsKey(sessionID))
			{
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,
				    Enclosing_Instance.m_mgmtLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + " : getBySessionID(" + sessionID + ") error");
				}
				
				throw new SessionNotFoundException(sessionID);
			}
			Session session = ((Session)m_sessionList[sessionID]);
			return session;
		}
        /// <summary>
        /// Adds one reference to the session once it has connected, logged under the
        /// reference-count category. deleteSessionReference gives that reference up when the
        /// session is removed.
        /// </summary>
        private void addSessionReference(Session session)
        {
			string sessionID = session.SessionID;
			
			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_refcntLogEntries,
			    Enclosing_Instance.m_refcntLogIndex))
			{
				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				Enclosing_Instance.m_poolName + " : addReference() to " + sessionID);
			}
			
			session.addReference();
		}
        /// <summary>
        /// Any exception from deleteReference is logged through logWriteMessage and swallowed, so
        /// bulk removal carries on past a failing session.
        /// </summary>
        private void deleteSessionReference(Session session)
        {
			try 
			{
    			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_refcntLogEntries,
				    Enclosing_Instance.m_refcntLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + 
					" : deleteReference() to " + session.SessionID);
				}
				
				session.deleteReference();
			}
			catch (System.Exception e)
			{
				Enclosing_Instance.m_log.logWriteMessage(2, 1, "---", "---",
				Enclosing_Instance.m_poolName + 
				" : error deleting session reference = " + session,
				e);
			}
		}
        /// <summary>
        /// Removes the session from both maps first, then stops, shuts down and disposes it. An
        /// exception at any step is logged and ends the work for that session only.
        /// </summary>
        private void shutdownSession(Session session)
        {
			try 
			{
    			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_refcntLogEntries,
				    Enclosing_Instance.m_refcntLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + 
					" : shutdownSession() to " + session.SessionID);
				}
				
				deleteSessionFromList(session);
				
				session.setStop();
				session.shutdown();
				session.Dispose();
			}
			catch (System.Exception e)
			{
				Enclosing_Instance.m_log.logWriteMessage(2, 1, "---", "---",
				Enclosing_Instance.m_poolName + 
				" : shutdownSession error= " + session,
				e);
			}
		}
        /// <summary>
        /// Only asks the session to stop. Failures are logged and swallowed, so cancelAll still
        /// reaches the remaining sessions.
        /// </summary>
        private void cancelSession(Session session)
        {
			try 
			{
    			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_refcntLogEntries,
				    Enclosing_Instance.m_refcntLogIndex))
				{
					Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
					Enclosing_Instance.m_poolName + 
					" : cancelSession() to " + session.SessionID);
				}
				
				session.setStop();
			}
			catch (System.Exception e)
			{
				Enclosing_Instance.m_log.logWriteMessage(2, 1, "---", "---",
				Enclosing_Instance.m_poolName + 
				" : cancelSession error= " + session,
				e);
			}
		}
        /// <summary>
        /// Logs the list size and then each session ID with a six-digit index, in Hashtable order.
        /// </summary>
        public void enumerate(string msg)
        {
			lock(this)
			{
			    if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			        Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_mgmtLogEntries,Enclosing_Instance.m_mgmtLogIndex))
			    {
				    Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
				    Enclosing_Instance.m_poolName + "[" +
				    m_url + "]" +
				    " BrokerSessionList (size= " + 
				    m_sessionList.Count + " ) : " + msg);

                    int i = 0;
                    IEnumerator it = m_sessionList.Keys.GetEnumerator();
                    while (it.MoveNext())
				    {
                        string str = (string) it.Current;
                		Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
						Enclosing_Instance.m_poolName + "[" + 
				        m_url + "] " +
				        "[" + fmt6.FormatLong(i) + 
						"] : " + str);
						i++;
				    }
                }
			}
	    }
    }

    /// <summary>
    /// Periodic job that expires old sessions and disconnects idle ones beyond what the last
    /// interval needed. Its constructor starts the timer only when IdleConnectionTimeout is above
    /// zero; otherwise there is no timer and stop does nothing.
    /// </summary>
    private class IdleSessionWatchdog : IWatchable
    {
        private void  InitBlock(SessionPool enclosingInstance)
        {
            this.enclosingInstance = enclosingInstance;
        }
        public SessionPool Enclosing_Instance
        {
            get
            {
                return enclosingInstance;
            }
            
        }
        private SessionPool enclosingInstance;
        
        public IdleSessionWatchdog(SessionPool enclosingInstance)
        {
            InitBlock(enclosingInstance);
            startWatchDog();
        }

        /// <summary>
        /// Keeps max(peak busy since the last event, MinConnections, MinIdleConnections) sessions
        /// and tries to remove the rest one at a time. Example: 10 sessions, peak busy 3,
        /// MinConnections 2 and MinIdleConnections 4 give diff = 10 - max(3, 4) = 6 removals.
        /// Removal stops at the first pool or Open4GL exception, and the number actually removed is
        /// logged.
        /// </summary>
        public virtual void watchEvent()
        {
			int rc, busyTime, cnt, minSessionBound, diff;
			int nDisconnect = 0;
			
			// remove expired sessions
			Enclosing_Instance.removeExpiredSessions();
			
			lock(this)
			{
				// resetMaxBusy both reads and clears the peaks, so the next event sees only the
				// busy load of the interval that follows.
				busyTime 		= Enclosing_Instance.resetMaxBusy();
				cnt 			= Enclosing_Instance.size();
				minSessionBound = Math.Max(Enclosing_Instance.minSessions(),Enclosing_Instance.minIdleSessions());
				diff 			= cnt-Math.Max(busyTime,minSessionBound);
			}
			if (diff > 0)
			{
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
				    Enclosing_Instance.m_log.ifLogBasic(Enclosing_Instance.m_watchdogLogEntries,Enclosing_Instance.m_watchdogLogIndex))
				{
       				Enclosing_Instance.m_log.logBasic(Enclosing_Instance.m_subsystemID,
       				Enclosing_Instance.m_poolName + 
       				" Attempting to disconnect " + diff +
       				" sessions");
				}
				
    			if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_watchdogLogEntries,Enclosing_Instance.m_watchdogLogIndex))
				{
       				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
       				Enclosing_Instance.m_poolName + 
       				" Currently connected= " + cnt + 
       				" ... Max busy in interval= " + busyTime);
       			}
				
				try 
				{
					for (rc = 0; rc < diff; ++rc)
					{
						Enclosing_Instance.removeAvailableSession();
						++nDisconnect;
					}
				} 
                catch (NoAvailableSessionsException)
                {
					if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
					    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_watchdogLogEntries,Enclosing_Instance.m_watchdogLogIndex))
					{
	       				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
	       				Enclosing_Instance.m_poolName + 
	       				" Not enough idle connections to disconnect");
	       			}
				} 
                catch (SessionPoolException spe)
                {
					if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
					    Enclosing_Instance.m_log.ifLogBasic(Enclosing_Instance.m_watchdogLogEntries,Enclosing_Instance.m_watchdogLogIndex))
					{
	       				Enclosing_Instance.m_log.logBasic(Enclosing_Instance.m_subsystemID,
	       				Enclosing_Instance.m_poolName + 
	       				" SessionPoolException= " + spe);
	       			}
				} 
                catch (Open4GLException odeex)
                {
					if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
					    Enclosing_Instance.m_log.ifLogBasic(Enclosing_Instance.m_watchdogLogEntries,Enclosing_Instance.m_watchdogLogIndex))
					{
	       				Enclosing_Instance.m_log.logBasic(Enclosing_Instance.m_subsystemID,
	       				Enclosing_Instance.m_poolName + 
	       				" Open4GLException= " + odeex);
	       			}
				} 
				
				if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
				    Enclosing_Instance.m_log.ifLogBasic(Enclosing_Instance.m_watchdogLogEntries,Enclosing_Instance.m_watchdogLogIndex))
				{
       				Enclosing_Instance.m_log.logBasic(Enclosing_Instance.m_subsystemID,
       				Enclosing_Instance.m_poolName +
       				" Disconnected " + nDisconnect +
       				" connection(s)");
       			}
			}
		}
        /// <summary>
        /// Sets the timer interval to zero and interrupts the timer. It does nothing when no timer
        /// was started.
        /// </summary>
        public virtual void stop()
        {
            if (m_idleSessionWatchdog != null)
            {
                m_idleSessionWatchdog.Interval = 0;
                m_idleSessionWatchdog.Interrupt();
            }
		}
        
        private WatchDog m_idleSessionWatchdog;

        /// <summary>
        /// The timeout property is in seconds and idleSessionTimeout returns milliseconds, so a
        /// setting of 60 becomes a 60000 ms interval and the log shows 60 seconds.
        /// </summary>
        private void  startWatchDog()
        {
			if(Enclosing_Instance.idleSessionTimeout() > 0)
			{
                if (Enclosing_Instance.ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
                    Enclosing_Instance.m_log.ifLogExtended(Enclosing_Instance.m_watchdogLogEntries,Enclosing_Instance.m_watchdogLogIndex))
                {
    				Enclosing_Instance.m_log.logExtended(Enclosing_Instance.m_subsystemID,
    				Enclosing_Instance.m_poolName + 
    				" starting idleSession watchdog (timeout= " + 
    				Enclosing_Instance.idleSessionTimeout() /1000 + 
    				" seconds)");
	            }
	            
				m_idleSessionWatchdog = new 
				WatchDog(Enclosing_Instance.m_poolName + 
				"idleSessionWatchdog", (IWatchable) this, 
				Enclosing_Instance.idleSessionTimeout(),
				WatchDog.DEF_PRIORITY,Enclosing_Instance.m_log);
				
				m_idleSessionWatchdog.Start();
			}
			else
				m_idleSessionWatchdog = null;
		}
    }

    /// <summary>
    /// Returns the pool already attached to the properties when there is one. Otherwise it numbers
    /// a new pool under a static lock and names it {appName}[SP-nnnnnn]; for example, the first
    /// pool for app A is {A}[SP-000001]. In MULTIPLEX mode the new pool is then passed to
    /// properties.AddReference.
    /// </summary>
    public static SessionPool createPool(string appName, IPoolProps properties, IAppLogger log, string requestID)
    {
        SessionPool spo;
        string logContext;

        spo = properties.GetSessionPool();
        if (spo != null) 
        {
            return spo;
        }

        lock (sessionPoolCountLock)
        {
            sessionPoolCount++;
            logContext = "{" + appName + "}[SP-" + fmt6.FormatLong(sessionPoolCount) + "]";
        }

        spo = new SessionPool(appName, properties, log, logContext, requestID);

        if (spo.m_sessionMode == SESSION_MODE_MULTIPLEX) 
        {
            properties.AddReference(spo);
        }

        return spo;
    }

    /// <summary>
    /// Uses the same numbering and naming, but always builds a new pool from the mode, URL and
    /// credentials given; it never reads from or registers with the properties.
    /// </summary>
    public static SessionPool createPool(string appName, IPoolProps properties, IAppLogger log, 
                                         int sessionMode, string requestID, string url, string userId,
                                         string password, string clientInfo)
    {
        SessionPool spo;
        string logContext;

        lock (sessionPoolCountLock)
        {
            sessionPoolCount++;
            logContext = "{" + appName + "}[SP-" + fmt6.FormatLong(sessionPoolCount) + "]";
        }

        spo = new SessionPool(appName, properties, log, logContext, sessionMode, requestID,
                              url, userId, password, clientInfo);

        return spo;
    }

    /// <summary>
    /// Reads the mode, URL, credentials and client info from properties, then sets up the maps,
    /// thread slots and logging before anything logs. The order matters: the mode branch needs
    /// logging, initializePool needs the broker lists that branch selects, and the watchdog starts
    /// last, once the initial sessions exist. Failures from URL parsing, the name server or the
    /// initial connects propagate out of the constructor.
    /// </summary>
    public SessionPool(string appName,
                       IPoolProps properties,
                       IAppLogger log,
                       string poolName,
                       string requestID):base (log) 
    {
        m_appName = appName;
        m_properties = properties;
        m_log = log;
        m_poolName = poolName;
        m_sessionMode = properties.GetIntProperty ("PROGRESS.Session.SessionModel");
        m_requestID = requestID;
        m_url = properties.GetStringProperty ("PROGRESS.Session.Url");
        m_userId = properties.GetStringProperty ("PROGRESS.Session.UserId");
        m_password = properties.GetStringProperty ("PROGRESS.Session.Password");
        m_clientInfo = properties.GetStringProperty ("PROGRESS.Session.AppServerInfo");

        m_numBusy = 0; 
        m_maxBusy = 0;

        m_brokerBySessionID = new Hashtable();
		m_brokerByBrokerUUID = new Hashtable();

        initThreadLocals();
        initializeLogging(log);

        // Direct connect: one list keyed by the URL itself, with the URL rewritten by dcURL to the
        // direct protocol.
        if (isDirectConnect())
        {
           m_pickList = null;
           m_dcBroker = new BrokerSessionList(this, m_url, dcURL(m_url), m_log); 
           SupportClass.PutElement(m_brokerByBrokerUUID, m_url, m_dcBroker);
        }
        else if (m_sessionMode == SESSION_MODE_LOCAL)
        {
           NameServerClient.Broker brokerInfo;
           string brokerUUID;
           // Create a pick list then pick first URL in the list
           PickList pl = new PickList(this, m_url);
           brokerInfo = pl.nextBroker(true);
           brokerUUID = brokerInfo.UUID;
           m_dcBroker = new BrokerSessionList(this, brokerUUID , dcURL(pl.getProtocol(),
           brokerInfo), m_log);
           SupportClass.PutElement(m_brokerByBrokerUUID, brokerUUID, m_dcBroker);
           m_pickList = null;
        }
        else
        {
           // Multiplex mode: reserveSession creates broker lists lazily, one per UUID, as the pick
           // list hands out brokers.
           m_pickList = new PickList(this, m_url);
           m_dcBroker = null;
        }


        if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
            m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex)) 
        {
	      m_log.logExtended(m_subsystemID,poolName + " sessionpool created");
        }

        initializePool();

        // The count starts at 0, so each deleteReference must follow an addReference or it throws.
        m_refCount = 0;
        m_idleSessionWatchdog = new IdleSessionWatchdog(this);
    }

    /// <summary>
    /// Runs the same steps as the property-driven constructor, with mode, URL and credentials
    /// passed in. The pool limits are still read from properties.
    /// </summary>
    public SessionPool(string appName,
                       IPoolProps properties, 
                       IAppLogger log, 
                       string poolName, 
                       int sessionMode,
                       string requestID,
                       string url,
                       string userId, 
                       string password, 
                       string clientInfo):base(log)
    {
        m_appName = appName;
        m_properties = properties;
        m_log = log;
        m_poolName = poolName;
        m_sessionMode = sessionMode;
        m_requestID = requestID;
        m_url = url;
        m_userId = userId;
        m_password = password;
        m_clientInfo = clientInfo;

        m_numBusy = 0; 
        m_maxBusy = 0;

        m_brokerBySessionID = new Hashtable();
		m_brokerByBrokerUUID = new Hashtable();

        initThreadLocals();
        initializeLogging(log);

        if (isDirectConnect())
        {
           m_pickList = null;
           m_dcBroker = new BrokerSessionList(this, url, dcURL(url), m_log); 
           SupportClass.PutElement(m_brokerByBrokerUUID, url, m_dcBroker);
        }
        else if (sessionMode == SESSION_MODE_LOCAL)
        {
           NameServerClient.Broker brokerInfo;
           string brokerUUID;
           // Create a pick list then pick first URL in the list
           PickList pl = new PickList(this, url);
           brokerInfo = pl.nextBroker(true);
           brokerUUID = brokerInfo.UUID;
           m_dcBroker = new BrokerSessionList(this, brokerUUID , dcURL(pl.getProtocol(),
           brokerInfo), m_log);
           SupportClass.PutElement(m_brokerByBrokerUUID, brokerUUID, m_dcBroker);
           m_pickList = null;
        }
        else
        {
           m_pickList = new PickList(this, url);
           m_dcBroker = null;
        }

        if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
            m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
        {
	      m_log.logExtended(m_subsystemID, poolName + " sessionpool created");
        }

        initializePool();

        m_refCount = 0;
        m_idleSessionWatchdog = new IdleSessionWatchdog(this);
    }

    public IPoolProps Properties
    {
        get 
        {
            return m_properties;
        }
    }

    /// <summary>
    /// Each of these four properties lives in a per-pool thread data slot, so every thread sees
    /// only the value it set itself; a thread that never set one reads null.
    /// </summary>
    public string ConnectionId
    {
        get 
        {
            string ret = null;
            ret = (string)System.Threading.Thread.GetData(m_connectionId);
            return ret;
        }
        set 
        {
            System.Threading.Thread.SetData(m_connectionId, value);
        }
    }

    public string RequestId
    {
        get 
        {
            string ret = null;
            ret = (string)System.Threading.Thread.GetData(m_requestId);
            return ret;
        }
        set 
        {
            System.Threading.Thread.SetData(m_requestId, value);
        }
    }

        public string ReturnValue
        {
            get 
            {
                string ret = null;
                ret = (string)System.Threading.Thread.GetData(m_returnValue);
                return ret;
            }
            set
            {
                System.Threading.Thread.SetData(m_returnValue, value);
            }
        }

        public string SSLSubjectName
        {
            get
            {
                string ret = null;
                ret = (string)System.Threading.Thread.GetData(m_sslSubjectName);
                return ret;
            }
            set
            {
                System.Threading.Thread.SetData(m_sslSubjectName, value);
            }
        }

        /// <summary>
        /// Hook for the base pool. It delegates to SessionPool.findSession, which claims the
        /// session before returning it.
        /// </summary>
        public override Object findAvailableObject()
		{
		  return findSession();
		}

		/// <summary>
		/// Decrements the pool counter, then lets the owning list decrement its own. The state
		/// becomes AVAILABLE only after bsl.makeObjectAvailable because that method also tests for
		/// BUSY; setting the state earlier would leave the list's busy count one too high.
		/// </summary>
		public override void makeObjectAvailable(Object obj)
		{
		  Session session = (Session) obj;
		  if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
		      m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
		  {
				m_log.logExtended(m_subsystemID,
				m_poolName + "[" +
				m_url + "] " +
				" : makeObjectAvailable(" + session.SessionID + ")");
		  }
		  if (session.PoolState == STATE_BUSY)
		    m_numBusy--;
		  BrokerSessionList bsl = (BrokerSessionList) m_brokerBySessionID[session.SessionID];
		  if (bsl != null)
		    bsl.makeObjectAvailable(obj);
		  session.PoolState = STATE_AVAILABLE;
		}

        private string m_appName;
        private IPoolProps m_properties;
        private IAppLogger m_log;
        private string m_poolName;
        /// <summary>
        /// Session ID to owning BrokerSessionList across all brokers. Its Count is the pool size,
        /// and findSession and removeExpiredSessions walk it.
        /// </summary>
        private Hashtable m_brokerBySessionID;
        /// <summary>
        /// Broker UUID, or the URL for direct connect, to its BrokerSessionList. The aggregate
        /// counts, shutdown, cancel and removeAll walk its values.
        /// </summary>
        private Hashtable m_brokerByBrokerUUID;
        private int m_sessionMode;
        private string m_requestID;
        private string m_url;
        private string m_userId;
        private string m_password;
        private string m_clientInfo;
        /// <summary>
        /// Number of modules using the pool. When deleteReference brings it to zero, every session
        /// is released.
        /// </summary>
        private int m_refCount;
        private string m_sectionName;
        /// <summary>
        /// Null whenever m_dcBroker is set. Every method that branches on m_dcBroker uses this pair
        /// to choose between the multiplex path and the single-broker path.
        /// </summary>
        private PickList m_pickList;
        private BrokerSessionList m_dcBroker;
        private int m_numBusy;	// number of sessions in use in the system this session pool knows about
        private int m_maxBusy;	// max number of sessions in use since last reset
        private IdleSessionWatchdog m_idleSessionWatchdog;

        /// <summary>
        /// Logging selectors set by initializeLogging. The masks and indexes choose the session
        /// manager, reference count or watchdog category for each message.
        /// </summary>
        private int m_subsystemID;
        private long m_poolLogEntries;
        private long m_mgmtLogEntries;
        private long m_refcntLogEntries;
        private long m_watchdogLogEntries;
        private int m_mgmtLogIndex;
        private int m_refcntLogIndex;
        private int m_watchdogLogIndex;

        /// <summary>
        /// Finds the owning list through the session map. An unknown ID throws
        /// SessionNotFoundException.
        /// </summary>
        public virtual Session getSession(string sessionID)
        {
		    lock (this)
		    {
			    Session session = getFromSessionTable(sessionID);
			    return session;
		    }
	    }

        /// <summary>
        /// Always creates a new session, failing with "session pool full" when the chosen broker
        /// list is already at maxSessions.
        /// </summary>
        public virtual Session createSession()
        {
			Session session = reserveSession(true, m_pickList, true);
			return session;
		}

        /// <summary>
        /// Tops the pool up to its minimums first, then reserves from the chosen broker list,
        /// reusing an AVAILABLE session there when one exists. In local mode with one free session,
        /// that session is returned.
        /// </summary>
        public virtual Session reserveSession()
        {
			startupMinSessions();
			Session session = reserveSession(false, m_pickList, true);
			return session;
		}

        /// <summary>
        /// Delegates to the owning list, which drops the reference and removes the ID from both
        /// maps. It can be re-entered from releaseSession and removeExpiredSessions, which already
        /// hold this lock, because C# monitors are reentrant.
        /// </summary>
        public virtual void removeSession(string sessionID)
        {
			lock(this)
			{
				BrokerSessionList bsl = (BrokerSessionList) m_brokerBySessionID[sessionID];
				bsl.removeSession(sessionID);
				if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
				{
					m_log.logExtended(m_subsystemID,
					m_poolName + " : removeSession(" + sessionID + ")");
				}
			}
		}
		
        /// <summary>
        /// Removes the session instead of returning it when it is no longer connected or is older
        /// than connectionLifetime. Example: a ConnectionLifetime of 300 gives 300000 ms, so a
        /// session whose age exceeds that is removed on release. A setting of 0 becomes
        /// Int64.MaxValue, so age never triggers removal.
        /// </summary>
        public virtual void releaseSession(string sessionID)
        {
			lock(this)
			{
                Session session = null;
            	BrokerSessionList bsl;

                long ts = (DateTime.Now.Ticks - 621355968000000000)/10000;

                bsl = (BrokerSessionList) m_brokerBySessionID[sessionID];
                session = bsl.getSession(sessionID);

                if ((!session.isConnected()
                     || ((ts - session.tsCreated()) > connectionLifetime())))
                {
                    removeSession(sessionID);
                }
                else
                {
                    bsl.releaseSession(sessionID);
				    if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				        m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
				    {
					    m_log.logExtended(m_subsystemID,
					    m_poolName + " : releaseSession(" + sessionID + ")");
				    }
                }
			}
		}
		
		// reference counting methods are used by modules using us
		
        public virtual void addReference()
        {
			// Each addReference must be matched by exactly one deleteReference. The count changes
			// only under the pool lock.
			lock(this)
			{
				m_refCount++;
				if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    m_log.ifLogExtended(m_refcntLogEntries,m_refcntLogIndex))
				{
					m_log.logExtended(m_subsystemID,
					m_poolName +
					" : addReference() count= " + m_refCount);
				}
			}
		}
        /// <summary>
        /// Throws SystemErrorException when the count is already zero. When the count drops from 1
        /// to 0, it releases every broker list and clears both maps; the watchdog is not stopped
        /// here.
        /// </summary>
        public virtual void deleteReference()
        {
			lock(this)
			{
				if (m_refCount == 0)
				{
					if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
					    m_log.ifLogExtended(m_refcntLogEntries,m_refcntLogIndex))
					{
						m_log.logExtended(m_subsystemID,
						m_poolName +
						" : deleteReference() error : refCount already 0");
					}
					
					throw new SystemErrorException(31, null);
				}
				
				m_refCount--;
				if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    m_log.ifLogExtended(m_refcntLogEntries,m_refcntLogIndex))
				{
					m_log.logExtended(m_subsystemID,
					m_poolName +
					" : deleteReference() count= " + m_refCount);
				}
				
				if (m_refCount == 0)
				{
					if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
					    m_log.ifLogExtended(m_refcntLogEntries,m_refcntLogIndex))
					{
						m_log.logExtended(m_subsystemID,
						m_poolName +
						" : deleteReference() removing all sessions");
					}
				
					removeAll();
				}
			}
		}

        /// <summary>
        /// Counts every session the pool tracks, including INIT sessions that are still connecting.
        /// </summary>
        public virtual int size()
        {
			int size = m_brokerBySessionID.Count;
			return size;
		}

        [CLSCompliant(false)]
        public virtual string toString()
        {
			return m_poolName;
		}

        /// <summary>
        /// In multiplex mode, sums the per-broker peaks; with a pinned broker, returns that list's
        /// peak. The sum can exceed the real pool-wide peak: a broker that peaked at 3 and another
        /// that peaked at 2 at a different time give 5.
        /// </summary>
        public virtual int maxBusy()
        {
			int rc;
			
			if (m_dcBroker == null)
			{
				rc = 0;
			    BrokerSessionList brokerSessions;
				IEnumerator brokerSet = m_brokerByBrokerUUID.Values.GetEnumerator();
		
				while (brokerSet.MoveNext())
				{
					brokerSessions = (BrokerSessionList) (brokerSet.Current);
					rc += brokerSessions.maxBusy();
				}
			}
			else
				rc = m_dcBroker.maxBusy();
			
			return rc;
		}
		
        /// <summary>
        /// Computes the same sum as maxBusy but clears every peak it reads. The watchdog calls it
        /// once per event.
        /// </summary>
        public virtual int resetMaxBusy()
        {
			int rc;
			
			if (m_dcBroker == null)
			{
				rc = 0;
			    BrokerSessionList brokerSessions;
				IEnumerator brokerSet = m_brokerByBrokerUUID.Values.GetEnumerator();
		
				while (brokerSet.MoveNext())
				{
					brokerSessions = (BrokerSessionList) (brokerSet.Current);
					rc += brokerSessions.resetMaxBusy();
				}
			}
			else
				rc = m_dcBroker.resetMaxBusy();
			
			return rc;
		}
		
        /// <summary>
        /// Total of AVAILABLE sessions over all broker lists, or over the pinned list alone.
        /// </summary>
        public virtual int availableSessions()
        {
			int rc;
			
			if (m_dcBroker == null)
			{			
				rc = 0;
			    BrokerSessionList brokerSessions;
				IEnumerator brokerSet = m_brokerByBrokerUUID.Values.GetEnumerator();
		
				while (brokerSet.MoveNext())
				{
					brokerSessions = (BrokerSessionList) (brokerSet.Current);
					rc += brokerSessions.availableSessions();
				}
			}
			else
				rc = m_dcBroker.availableSessions();
			
			return rc;
		}
		
        /// <summary>
        /// Stops the watchdog first, so no trimming runs while the lists shut down, then shuts down
        /// each broker list. m_refCount is not changed, and the broker map keeps its entries.
        /// </summary>
        public virtual void shutdown()
        {
			lock(this)
			{
        		if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
        		    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
        		{
	       			m_log.logExtended(m_subsystemID,
		    		m_poolName + " shutdown()");
		    	}
		    	
				// stop watchdog
				m_idleSessionWatchdog.stop();
				
				if (m_dcBroker == null)
				{
			        BrokerSessionList brokerSessions;
					IEnumerator brokerSet = m_brokerByBrokerUUID.Values.GetEnumerator();
		
					while (brokerSet.MoveNext())
					{
						brokerSessions = (BrokerSessionList) (brokerSet.Current);
						brokerSessions.shutdown();
					}
				}
				else
					m_dcBroker.shutdown();
			}
		}
		
        /// <summary>
        /// Holds the pool lock throughout. After the waiters, it sends a stop to each BUSY session
        /// in every list; sessions keep their place and state.
        /// </summary>
        public virtual void cancelAllRequests()
        {
			lock(this)
			{
        		if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
        		    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
        		{
	       			m_log.logExtended(m_subsystemID,
		    		m_poolName + " cancelAllRequests()");
		    	}
		    	
		    	// cancel all threads blocked on pool waiters queue waiting for a session
		    	cancelAllWaiters();
				
				if (m_dcBroker == null)
				{
			        BrokerSessionList brokerSessions;
					IEnumerator brokerSet = m_brokerByBrokerUUID.Values.GetEnumerator();
		
					while (brokerSet.MoveNext())
					{
						brokerSessions = (BrokerSessionList) (brokerSet.Current);
						brokerSessions.cancelAllRequests();
					}
				}
				else
					m_dcBroker.cancelAllRequests();
			}
		}
		
        /// <summary>
        /// Logs the message, then asks each broker list to list its session IDs under its own name.
        /// </summary>
        public virtual void enumerate(string msg)
        {
			lock(this)
			{
        		if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
        		    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
        		{
		        	m_log.logExtended(m_subsystemID,
			    	m_poolName + msg);
				}
				
				if (m_dcBroker == null)
				{
			        BrokerSessionList brokerSessions;
					IEnumerator brokerSet = m_brokerByBrokerUUID.Values.GetEnumerator();
		
					while (brokerSet.MoveNext())
					{
						brokerSessions = (BrokerSessionList) (brokerSet.Current);
						brokerSessions.enumerate(brokerSessions.ToString());
					}
				}
				else
					m_dcBroker.enumerate(m_dcBroker.ToString());
			}
		}
		
        /// <summary>
        /// Leaves the decision to the URL parser. A malformed URL becomes BadURLException, which
        /// aborts the constructor.
        /// </summary>
        private bool isDirectConnect()
        {
			ValriviaURLParser srvURL = null;
			
			try
			{
				srvURL = new ValriviaURLParser(m_url);
			}
			catch (System.UriFormatException murle)
			{
				throw new BadURLException(m_url,murle);
			}
			
			return srvURL.isDirectConnect();
		}
        
        private string dcURL(string nsURL)
        {
            string ret;
			ValriviaURLParser srvURL = null;

			try
			{
				srvURL = new ValriviaURLParser(nsURL);
			}
			catch (System.UriFormatException murle)
			{
				throw new BadURLException(nsURL,murle);
			}

			string protocol = srvURL.Scheme;

            if (protocol.ToUpper().Equals("appserver".ToUpper()))
            {
                protocol = "appserverDC";
				ret = protocol + "://" + 
					  srvURL.Host + ":" + 
					  srvURL.Port + "/";
            }
            else if (protocol.ToUpper().Equals("appservers".ToUpper()))
            {
                protocol = "appserverDCS";
                ret = protocol + "://" + 
				      srvURL.Host + ":" + 
				      srvURL.Port + "/";
            }
            else
                ret = nsURL;

            return ret;
        }

        /// <summary>
        /// Builds the URL from the broker host and port that the name server reported. appserver
        /// and appservers map to AppServerDC and AppServerDCS; any other protocol is kept as given.
        /// </summary>
        private string dcURL(string protocol, NameServerClient.Broker brokerInfo)
        {
            if (protocol.ToUpper().Equals("appserver".ToUpper()))
            {
                protocol = "AppServerDC";
            }
            else if (protocol.ToUpper().Equals("appservers".ToUpper()))
            {
                protocol = "AppServerDCS";
            }

            string url = protocol + "://" + brokerInfo.Host + ":" +
                         brokerInfo.Port + "/";

            return url;
        }

        private string appServiceProtocol()
        {
			string protocol = (string)
			m_properties.GetProperty("PROGRESS.Session.AppServiceProtocol");
			return protocol;
		}
		
        /// <summary>
        /// Local mode is fixed at one session whatever the properties say. Otherwise the property
        /// must hold a boxed int, because the (int) cast unboxes and throws InvalidCastException
        /// for any other type; the same rule holds for every getter below.
        /// </summary>
        private int minSessions()
        {
			int result;
			
			if (m_sessionMode == SESSION_MODE_LOCAL)
				result = 1;
			else
			{
				int temp = (int)
				m_properties.GetProperty("PROGRESS.Session.MinConnections");
				result = temp;
			}
			return result;
		}
        
        /// <summary>
        /// A MaxConnections of 0 means no limit and becomes Int32.MaxValue, so the size checks
        /// against it always pass.
        /// </summary>
        private int maxSessions()
        {
			int result;
			
			if (m_sessionMode == SESSION_MODE_LOCAL)
				result = 1;
			else
			{
				int temp = (int)
				m_properties.GetProperty("PROGRESS.Session.MaxConnections");
				result = temp;
				
				if (result == 0)
					result = System.Int32.MaxValue;
			}
			
			return result;
		}

        /// <summary>
        /// Local mode starts exactly one session; otherwise initializePool caps this value at
        /// maxSessions.
        /// </summary>
        private int initialSessions()
        {
			int result;
			
			if (m_sessionMode == SESSION_MODE_LOCAL)
				result = 1;
			else
			{
				int temp = (int)
				m_properties.GetProperty("PROGRESS.Session.InitialConnections");
				result = temp;
			}
			
			return result;
		}
		
        /// <summary>
        /// Not tied to the mode, so local mode can also ask startupMinSessions for idle sessions,
        /// though maxSessions stops it at one session.
        /// </summary>
        private int minIdleSessions()
        {
			int result;
			int temp = (int) 
					m_properties.GetProperty("PROGRESS.Session.MinIdleConnections");
			result = temp;
			return result;
		}
		
        /// <summary>
        /// Returned as stored; the messages that print it call it seconds.
        /// </summary>
        private long requestWaitTimeout()
        {
			long result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.RequestWaitTimeout");
			result = temp;
			return result;
		}

        /// <summary>
        /// Name server client settings that PickList passes to NameServerClient, returned unscaled.
        /// </summary>
        private int nsClientMinPort()
        {
			int result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.NsClientMinPort");
			result = temp;
			return result;
		}

        private int nsClientMaxPort()
        {
			int result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.NsClientMaxPort");
			result = temp;
			return result;
		}

        private int nsClientRetry()
        {
			int result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.NsClientPortRetry");
			result = temp;
			return result;
		}

        private int nsClientRetryInterval()
        {
			int result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.NsClientPortRetryInterval");
			result = temp;
			return result;
		}

        private int nsClientPickListSize()
        {
			int result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.NsClientPicklistSize");
			result = temp;
			return result;
		}

        private int nsClientPickListExpiration()
        {
			int result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.NsClientPicklistExpiration");
			result = temp;
			return result;
		}

        /// <summary>
        /// Converts seconds to milliseconds and maps 0 to Int64.MaxValue, so the age test in
        /// releaseSession and removeExpiredSessions never passes for it. Example: 600 gives 600000.
        /// </summary>
        private long connectionLifetime()
        {
			long result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.ConnectionLifetime");
			result = temp;
			result = (result == 0) ? System.Int64.MaxValue : 1000 * result; 
			return result;
		}

        /// <summary>
        /// Converts seconds to milliseconds using long arithmetic. A value of 0 or less leaves the
        /// watchdog without a timer.
        /// </summary>
        private long idleSessionTimeout()
        {
			long result;
			int temp = (int) 
				m_properties.GetProperty("PROGRESS.Session.IdleConnectionTimeout");
			result = temp * 1000L;
			return result;
		}
		
        private int waitIfBusy()
        {
			int result;
			int temp = (int) 
					m_properties.GetProperty("PROGRESS.Session.WaitIfBusy");
			result = temp;
			return result;
		}

        /// <summary>
        /// Creates and immediately releases sessions while the pool is below maxSessions and below
        /// either MinConnections or MinIdleConnections, re-reading both counts under the lock each
        /// round. Example: 1 session, 0 idle, min 1, min idle 2 and max 5 run twice, ending with 3
        /// sessions, if each release makes its session AVAILABLE. Any exception ends the loop and
        /// is only logged, so the reservation that follows still runs.
        /// </summary>
        private void startupMinSessions()
        {
			Session session;
			int cnt, idle;
			bool wait = false;

			try
			{ 
				do 
				{
                    lock(this)
					{
						cnt = size();
						idle = availableSessions();
						
						wait = ((cnt < maxSessions()) &&
								((cnt < minSessions()) || (idle < minIdleSessions())));
					}
					if (wait)
					{
						session = createSession();
						releaseSession(session.SessionID);
					}
				} while (wait);
			}
			catch (System.Exception e) 
			{
				if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
				{
					m_log.logExtended(m_subsystemID,
					m_poolName + " unable to start min sessions : " + e);
				}
			}
		}
		
        /// <summary>
        /// Multiplex path: take the next broker from the pick list, find or create its list by
        /// UUID, and reserve there. On NoAvailableSessionsException, it builds and refreshes a new
        /// pick list on the first attempt, or reuses the one passed in, drops the failed broker and
        /// recurses with fRefresh false. Each retry thus consumes one broker until the list is
        /// empty, and then the exception is rethrown.
        /// </summary>
        private Session reserveSession(bool fCreateNewSession, PickList pickList, bool fRefresh)
        {
        	NameServerClient.Broker brokerInfo = null;
           	BrokerSessionList bsl;
			Session session = null;
			
			if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
			{
				m_log.logExtended(m_subsystemID,
				m_poolName + " reserveSession()");
			}
			
            if(m_dcBroker == null)
            {
				try 
				{ 
					// nextBroker may refill the shared m_pickList from the name server when
					// fRefresh is true and the list is empty.
					brokerInfo = pickList.nextBroker(fRefresh);
					string brokerUUID = brokerInfo.UUID;
		
					lock(this)
					{
						// Lookup and insertion happen under the pool lock, so two threads
						// reserving on a new broker share one BrokerSessionList.
						if (m_brokerByBrokerUUID.ContainsKey(brokerUUID))
							bsl = (BrokerSessionList) m_brokerByBrokerUUID[brokerUUID];
						else
						{ 
							bsl = new BrokerSessionList(this, 
									brokerUUID,
									dcURL(pickList.getProtocol(), brokerInfo),
									m_log);
							SupportClass.PutElement(m_brokerByBrokerUUID, brokerUUID, bsl);
						}
					}
            	
					session = bsl.reserveSession(fCreateNewSession);
				} 
				catch (NoAvailableSessionsException nase)
				{
				   PickList pl = fRefresh ? new PickList(this, m_url) : pickList;
				   if (fRefresh)
				       pl.refresh();

				   if ((pl==null) || 
				       (pl.isEmpty()))
				       throw nase;

				   pl.removeBroker(brokerInfo);
				   
				   if (pl.isEmpty())
				       throw nase;
				       
				   session = reserveSession(fCreateNewSession, pl, false);
				}
			}
			else
			{
            	// Pinned-broker path, with no failover. The session ID is recorded against
            	// m_dcBroker in the pool-wide map.
            	session = m_dcBroker.reserveSession(fCreateNewSession);
				SupportClass.PutElement(m_brokerBySessionID, session.SessionID, m_dcBroker);
            }
			
			if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
			{
				m_log.logExtended(m_subsystemID,
				m_poolName + " : reserved(" + session.SessionID + ")");
			}

  	      	return session;
		}
		
        /// <summary>
        /// In multiplex mode, looks the brokers up again and removes one idle session from the
        /// first broker the pool already has a list for; a list with no idle session is skipped. If
        /// no known broker yields a session, NoAvailableSessionsException ends the watchdog's loop.
        /// </summary>
        private void removeAvailableSession()
        {
        	NameServerClient.Broker brokerInfo = null;
           	BrokerSessionList bsl;
			
			if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
			{
				m_log.logExtended(m_subsystemID,
				m_poolName + " removeAvailableSession()");
			}
			
			if (m_dcBroker == null)   			
			{
				lock(this)
				{
					// A new pick list is built on every call, so each removal queries the name
					// server.
					PickList pl = new PickList(this, m_url);
					brokerInfo = pl.nextBroker(true);
					while(brokerInfo != null)
					{
						try
						{
							string brokerUUID = brokerInfo.UUID;
							if (m_brokerByBrokerUUID.ContainsKey(brokerUUID))
							{
								bsl = (BrokerSessionList) m_brokerByBrokerUUID[brokerUUID];
								bsl.removeAvailableSession();
								return;
							}
						} 
						catch (NoAvailableSessionsException) 
						{
							pl.removeBroker(brokerInfo);
                		}
						
						brokerInfo = pl.nextBroker(false);
					}
					throw new NoAvailableSessionsException("no sessions");
				}
			}
			else
				m_dcBroker.removeAvailableSession();
		}
		
        /// <summary>
        /// Releases the sessions of every broker list, then clears both maps. m_dcBroker itself is
        /// kept, with an empty session list.
        /// </summary>
        private void removeAll()
        {
		    BrokerSessionList brokerSessions;
			IEnumerator brokerSet = m_brokerByBrokerUUID.Values.GetEnumerator();
		
			while (brokerSet.MoveNext())
			{
				brokerSessions = (BrokerSessionList) (brokerSet.Current);
				brokerSessions.release();
			}
            
            m_brokerByBrokerUUID.Clear();
            m_brokerBySessionID.Clear();
            
            if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
                m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
            {
                m_log.logExtended(m_subsystemID,
		    	m_poolName + " : removeAll() : removed all sessions from pool");
            }
            
		}
		
        /// <summary>
        /// Walks a copy of the session IDs because removeSession deletes from the map being read.
        /// Only AVAILABLE sessions past connectionLifetime are removed here; an expired BUSY
        /// session is left for releaseSession, which removes it by the same age test. Lookup or
        /// removal errors are logged for each session and the walk continues.
        /// </summary>
        private void removeExpiredSessions()
        {
			string sessionID;
			Session session;
			
			long t = (DateTime.Now.Ticks - 621355968000000000)/10000;

			IEnumerator sessionSet = new ArrayList(m_brokerBySessionID.Keys).GetEnumerator();
			while (sessionSet.MoveNext())
			{
				try 
				{
					sessionID = (string) sessionSet.Current;
					session = getFromSessionTable(sessionID);
                    
                    if ((t - session.tsCreated()) > connectionLifetime())
                    {
						lock(this)
						{
							// only remove if session is available state.
							if (session.PoolState == STATE_AVAILABLE)
							{
								removeSession(sessionID);
								if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
								    m_log.ifLogBasic(m_mgmtLogEntries,m_mgmtLogIndex))
								{
				       				m_log.logBasic(m_subsystemID,
				       				m_poolName + 
				       				" : expired session " + session.SessionID + " removed.");
				       			}
							}
						}
                    }
				} 
				catch (SessionPoolException spe)
				{
					if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
					    m_log.ifLogBasic(m_mgmtLogEntries,m_mgmtLogIndex))
					{
       					m_log.logBasic(m_subsystemID,
       					m_poolName +
       					 "[" + m_url + "] " + 
       					"removeExpiredSessions() error : SessionPoolException= " + 
       					spe);
       				}
				} 
				catch (Open4GLException odee)
				{
					if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
					    m_log.ifLogBasic(m_mgmtLogEntries,m_mgmtLogIndex))
					{
       					m_log.logBasic(m_subsystemID,
       					m_poolName +
       					 "[" + m_url + "] " + 
       					 "removeExpiredSessions() error : Open4GLException= " + 
       					 odee);
       				}
				} 
			}
		}

        /// <summary>
        /// Resolves the owning list first, then asks it for the session. An ID missing from the
        /// pool-wide map throws SessionNotFoundException without consulting any list.
        /// </summary>
        private Session getFromSessionTable(string sessionID)
        {
			if(!m_brokerBySessionID.ContainsKey(sessionID))
			{
				if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
				{
					m_log.logExtended(m_subsystemID,
					m_poolName + " : getSession(" + sessionID + ") error");
				}
				
				throw new SessionNotFoundException(sessionID);
			}
				
			Session session;
			BrokerSessionList bsl = 
					(BrokerSessionList) m_brokerBySessionID[sessionID];
			
            session = bsl.getSession(sessionID);
            return session;
		}

        /// <summary>
        /// Visits each session ID and asks its owning list for any AVAILABLE session, so a broker
        /// holding several sessions may be asked once per session until one is found. The list has
        /// already marked the session BUSY and counted it; this method adds the pool-wide count and
        /// peak.
        /// </summary>
        private Session findSession()
        {
			string sessionID;
			Session session;
			IEnumerator sessionSet;
			lock(this)
			{
				sessionSet = m_brokerBySessionID.Keys.GetEnumerator();
				while (sessionSet.MoveNext())
				{
					try 
					{
						sessionID = (string) sessionSet.Current;
					
						session = (Session) ((BrokerSessionList) m_brokerBySessionID[sessionID]).findAvailableObject();
						
						if (session != null)
						{
							m_numBusy++;
                            if (m_numBusy > m_maxBusy) m_maxBusy = m_numBusy;
							session.PoolState = STATE_BUSY;
				            if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				                m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
				            {
				              	m_log.logExtended(m_subsystemID,m_poolName + 
				      			"[" + m_url + "] " +
				               	" : findSession() = " + session);
				            }
				            return session;
						}
					}
					catch (SessionPoolException spe)
					{
						if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_BASIC) && 
						    m_log.ifLogBasic(m_mgmtLogEntries,m_mgmtLogIndex))
						{
		       				m_log.logBasic(m_subsystemID,
		       				m_poolName +
		       				 "[" + m_url + "] " + 
		       				"findSession() error : SessionPoolException= " + spe);
		       			}
					} 
				}
  				return null;
			}
		}

        /// <summary>
        /// Creates and releases min(InitialConnections, maxSessions) sessions; for example, 3
        /// initial with a maximum of 2 creates 2. A ConnectException removes everything created so
        /// far and is rethrown, so a pool that fails here ends up empty.
        /// </summary>
        private void initializePool()
        {
			if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
			    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
			{
      			if (initialSessions() > 0)
					m_log.logExtended(m_subsystemID,
					m_poolName + " starting " +
					initialSessions() +
					" initial sessions");
			}
			
			try
			{
				Session session;
				int n;
			
				for (n = 0; (n < initialSessions()) && (n < maxSessions()); ++n)
				{
					session = createSession();
					releaseSession(session.SessionID);
				}
			}
			catch (ConnectException ce)
			{
				if (ifLoggingSessionPool(SessionPool.LOG4GL_LEVEL_EXTENDED) && 
				    m_log.ifLogExtended(m_mgmtLogEntries,m_mgmtLogIndex))
				{
					m_log.logExtended(m_subsystemID,
					m_poolName +
					" Error while initializing session pool : " +
					ce);
				}
				removeAll();
				throw ce;
			}
		}
		
        /// <summary>
        /// Only the O4gl log context selects the O4GL subsystem and the category masks. Any other
        /// context gets the WSA subsystem with all masks and indexes at zero.
        /// </summary>
        private void initializeLogging(IAppLogger log)
        {
			string logContextName = log.LogContext.LogContextName;
			
			if (logContextName.Equals("O4gl"))
			{
				m_subsystemID        			= SessionPool.SUBSYSTEM_ID_O4GL;
				m_poolLogEntries				= SessionPool.LOG4GL_GENERAL;
				m_mgmtLogEntries   				= SessionPool.LOG4GL_SESSION_MGR;
				m_mgmtLogIndex   				= SessionPool.LOG4GL_SESSION_MGR_INDEX;
				m_refcntLogEntries				= SessionPool.LOG4GL_SESSION_REFCNT;
				m_refcntLogIndex   				= SessionPool.LOG4GL_SESSION_REFCNT_INDEX;
				m_watchdogLogEntries   			= SessionPool.LOG4GL_WATCHDOG;
				m_watchdogLogIndex				= SessionPool.LOG4GL_WATCHDOG_INDEX;
			}
			else
			{
				m_subsystemID        			= SessionPool.SUBSYSTEM_ID_WSA;
				m_poolLogEntries       			= 0;
		
				m_mgmtLogEntries   				= 0;
				m_mgmtLogIndex   				= 0;
				m_refcntLogEntries				= 0;
				m_refcntLogIndex   				= 0;
				m_watchdogLogEntries   			= 0;
				m_watchdogLogIndex				= 0;
			}
		}
		
        /// <summary>
        /// First gate of every log call in this pool. The second gate is the category check through
        /// ifLogBasic or ifLogExtended on the logger.
        /// </summary>
        public bool ifLoggingSessionPool(int level)
        {
			return m_log.ifLogIt(level, m_poolLogEntries, m_subsystemID);
		}

        /// <summary>
        /// Allocated for each pool by initThreadLocals. They are unnamed slots, so two pools never
        /// share values.
        /// </summary>
        private LocalDataStoreSlot
            m_connectionId,
            m_requestId,
            m_returnValue,
            m_sslSubjectName;

        /// <summary>
        /// The six-zero pattern pads indexes and pool numbers to six digits, so 7 prints as 000007.
        /// </summary>
        static SessionPool()
        {
            fmt6 = new DecimalFormat("000000");
        }

        private void initThreadLocals() 
        {
            m_connectionId = System.Threading.Thread.AllocateDataSlot();
            m_requestId = System.Threading.Thread.AllocateDataSlot();
            m_returnValue = System.Threading.Thread.AllocateDataSlot();
            m_sslSubjectName = System.Threading.Thread.AllocateDataSlot();
        }

        /// <summary>
        /// Counter behind the SP-nnnnnn names. It is incremented only under sessionPoolCountLock,
        /// so each pool gets a distinct number.
        /// </summary>
        private static object sessionPoolCountLock = new object();
        private static int sessionPoolCount = 0;
        private static DecimalFormat fmt6;

        /// <summary>
        /// Command-line check. Its arguments are URL, user ID, password, client info, log level and
        /// log root, each with a default when missing. It runs a procedure ten times on one
        /// reserved session and prints the timing.
        /// </summary>
        public class Test 
        {
            private static object s_rqid_lock = new object();
            private static int s_rqid_cnt = 0;

            public static void main(string[] args) 
            {
	            string url = args.Length > 0 ? args[0] : "AppServer://localhost:5162/asbroker1";
	            string userid = args.Length > 1 ? args[1] : "";
	            string passwd = args.Length > 2 ? args[2] : "";
	            string details = args.Length > 3 ? args[3] : "";
	            string outfile = "SessionPool$Test.log"; 
                IAppLogger log;

                SessionPool sp;
                string _sessionID;

                int loglev;
                string logroot;

                // Indexing past the end of args throws, and the catch supplies the default: log
                // level 2 and an empty log root. A non-numeric level also falls back to 2.
                try { loglev = int.Parse(args[4]); } catch (System.Exception) { loglev = 2; }
                try { logroot = args[5]; } catch (System.Exception) { logroot = ""; }

                try {
                    log = new AppLogger(outfile, 1, loglev, 0L, 0, logroot, "Test", "Wsa" );
                    // Builds the pool in local mode directly, bypassing createPool, and adds a
                    // reference so that the final deleteReference brings the count back to zero
                    // and releases the sessions.
                    sp = new SessionPool("SessionPool$Test", newAppRuntimeProps(), log,
                             "SessionPool$Test", SESSION_MODE_LOCAL, newRequestID(), url, userid, passwd, details);
                    sp.addReference();
                    _sessionID = sp.reserveSession().SessionID;
                } catch (System.Exception e) {
                    SupportClass.WriteStackTrace(e, System.Console.Error);
                    return;
                }

                try {
            	    string procname = "bigping.p";
        	        int nreps = 10;

                    float fti, delta;

                    long beg, end, ind;
        	        int i;
                    ParameterSet parms = null;
                    string retval = null;

        	        beg = (DateTime.Now.Ticks - 621355968000000000)/10000;

                    for (i = 0; i < nreps; i ++)
        	        {
			            parms = new ParameterSet(1);
			            string pstr = fillParm(500);
			            parms.setStringParameter(1, pstr, 4);

                		// Each run reuses the same session by ID; getSession throws if the pool
                		// has removed it in the meantime.
                		sp.getSession(_sessionID).runProcedure(newRequestID(), procname, parms);

                        retval= sp.getSession(_sessionID).ReturnValue;
                        System.Console.Out.WriteLine("RETURN " + retval + " = " + i);
                    }

        	        end = (DateTime.Now.Ticks - 621355968000000000)/10000;

                    // Example: 2000 ms for 10 runs gives an average of 200 ms per run and a rate
                    // of 1000 * 10 / 2000 = 5 runs per second.
                    ind = end - beg;
                    fti = (float) ind / nreps;
                    delta = 1000f * ((float) nreps / (float) ind);

        	        // Releases before deleteReference, because dropping the last reference clears
        	        // the session map and a later release by ID would not find the session.
        	        sp.releaseSession(_sessionID);
                    sp.deleteReference();

                	System.Console.Error.WriteLine("Done ...     cnt= " + i);
        	        System.Console.Error.WriteLine("Elapsed Time    = " + ind + " ms");
        	        System.Console.Error.WriteLine("Avg time per rep= " + fti + " ms");
        	        System.Console.Error.WriteLine("Reps per second = " + delta);
                }
                catch (System.Exception e)
                {
                  System.Console.Out.WriteLine("exception caught : " + e);
                  SupportClass.WriteStackTrace(e, System.Console.Error);
                }
                finally
                {
        			// Closes the log even when a run fails. A setup failure returns before this
        			// try block and so never reaches it.
        			log.logClose();
                }
            }
            /// <summary>
            /// Builds "0 1 2 ... n-1", each number followed by a space. For n = 500 that is 1890
            /// characters, beyond the initial 3n capacity of 1500, so the builder grows once the
            /// capacity is reached.
            /// </summary>
            private static string fillParm(int n)
            {
                StringBuilder sb = new StringBuilder(3 * n);

                for (int i = 0; i < n; i++)
                {
                    sb.Append(i);
                    sb.Append(" ");
                }

                return sb.ToString();
            }
            /// <summary>
            /// Produces sequential IDs Rq-1, Rq-2 and so on, numbered through a static lock shared
            /// by all threads.
            /// </summary>
            private static string newRequestID()
            {
                string id;
                lock (s_rqid_lock)
                {
                    s_rqid_cnt++;
                    id = "Rq-" + s_rqid_cnt;
                }
                return id;
            }
            /// <summary>
            /// Loads the properties class by name through reflection. An unqualified name is
            /// searched only in the calling assembly and the core library; if it is not found,
            /// GetType returns null and CreateInstance throws.
            /// </summary>
            private static IPoolProps newAppRuntimeProps()
            {
	            Type type = Type.GetType("Progress.Open4GL.RunTimeProperties");
                object appProps = Activator.CreateInstance(type);
                return (IPoolProps) appProps;
            }
        }
    }
}
