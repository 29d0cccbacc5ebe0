/* RqContext
 * This is context data that is "pushed" to a thread when it is assigned a request
 */

using System;
using Progress.Common.EhnLog;
using JCMsg = Progress.Message.JCMsg;

namespace Progress.Open4GL.DynamicAPI
{
	/// <summary>
	/// Per-request state handed to the thread that serves a request. It holds one reference on its
	/// session pool from construction until Release.
	/// </summary>
	public class RqContext : Progress.Message.jcMsg
	{
		private string	   m_requestID     = null;
		private string	   m_appName       = null;
		private string	   m_sessionID     = null;
		private SessionPool    m_sessionPool   = null;
		private ParameterSet   m_parameterSet  = null;
		private IAppLogger     m_log           = null;
		private long	   m_tsCreated     = 0;
		// subsystem id for logging, and entry levels
		private int	   m_subsystemID   = 0;
		private long	   m_poolLogEntries    = 0L;
		private long	   m_refcntLogEntries  = 0L;
		private bool           m_isWSA = false;
		
		protected internal static long m_notAvailable = 7260;
		
		public virtual string RequestID
		{
			get
			{
				return m_requestID;
			}
			
		}
		/// <summary>
		/// Throws Open4GLException with m_notAvailable when there is no pool or session id, which
		/// is always the case after Release.
		/// </summary>
		public virtual Session Session
		{
			get
			{
				if (m_sessionPool == null || m_sessionID == null)
					throw new Exceptions.Open4GLException(m_notAvailable, null);
				return m_sessionPool.getSession(m_sessionID);
			}
			
		}
		public virtual ParameterSet ParameterSet
		{
			get
			{
				return m_parameterSet;
			}
			
		}
		
		public RqContext(string requestID, string appName, SessionPool sessionPool, string sessionID, ParameterSet parameterSet, IAppLogger log)
		{
			m_requestID = requestID;
			m_appName = appName;
			m_sessionPool = sessionPool;
			m_sessionID = sessionID;
			m_parameterSet = parameterSet;
			m_log = log;
			
			if (m_isWSA) 
			{
				/// LOGGING
				if (m_log.ifLogExtended(2L, 1) &&
					m_log.ifLogExtended(8L, 3)) 
				{
					m_log.logExtended(m_subsystemID, m_appName + @" : addReference() to " + m_sessionPool);
				}
				/// LOGGING
				
			}
			
			// sessionPool must not be null here. The reference taken here is only given back in
			// Release.
			m_sessionPool.addReference();
			
			// Milliseconds since the Unix epoch on the local clock. Ticks are 100 ns, so dividing
			// by 10000 turns 15000000 ticks into 1500 ms.
			m_tsCreated = (System.DateTime.Now.Ticks - new System.DateTime(1970, 1, 1).Ticks) / 10000;
			
		}
		
		[CLSCompliant(false)] 
		public virtual void  _release()
		{
			Release();
		}
		
		/// <summary>
		/// Releases the session, then drops the pool reference. Clearing m_sessionID and
		/// m_sessionPool makes a second call, or a later Session read, throw instead of releasing
		/// twice.
		/// </summary>
		public virtual void  Release()
		{
			if (m_sessionPool == null || m_sessionID == null)
				throw new Exceptions.Open4GLException(m_notAvailable, null);
			m_sessionPool.releaseSession(m_sessionID);
			m_sessionID = null;
			
			if (m_isWSA) 
			{
				/// LOGGING
				if (m_log.ifLogExtended(2L, 1) &&
					m_log.ifLogExtended(8L, 3)) 
				{
					m_log.logExtended(m_subsystemID, m_appName + @" : deleteReference() to " + m_sessionPool);
				}
				/// LOGGING
				
			}
			
			// a session is being used by the thread (in familyqueue), the session pool
			// cannot be purged until the thread is finished according to the reference count
			
			m_sessionPool.deleteReference();
			
			// this will cause things to punk if someone still refers to it
			m_sessionPool = null;
		}
		
		public virtual long get_tsCreated()
		{
			return m_tsCreated;
		}
		
		/// <summary> The logger passed in does not have the subsystem in its context, so
		/// find out from the context now.  Maybe this would be better done with
		/// a subsystem code on the logger that was passed in?
		/// </summary>
		private void  initializeLogging(IAppLogger log)
		{
			// Picks the logging subsystem from the logger's context name. Only "Wsa" turns on
			// extended pool and reference-count logging.
			String subSystem = log.LogContext.LogContextName;
			
			if (subSystem.Equals("Wsa")) 
			{
				m_isWSA			= true;
				
				m_subsystemID		= 1;
				
				m_poolLogEntries	= 2L;
				
				m_refcntLogEntries	= 10L;
			}
			else 
			{
				m_subsystemID		= 0;
				
				m_poolLogEntries	= 0L;
				
				m_refcntLogEntries	= 0L;
			}
		}
	}
}
