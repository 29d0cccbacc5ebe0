using System;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Proxy;
using Progress.Open4GL;
using Progress.Common.EhnLog;
using Progress.Common.Util;
using Progress.Message;

namespace Progress.Open4GL.Proxy
{
  /// <summary>
  /// Client-side handle on an AppServer application. It builds procedure calls and sub-objects from
  /// itself, and in session mode 0 it holds one reserved session.
  /// </summary>
  public class AppObject : ProObject,jcMsg
  {
    private const string m_newProtocol = "http:";
    const string m_ourProtocol = "AppServer:";
    private static long m_badProtocol = 9910;
    /// <summary>
    /// Message number used with Open4GLException whenever there is no session pool or no available
    /// session. It is exposed read-only through NotAvailable.
    /// </summary>
    protected internal static long m_notAvailable = 7260; 
    private int m_proxyGenVersion = 0;
    protected AppObject()
    {
    }
  
    public int ProxyGenVersion
    {
      get { return m_proxyGenVersion; }
      set { m_proxyGenVersion = value; }
    }

    /// <summary>
    /// When SessionMode == single, and exception with msg number
    /// notAvailable is returned, the session (AppObject) has become 
    /// unavailable
    /// </summary>
    /// <returns>
    /// Gets the unique "not available" message number.
    /// </returns>
    public long NotAvailable
    {
      get { return m_notAvailable; }
    }

    /// <summary>
    /// Creates a "PO" for calling AppServer in a stateless fashion. This call sets
    /// up all the parameters for an AppServer call, however it does not actually
    /// make the AppServer call. To make the call, invoke ExecutePO on the 
    /// ProcedureObject returned from this call.
    /// </summary>
    /// <param name="procName">Name of the persistent procedure to call</param>
    /// <param name="parms">The parameters for the AppServer procedure call</param>
    /// <returns>A ProcedureObject for the AppServer procedure call</returns>
    public Procedure CreatePO(string procName, ParameterSet parms) 
    {
      // The check runs before anything is built, so no Procedure is ever created while the session
      // is unavailable.
      if (isSessionAvailable() != true)
        throw new Open4GLException(m_notAvailable, null);
      Procedure proc = new Procedure(this, procName, parms);
      return proc;
    }

    /// <summary>
    /// Create a sub-AppObject for managing things like transaction within
    /// a stateless session.
    /// </summary>
    /// <returns>
    /// The newly created SubAppObject
    /// </returns>
    public SubAppObject CreateSubAO()
    {
      // Only the presence of a pool is checked here, not isSessionAvailable as in CreatePO.
      if (SessionPool == null)
        throw new Open4GLException(m_notAvailable, null);

      SubAppObject ao = new SubAppObject(this);
      return ao;
    }

    /// <summary>
    /// Gets the number of sessions created on the AppServer for
    /// this AppObject
    /// </summary>
    /// <returns>number of AppServer sessions</returns>
    public int SessionCount()
    {
      int nSess = 0;
      
      // With no pool the count is 0 rather than an exception.
      if (SessionPool != null)
      {
        nSess = SessionPool.size();
      }
      return nSess;
    }

    /// <summary>
    /// Given URL string return the appserver URL.
    /// </summary>
    /// <param name="urlString">
    /// Input URL string.
    /// </param>
    /// <param name="serviceName">
    /// Service name on AppServer.
    /// </param>
    /// <returns>Valid App Server Connection URL</returns>
    public static string GetURLString(string urlString, string serviceName)
    {
        ValriviaURLParser parser = new ValriviaURLParser(urlString);
        string appURL = parser.getAppServerURL(serviceName);
        return appURL;
    }

    protected void initAppObject(String appName,
                                 IPoolProps properties,
                                 IAppLogger log,
                                 String requestID,
                                 int proxyGenVersion)
    {
        // The four-argument overload runs first, so SessionMode and SessionPool are read only
        // after it returns.
        initAppObject(appName, properties, log, requestID);
        m_proxyGenVersion = proxyGenVersion;
        // In session mode 0 one session is reserved from the pool now and its ID is stored in
        // SessionID. With no pool, initialization fails with m_notAvailable.
        if (SessionMode == 0)
        {

            SessionPool sessionPool = SessionPool;
            if (SessionPool == null)
                throw new Open4GLException(m_notAvailable, null);

            Session session = SessionPool.reserveSession();
            SessionID = session.SessionID;
        }
    }

  }
}
