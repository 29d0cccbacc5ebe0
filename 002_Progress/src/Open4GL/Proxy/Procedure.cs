using System;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Proxy
{
/// <summary>
/// 	The Procedure class.
/// </summary>
/// <remarks>
/// Purpose:     The Procedure class encapsulates the
///		       runtime operations of a ABL procedure.
/// </remarks>
public class Procedure : ProObject
{
	/// <summary>
	/// State models passed to RunPersistentProcedure; SetProcedureType maps each one to a
	/// ProcedureType.
	/// </summary>
	private const int STATE_PERSISTENT = 1;
	private const int STATE_SINGLE_RUN = 9;
	private const int STATE_SINGLETON = 11;

	/// <summary>
	/// SessionMode values. By property uses the session ID the base object already holds. By proc
	/// reserves a session from the pool.
	/// </summary>
	private const int SESSION_MODEL_BY_PROPERTY = 0;
	private const int SESSION_MODEL_BY_PROC = 1;

	protected internal PersistentProc m_persistProc;	 // the run-time procedure object
	private string m_sessionID;	 // session ID
	private string m_procName;

    public virtual string SessionID {
        get {
            return m_sessionID;
        }
    }

	/// <summary>
	/// Return the run-time procedure object for this object.
	/// </summary>
	/// <returns>PersistentProc</returns>
    public virtual PersistentProc PersistProcObj {
        get {
            return m_persistProc;
        }
        set {
            m_persistProc = value;
        }
    }

	/// <summary>
	/// Return the procedure type of this object: SingleRun,
	///	Persistent or Singleton.
	/// </summary>
	/// <returns>ProcedureType</returns>
    public virtual ProcedureType ProcedureType {
        get {
            return m_procType;
        }
    }

	/// <summary>
	/// Return the procedure handle associated with this object.
	/// The type is returned as a <code>object</code>and must be
	/// cast to the appropriate C# type to be useful to the client AppObject.
	///	</summary>
	/// <returns>Object</returns>
    public virtual object ProcId {
        get {
            if (m_persistProc != null)
            {
                return m_persistProc.ProcId;
            }
            return null;
        }
        // The setter ignores its value; ProcId always comes from the PersistentProc.
        set {
        }
    }

	/// <summary>
	/// Used to indicate that <code>Dispose(bool)</code>has been called.
	/// </summary>
	/// <see cref="Progress.Open4GL.Proxy.ProObject.Dispose()"/>	
	protected bool disposed = false;

	/// <summary>
	/// Stays Persistent unless SetProcedureType is given another known state model.
	/// </summary>
	protected ProcedureType m_procType = ProcedureType.Persistent;



	public Procedure(ProObject proxyObj,
					 string procName,
					 ParameterSet _params) : base(proxyObj, "PO")
	{
        // The procedure runs inside the constructor, so run failures propagate out of it.
        m_persistProc = RunPersistentProcedure(null, procName, _params, null, STATE_PERSISTENT);
	}


	/// <summary>
	/// Nothing runs here. m_persistProc stays null until PersistProcObj is set, and runProcedure
	/// throws until then.
	/// </summary>
	public Procedure(ProObject proxyObj)
		:base(proxyObj, "PO")
	{
	}


	public Procedure(string requestID,
	                 ProObject proxyObj,
					 string procName,
					 ParameterSet _params)
		:base(proxyObj, "PO")
	{
        m_persistProc = RunPersistentProcedure(requestID, procName, _params, null, STATE_PERSISTENT);
	}


	public Procedure(ProObject proxyObj,
					 string procName,
					 ParameterSet _params,
			         MetaSchema schema) : base(proxyObj, "PO")
	{
        m_persistProc = RunPersistentProcedure(null, procName, _params, schema, STATE_PERSISTENT);
   	}


	public Procedure(string requestID,
	                 ProObject proxyObj,
					 string procName,
					 ParameterSet _params,
			         MetaSchema schema)
		:base(proxyObj, "PO")
	{
        m_persistProc = RunPersistentProcedure(requestID, procName, _params, schema, STATE_PERSISTENT);
	}


	/// <summary>
	/// 	Constructor used to create Step Procedures.
	/// </summary>
	/// <remarks>
	/// Used to create	a Step Procedure object. This object is
	///	created and added to the AppObject's eventQueue, and returned
	///	immediately. Upon reading an event from the queue, a SessionManager thread
	///	uses	this object to run the IVK method.
	/// </remarks>	
	public Procedure(ProObject proxyObj,
                     string stateModel): base(proxyObj, "SP")
    {
    }


	/// <summary>
	/// 	Initiates a run-time procedure from a Procedure object. 
	/// </summary>
	/// <remarks>
	/// This method initiates the run-time procedure <code>procName</code>, passing
	///	input paramaters and accepting return and output paramaters through the
	///	ParameterSet object <code>params</code>. A Dataset may also be passed
	///	using the MetaSchema object <code>schema</code>.
	///
	/// Returns:     Nothing.  The Procedure object state is set and if a session was
	///	   reserved the manager reference is saved.
	/// </remarks>

	public override RqContext runProcedure(string procName, ParameterSet _params)
	{
		return runProcedure(newRequestID(Properties), procName, _params, null);
	}


	public override RqContext runProcedure(string requestID, string procName, ParameterSet _params)
	{
		return runProcedure(requestID, procName, _params, null);
	}


	public override RqContext runProcedure(string procName, ParameterSet _params, MetaSchema schema)
	{
		return runProcedure(newRequestID(Properties), procName, _params,schema);
	}
	
	
	public override RqContext runProcedure(string requestID, string procName, ParameterSet _params, MetaSchema schema)
	{
        if (m_persistProc == null)
            throw new Open4GLException(m_notAvailable, null);

		try
		{
			m_persistProc.runProcedure(requestID, procName, _params, schema);
		}
		catch (Open4GLException jex)
		{
            // The session may be released before the exception is rethrown.
            CleanupFailedRequest(jex, procName);
            throw jex;
		}
		// Always returns null; results come back through _params.
		return null;
	}


	/// <summary>
	///	  This method deletes the run-time procedure from the
	///	session. The session is released if the session model
	///	is per procedure. The method sets internal state,
	///	freeing the Procedure object for another use.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposed)
			return;
		try
		{
            // If this throws, disposed stays false and base.Dispose still runs in finally, so a
            // later Dispose call tries the cleanup again.
            if (SessionPool == null)
                throw new Open4GLException(m_notAvailable, null);
			if (m_persistProc != null)
				m_persistProc.delete();

			// Only the by-proc model releases the session here. Under by-property the session ID
			// came from the base object and is left alone.
			if (SessionMode == SESSION_MODEL_BY_PROC &&
			                   m_sessionID != null )
			{
				SessionPool.releaseSession(m_sessionID);
			}
			disposed = true;
		}
		finally
		{
			base.Dispose(disposing);
		}
	}


    public virtual PersistentProc RunPersistentProcedure(string procName,
        ParameterSet _params) {
			return RunPersistentProcedure(
                newRequestID(Properties), procName, _params, null, STATE_PERSISTENT);
        }
    
    public virtual PersistentProc RunPersistentProcedure(string procName,
        ParameterSet _params, MetaSchema schema) {
			return RunPersistentProcedure(
                    newRequestID(Properties), procName,
                        _params, schema, STATE_PERSISTENT);
        }
    
    public virtual PersistentProc RunPersistentProcedure(string procName,
        int stateModel) {
			return RunPersistentProcedure(
				newRequestID(Properties),
                procName, null, null, stateModel);
        }

    /// <summary>
	///	Send an event message to the SessionManager to run
	///	a persistent procedure
	/// </summary>
	///	<remarks>
	/// This method does the bulk of work for the class. It calls the SessionManager
	///	to run the procedure (if the caller requests a run of a persistent
	///	procedure). All other methods of this class call this one in the
	///	final analysis.
	///
	///	The method gets the session pool associated with the AppObject,
	///	obtains a session and runs the procedure on it.
	/// </remarks>

    private PersistentProc RunPersistentProcedure(string requestID,
                         string procName,
                         ParameterSet _params,
                         MetaSchema schema, int stateModel)
    {
        // The type is set before any session work, so ProcedureType reflects stateModel even if
        // the run then fails.
        SetProcedureType(stateModel);

        SessionPool _sessPool = SessionPool;
        if (_sessPool == null)
            throw new Open4GLException(m_notAvailable, null);

        Session session;
        string sessId;
        if (SessionMode == SESSION_MODEL_BY_PROPERTY)
        {
            // Under by-property there must already be a session ID on the base object; without one
            // the call throws.
            sessId = base.SessionID;
            if (sessId == null)
                throw new Open4GLException(m_notAvailable, null);

            session = _sessPool.getSession(sessId);
        }
        else
        {
            // If the session is just created here, it is a newly created 
            // session.  There is no need to release it when disposed.
            session = _sessPool.reserveSession();
            sessId = session.SessionID;
        }
        // The ID is saved before the run, so CleanupFailedRequest and Dispose can find the session
        // if the run fails.
        m_sessionID = sessId;

        PersistentProc persistProc;
        try
        {
            // Only the persistent model passes requestID, parameters and schema; the other state
            // models run by name alone.
            if (STATE_PERSISTENT == stateModel)
            {
                persistProc =
                    session.runPersistentProcedure(requestID, procName, _params, schema);
            }
            else
            {
                persistProc = session.runPersistentProcedure(procName, stateModel);
            }
        }
        catch (Open4GLException jex)
        {
            CleanupFailedRequest(jex, procName);
            throw jex;
        }
        return persistProc;
    }

	private void SetProcedureType(int stateModel)
	{
		// State values other than these three leave m_procType unchanged.
		switch(stateModel)
		{
		case STATE_SINGLE_RUN:
			m_procType = ProcedureType.SingleRun;
			break;
		case STATE_SINGLETON:
			m_procType = ProcedureType.Singleton;
			break;
		case STATE_PERSISTENT:
			m_procType = ProcedureType.Persistent;
			break;
		}
	}


	/// <summary>
	/// Releases the session only if it has lost its connection; a session that is still connected
	/// is kept. Lookup and release errors are swallowed, so the caller sees the original exception.
	/// </summary>
	private void CleanupFailedRequest(Exception excpt, string procName)
	{
        SessionPool SessPool = SessionPool;
		if (SessPool == null || m_sessionID == null)
			return;

		Session session;
		try
		{
			session = SessPool.getSession(m_sessionID);
		}
		catch (SessionPool.SessionPoolException )
		{
            // Just ignore if we can't find the session.  It has
            // been released or deleted.
			return;
		}
		if (!session.isConnected())
		{
			// If the session is no longer connected, release it.
			try
			{
				SessPool.releaseSession(m_sessionID);
			}
			catch (Exception )
			{
				// ignore here
			}
			// The ID is cleared so Dispose does not try to release the session again.
			m_sessionID = null;
		}
        return;
    }
}
}
