using System;
using System.Threading;
using Progress.Common.EhnLog;
using Progress.Message;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Proxy
{
/// <summary>
/// Base of the proxy objects (AppObject, Procedure): holds the session pool
/// of the application, the session model and, when the object is bound to a
/// session, its session ID; runs the non-persistent procedures.
/// </summary>
public class ProObject : IDisposable
{
	private const int SESSION_MODEL_BY_PROPERTY = 0;

	/// <summary>Message number thrown when the proxy and the runtime versions differ.</summary>
	protected static long WrongProxyVer = jcMsg_Fields.jcMSG077;
	protected internal static long m_notAvailable = jcMsg_Fields.jcMSG078;
	private static int s_requestCount = 0;

	private SessionPool m_sessionPool;
	private IPoolProps m_properties;
	private IAppLogger m_log;
	private string m_appName;
	private int m_sessionMode;
	private string m_sessionID;
	private bool m_ownSession;	// m_sessionID was reserved by this object

	protected ProObject()
	{
	}

	/// <summary>Creates an object that runs on the session pool and session of proxyObj.</summary>
	public ProObject(ProObject proxyObj, string objType)
	{
		initFrom(proxyObj);
	}

	protected void initFrom(ProObject proxyObj)
	{
		m_sessionPool = proxyObj.m_sessionPool;
		m_properties = proxyObj.m_properties;
		m_log = proxyObj.m_log;
		m_appName = proxyObj.m_appName;
		m_sessionMode = proxyObj.m_sessionMode;
		m_sessionID = proxyObj.m_sessionID;
		if (m_sessionPool != null)
			m_sessionPool.addReference();
	}

	/// <summary>
	/// Creates (or takes from the properties) the session pool of the application.
	/// </summary>
	protected void initAppObject(string appName, IPoolProps properties, IAppLogger log, string requestID)
	{
		m_appName = appName;
		m_properties = properties;
		m_log = log;
		m_sessionMode = properties.GetIntProperty("PROGRESS.Session.SessionModel");
		m_sessionPool = SessionPool.createPool(appName, properties, log, requestID);
		m_sessionPool.addReference();
	}

	public SessionPool SessionPool
	{
		get { return m_sessionPool; }
	}

	public IPoolProps Properties
	{
		get { return m_properties; }
	}

	/// <summary>0: session-managed (bound to SessionID), 1: session-free (a session per request).</summary>
	public int SessionMode
	{
		get { return m_sessionMode; }
		protected set { m_sessionMode = value; }
	}

	/// <summary>The session this object is bound to; setting it binds a session this object reserved.</summary>
	public string SessionID
	{
		get { return m_sessionID; }
		protected set { m_sessionID = value; m_ownSession = true; }
	}

	public long NotAvailable
	{
		get { return m_notAvailable; }
	}

	public bool isSessionAvailable()
	{
		if (m_sessionPool == null)
			return false;
		if (m_sessionMode != SESSION_MODEL_BY_PROPERTY)
			return true;
		try
		{
			return m_sessionID != null && m_sessionPool.getSession(m_sessionID).isConnected();
		}
		catch (SessionPool.SessionPoolException)
		{
			return false;
		}
	}

	protected static string newRequestID(IPoolProps properties)
	{
		string uuid = properties == null ? null : properties.GetStringProperty("PROGRESS.Session.UUID");
		return uuid + ":" + Interlocked.Increment(ref s_requestCount);
	}

	public virtual RqContext runProcedure(string procName, ParameterSet _params)
	{
		return runProcedure(newRequestID(Properties), procName, _params, null);
	}

	public virtual RqContext runProcedure(string requestID, string procName, ParameterSet _params)
	{
		return runProcedure(requestID, procName, _params, null);
	}

	public virtual RqContext runProcedure(string procName, ParameterSet _params, MetaSchema schema)
	{
		return runProcedure(newRequestID(Properties), procName, _params, schema);
	}

	/// <summary>
	/// Runs an external procedure. Session-managed, on the bound session
	/// (returns null); session-free, on a session reserved for the request,
	/// which the returned RqContext releases.
	/// </summary>
	public virtual RqContext runProcedure(string requestID, string procName, ParameterSet _params, MetaSchema schema)
	{
		if (m_sessionPool == null)
			throw new Open4GLException(m_notAvailable, null);
		if (m_sessionMode == SESSION_MODEL_BY_PROPERTY)
		{
			if (m_sessionID == null)
				throw new Open4GLException(m_notAvailable, null);
			m_sessionPool.getSession(m_sessionID).runProcedure(requestID, procName, _params, null, schema);
			return null;
		}
		Session session = m_sessionPool.reserveSession();
		try
		{
			session.runProcedure(requestID, procName, _params, null, schema);
		}
		catch (Exception)
		{
			m_sessionPool.releaseSession(session.SessionID);
			throw;
		}
		return new RqContext(requestID, m_appName, m_sessionPool, session.SessionID, _params, m_log);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>Releases the session this object reserved and its reference to the pool.</summary>
	protected virtual void Dispose(bool disposing)
	{
		SessionPool pool = m_sessionPool;
		if (pool == null)
			return;
		m_sessionPool = null;
		try
		{
			if (m_ownSession && m_sessionID != null)
				pool.releaseSession(m_sessionID);
		}
		finally
		{
			m_sessionID = null;
			pool.deleteReference();
		}
	}
}
}
