using System;
using Progress.Open4GL;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Proxy
{
	/// <summary>
	/// This class represents an AppServer session with fixed connection parameters.
	/// Additional connection parameters can be optionally set in the 
	/// standard .NET configuration file using a similar naming convention 
	/// defined in RunTimeProperties.cs
	/// All methods and properties are inherited from AppObject.
	/// </summary>
	public class OpenAppObject : AppObject
	{
	  /// <summary>
	  /// Must equal RunTimeProperties.DynamicApiVersion, or every constructor throws before
	  /// connecting.
	  /// </summary>
	  private const int PROXY_VER = 5;
	  private static int proxyGenVersion = 1;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="connectObj">Connection object containing AppServer session connection parameters</param>
	/// <param name="appService">Name of PAS instance</param>
	  public OpenAppObject(Connection connectObj, String appService)
	  {
	  	try
	  	{
	  		if (RunTimeProperties.DynamicApiVersion != PROXY_VER)
	  			  throw new Open4GLException(WrongProxyVer, null);
			if (connectObj.Url == null || connectObj.Url.Equals(""))
					connectObj.Url = "AppServer://localhost:5162/" + (appService);
	  		// ReleaseConnection is not called in this constructor, so the caller keeps ownership
	  		// of connectObj and its pool reference.
	  		this.initAppObject(appService, connectObj,
	  							RunTimeProperties.tracer, null, proxyGenVersion);
		}
		catch(Exception e)
		{
			throw e;
		}
	  }

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="urlString">AppServer connection URL</param>
	/// <param name="userId">AppServer user Id</param>
	/// <param name="password">AppServer password</param>
	/// <param name="appServerInfo">AppServer information to be passed to _oeusrhk.p</param>
	/// <param name="appService">Name of the AppServer instance</param>
	  public OpenAppObject(String urlString,
					   String userId,
					   String password,
					   String appServerInfo,
					   String appService)
	  {
	  	try
	  	{
	  		if (RunTimeProperties.DynamicApiVersion != PROXY_VER)
	  			  throw new Open4GLException(WrongProxyVer, null);
			if (urlString == null || urlString.Equals(""))
				urlString = "AppServer://localhost:5162/" + appService;
	  		// This Connection takes the static runtime properties as its parent.
	  		Connection connectObj = new Connection(urlString, userId, password, appServerInfo);
	  		this.initAppObject(appService, connectObj,
	  							RunTimeProperties.tracer, null, proxyGenVersion);
	  		// The Connection is local to this constructor. Any pool reference it took is released
	  		// here rather than left to the finalizer.
	  		connectObj.ReleaseConnection();
		}
		catch(Exception e)
		{
			throw e;
		}
	  }

	/// <summary>
	/// Constructor. This sets a default Connection URL.
	/// </summary>
	/// <param name="userId">AppServer user Id</param>
	/// <param name="password">AppServer password</param>
	/// <param name="appServerInfo">AppServer information to be passed to _oeusrhk.p</param>
	/// <param name="appService">Name of the AppServer instance</param>
	  public OpenAppObject(String userId,
					   String password,
					   String appServerInfo,
					   String appService)
	  {
	  	try
	  	{
	  		if (RunTimeProperties.DynamicApiVersion != PROXY_VER)
	  			  throw new Open4GLException(WrongProxyVer, null);
	  		// The URL is always built from appService, and there is no parameter to override it.
	  		Connection connectObj = new Connection("AppServer://localhost:5162/" + appService,
	  						userId, password, appServerInfo);
	  		this.initAppObject(appService, connectObj,
	  							RunTimeProperties.tracer, null, proxyGenVersion);
	  		connectObj.ReleaseConnection();
		}
		catch(Exception e)
		{
			throw e;
		}
	  }

	/// <summary>
	/// Constructor. This sets a default Connection URL.
	/// </summary>
	/// <param name="appService">Name of the AppServer instance</param>
	  public OpenAppObject(String appService)
	  {
	  	try
	  	{
	  		if (RunTimeProperties.DynamicApiVersion != PROXY_VER)
	  			  throw new Open4GLException(WrongProxyVer, null);
	  		// The nulls are stored as "" by the Connection setters.
	  		Connection connectObj = new Connection("AppServer://localhost:5162/" + appService,
	  								null, null, null);
	  		this.initAppObject(appService, connectObj,
	  							RunTimeProperties.tracer, null, proxyGenVersion);
	  		connectObj.ReleaseConnection();
		}
		catch(Exception e)
		{
			throw e;
		}
	  }

	/// <summary>
	/// Create an instance of an OpenProcObject.
	/// </summary>
	/// <param name="procName">Name of the AppServer stored procedure OR Progress.Open4GL.dll file</param>
	/// <param name="paramArray">Object passed to the AppServer stored procedure. In the Progress stored procedure this will appear as an INPUT pararmeter of type JAVA</param>
	  public OpenProcObject CreatePO(String procName,
							    ParamArray paramArray)
	  {
	  	return new OpenProcObject(this, procName, paramArray);
	  }

	/// <summary>
	/// Create an instance of an OpenProcObject.
	/// </summary>
	/// <param name="procName">Name of the AppServer stored procedure OR Progress.Open4GL.dll file</param>
	  public OpenProcObject CreatePO(String procName)
	  {
	  	// State model 11 (singleton) is the default when none is given.
	  	return new OpenProcObject(this, procName,
	  						11);
	  }

	/// <summary>
	/// Create an instance of an OpenProcObject.
	/// </summary>
	/// <param name="procName">Name of the AppServer stored procedure OR Progress.Open4GL.dll file</param>
	/// <param name="stateModel">State model of the procedure (11: singleton, 9: single run)</param>
	  public OpenProcObject CreatePO(String procName,
							    Int32 stateModel)
	  {
	  	return new OpenProcObject(this, procName, stateModel);
	  }

	/// <summary>
	/// Create an instance of an OpenProcObject.
	/// </summary>
	/// <param name="procName">Name of the AppServer stored procedure OR Progress.Open4GL.dll file</param>
	/// <param name="procType">
	/// PERSISTENT - returns a stateful client handle and legacy behavior
	/// SINGLETON - returns a Singleton client handle with legacy behavior
	/// SINGLERUN - returns a SingleRun client object instead of a handle
	/// </param>
	  public OpenProcObject CreatePO(String procName, 
	  							ProcedureType procType)
	  {
	  	OpenProcObject po = null;

	  	// Any value other than SingleRun or Singleton takes the persistent path, which passes an
	  	// empty ParamArray instead of a state model.
	  	if (procType == ProcedureType.SingleRun)
	  		po = this.CreatePO(procName, 
	  							9);
	  	else if (procType == ProcedureType.Singleton)
	  		po = this.CreatePO(procName, 
	  							11);
	  	else
	  		po = this.CreatePO(procName, new ParamArray(0));

	  	return po;
	  }

	  /// <summary>
	  /// Run an anonymous AppServer procedure..
	  /// </summary>
	  /// <param name="procName">Name of the AppServer stored procedure OR Progress.Open4GL.dll file</param>
	  /// <param name="paramArray">Object passed to the AppServer stored procedure. In the Progress stored procedure this will appear as an INPUT pararmeter of type JAVA</param>
	  /// <exception cref="Open4GLException">May throw an Open4GLException if procedure includes OUTPUT PARAMETERS or PARAMETER BUFFERS</exception>
	  public void RunProc(String procName, ParamArray paramArray)
	  {
        RqContext rqCtx = null;

	  	if (!isSessionAvailable())
	  		throw new Open4GLException(NotAvailable, null);

	  	if (paramArray.MetaSchema == null)
      		rqCtx = runProcedure(procName, paramArray.ParamSet);
      	else
      		rqCtx = runProcedure(procName, paramArray.ParamSet, paramArray.MetaSchema);
      	// The request context is released before the fill-error check, so it is freed even when
      	// the exception below is thrown.
      	if (rqCtx != null)
      		rqCtx._release();
      	// Fill errors are reported only after the call has completed, as error 38 carrying the
      	// collected error text.
      	if (paramArray.ParamSet.DataSetFillErrors > 0)
	         throw new Open4GLException(38L /*DATASET_FILL_ERRORS*/,
	         				new System.Object[] {paramArray.ParamSet.DataSetFillErrorString});
	  }


	}
}
