using Progress.Open4GL.DynamicAPI;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;

namespace Progress.Open4GL.Proxy
{
	/// <summary>
	/// Property bag for one AppServer session. Each typed property reads and writes one
	/// "PROGRESS.Session.*" key. A key not set on this instance is looked up on the parent chain.
	/// Booleans are stored as int 1 or 0.
	/// </summary>
	public class Connection : IPoolProps, IDisposable
	{
		//  The following properties are a 1-to-1 mapping for RunTime.Properties
		//  BE SURE TO KEEP THIS LIST IN SYNC
		//*********************************************
		//1-to-1 mapping for RunTime.Properties
		//*********************************************
		    public String Url
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.Url");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.Url", value);
		        }
		    }
		    public String Userid
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.UserId");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.UserId", value);
		        }
		    }
		    public String Password
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.Password");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.Password", value);
		        }
		    }
		    public String AppServerInfo
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.AppServerInfo");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.AppServerInfo", value);
		        }
		    }
		    /// <summary>
		    /// The default for this key is int 0, so the getter reads false until the setter stores
		    /// 1.
		    /// </summary>
		    public bool WaitIfBusy
		    {
		        get
		        {
		            return this.GetBooleanProperty("PROGRESS.Session.WaitIfBusy");
		        }
		        set
		        {
		            this.SetBooleanProperty("PROGRESS.Session.WaitIfBusy", value);
		        }
		    }
		    public String ProxyHost
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.ProxyHost");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.ProxyHost", value);
		        }
		    }
		    public int ProxyPort
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.ProxyPort");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.ProxyPort", value);
		        }
		    }
		    public bool NoHostVerify
		    {
		        get
		        {
		            return this.GetBooleanProperty("PROGRESS.Session.NoHostVerify");
		        }
		        set
		        {
		            this.SetBooleanProperty("PROGRESS.Session.NoHostVerify", value);
		        }
		    }
		    /// <summary>
		    /// The key is "SSLStrictHostVerify", not the property name. It has no default, so a
		    /// root connection reads false until the setter stores a value.
		    /// </summary>
		    public bool StrictHostVerify
		    {
		        get
		        {
		            return this.GetBooleanProperty("PROGRESS.Session.SSLStrictHostVerify");
		        }
		        set
		        {
		            this.SetBooleanProperty("PROGRESS.Session.SSLStrictHostVerify", value);
		        }
		    }
		    /// <summary>
		    /// No default is added for this key, so on a root connection the getter returns null
		    /// rather than "".
		    /// </summary>
		    public String ServerName
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.ServerName");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.ServerName", value);
		        }
		    }
		    public String SSLProtocols
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.SSLProtocols");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.SSLProtocols", value);
		        }
		    }
		    public String ProxyUserId
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.ProxyUserId");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.ProxyUserId", value);
		        }
		    }
		    public String ProxyPassword
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.ProxyPassword");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.ProxyPassword", value);
		        }
		    }
		    public bool NoSslSessionReuse
		    {
		        get
		        {
		            return this.GetBooleanProperty("PROGRESS.Session.NoSslSessionReuse");
		        }
		        set
		        {
		            this.SetBooleanProperty("PROGRESS.Session.NoSslSessionReuse", value);
		        }
		    }
		    public int SessionModel
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.SessionModel");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.SessionModel", value);
		        }
		    }
		    public int InitialConnections
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.InitialConnections");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.InitialConnections", value);
		        }
		    }
		    public int MinConnections
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.MinConnections");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.MinConnections", value);
		        }
		    }
		    public int MaxConnections
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.MaxConnections");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.MaxConnections", value);
		        }
		    }
		    public int IdleConnectionTimeout
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.IdleConnectionTimeout");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.IdleConnectionTimeout", value);
		        }
		    }
		    public int ConnectionLifetime
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.ConnectionLifetime");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.ConnectionLifetime", value);
		        }
		    }
		    public int NsClientMinPort
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.NsClientMinPort");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.NsClientMinPort", value);
		        }
		    }
		    public int NsClientMaxPort
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.NsClientMaxPort");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.NsClientMaxPort", value);
		        }
		    }
		    public int NsClientPortRetry
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.NsClientPortRetry");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.NsClientPortRetry", value);
		        }
		    }
		    public int NsClientPortRetryInterval
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.NsClientPortRetryInterval");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.NsClientPortRetryInterval", value);
		        }
		    }
		    public int NsClientPicklistSize
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.NsClientPicklistSize");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.NsClientPicklistSize", value);
		        }
		    }
		    public int NsClientPicklistExpiration
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.NsClientPicklistExpiration");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.NsClientPicklistExpiration", value);
		        }
		    }
		    public int RequestWaitTimeout
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.RequestWaitTimeout");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.RequestWaitTimeout", value);
		        }
		    }
		    public String UUID
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.UUID");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.UUID", value);
		        }
		    }
		    /// <summary>
		    /// The key spelling is "LogFileName". It must match the default added in
		    /// initializeDefaultProperties.
		    /// </summary>
		    public String LogfileName
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.LogFileName");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.LogFileName", value);
		        }
		    }
		    public int LoggingLevel
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.LoggingLevel");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.LoggingLevel", value);
		        }
		    }
		    /// <summary>
		    /// The key is "LoggingEntryTypes", which differs from the property name.
		    /// </summary>
		    public String LogEntryTypes
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.LoggingEntryTypes");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.LoggingEntryTypes", value);
		        }
		    }
		    public int SocketTimeout
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.SocketTimeout");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.SocketTimeout", value);
		        }
		    }
		    public int ConnectionTimeout
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.ConnectionTimeout");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.ConnectionTimeout", value);
		        }
		    }
		    public int TcpClientRetry
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.TcpClientRetry");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.TcpClientRetry", value);
		        }
		    }
		    public int TcpClientRetryInterval
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.TcpClientRetryInterval");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.TcpClientRetryInterval", value);
		        }
		    }
		    public String AppServerKeepalive
		    {
		        get
		        {
		            return this.GetStringProperty("PROGRESS.Session.AppServerKeepalive");
		        }
		        set
		        {
		            this.SetStringProperty("PROGRESS.Session.AppServerKeepalive", value);
		        }
		    }
		    public int ClientASKActivityTimeout
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.ClientASKActivityTimeout");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.ClientASKActivityTimeout", value);
		        }
		    }
		    public int ClientASKResponseTimeout
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.ClientASKResponseTimeout");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.ClientASKResponseTimeout", value);
		        }
		    }
		    /// <summary>
		    /// The key is "EnableCompression". Its default is stored as a bool, and
		    /// GetBooleanProperty accepts only Int32 values, so this reads false until the setter
		    /// stores 1.
		    /// </summary>
		    public bool CompressionEnabled
		    {
		        get
		        {
		            return this.GetBooleanProperty("PROGRESS.Session.EnableCompression");
		        }
		        set
		        {
		            this.SetBooleanProperty("PROGRESS.Session.EnableCompression", value);
		        }
		    }
		    public int CompressionThreshold
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.CompressionThreshold");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.CompressionThreshold", value);
		        }
		    }
		    public int CompressionLevel
		    {
		        get
		        {
		            return this.GetIntProperty("PROGRESS.Session.CompressionLevel");
		        }
		        set
		        {
		            this.SetIntProperty("PROGRESS.Session.CompressionLevel", value);
		        }
		    }
		//*********************************************
		  // This member is a Hashtable of runTimeProperties
		  //
		  static public bool boolTcpClientRetry = false;// Check whether user has configured this property
		  static public bool boolTcpClientRetryInterval = false;// Check whether user has configured this property
		  /// <summary>
		  /// Holds only the values set on this instance. Missing keys fall through to m_parent.
		  /// </summary>
		  private Hashtable m_props = null;
		  /// <summary>
		  /// Fallback for lookups. It is null for a root connection, which holds the defaults
		  /// itself.
		  /// </summary>
		  private Connection m_parent = null;
		  private Progress.Open4GL.DynamicAPI.SessionPool m_sessionPool = null;

		  /// <summary>
		  /// Cached and updated in place by getLocalVersionInfo, so every caller shares one
		  /// instance.
		  /// </summary>
		  private OEVersionInfo localVersionInfo = null;
		  private OEVersionInfo remoteVersionInfo = null;

		  
		  /// <summary>
		  /// Constructor.
		  /// </summary>
		  /// <param name="parent">Parent connection for property overrides</param>
		  public Connection(Connection parent)
		  {
			// A null parent makes this a root connection with its own defaults.
			init(parent);
		  }

		  /// <summary>
		  /// Constructor.
		  /// </summary>
		  /// <param name="urlString">AppServer URL</param>
		  /// <param name="userId">AppServer user Id</param>
		  /// <param name="password">AppServer password</param>
		  /// <param name="appServerInfo">AppServer information to be passed to _oeusrhk.p</param>
		  public Connection(String urlString, String userId, String password, String appServerInfo)
		  {
		    // The static runtime properties become the parent. The four setters below store local
		    // overrides, and null arguments are stored as "".
		    init(RunTimeProperties.GetStaticProperties());
			Url = urlString;
		    Userid = userId;
		    Password = password;
		    AppServerInfo = appServerInfo;
		  }

		  /// <summary>
		  /// Constructor.
		  /// </summary>
		  /// <param name="userId">AppServer user Id</param>
		  /// <param name="password">AppServer password</param>
		  /// <param name="appServerInfo">AppServer information to be passed to _oeusrhk.p</param>
		  public Connection(String userId, String password, String appServerInfo)
		  {
		    // Url is not set here, so it is read from the static runtime properties.
		    init(RunTimeProperties.GetStaticProperties());
		    Userid = userId;
		    Password = password;
		    AppServerInfo = appServerInfo;
		  }
		/// <summary>
		  /// Initilaizes this connection.
		  /// </summary>
		  /// <param name="parent">Parent connection for property overrides</param>
		private void init(Connection parent)
		  {
		    // Only a root connection gets defaults. A child starts empty, so every unset key falls
		    // through to its parent.
		    m_parent = parent;
		    if (parent == null)
		    {
		      m_props = new Hashtable();
		      initializeDefaultProperties();
		    }
		    else
		      m_props = new Hashtable();
		  }

		  //You can use any string key you want for your properties
		  //There is a long list of standard ones shown below.  These
		  //values can be overridden in your application by
		  //using the setRuntimeProperty method.  You can also put
		  //them into your app.config property file.

		  private void initializeDefaultProperties() 
		  {
			// Hashtable.Add throws on a duplicate key, so each key may appear only once in this
			// list. Flags are ints (0/1) to suit GetBooleanProperty, except NoSchemaMarshal and
			// EnableCompression, which are stored as bool.
			m_props.Add("runtimePropertyVersion", 5);

		    // Session Properties
		    m_props.Add("PROGRESS.Session.AppServiceProtocol", "Appserver");
		    m_props.Add("PROGRESS.Session.AppServiceHost", "localhost");
		    m_props.Add("PROGRESS.Session.AppServicePort", 5162);
		    m_props.Add("PROGRESS.Session.AppServiceName", "asbroker1");
		    m_props.Add("PROGRESS.Session.MinConnections", 1);
		    m_props.Add("PROGRESS.Session.MaxConnections", 0);
		    m_props.Add("PROGRESS.Session.InitialConnections", 1);
		    m_props.Add("PROGRESS.Session.IdleConnectionTimeout", 0);
		    m_props.Add("PROGRESS.Session.RequestWaitTimeout", -1);
		    m_props.Add("PROGRESS.Session.NsClientMinPort", 0);
		    m_props.Add("PROGRESS.Session.NsClientMaxPort", 0);
		    m_props.Add("PROGRESS.Session.NsClientPortRetry", 3);
		    m_props.Add("PROGRESS.Session.NsClientPortRetryInterval", 200);
		    m_props.Add("PROGRESS.Session.NsClientPicklistSize", 8);
		    m_props.Add("PROGRESS.Session.NsClientPicklistExpiration", 300);
		    m_props.Add("PROGRESS.Session.LoggingLevel", 2);
	        m_props.Add("PROGRESS.Session.LoggingEntryTypes", "O4glDefault");
		    m_props.Add("PROGRESS.Session.SessionModel", 0);  // connection pooling session OFF
		    m_props.Add("PROGRESS.Session.WaitIfBusy", 0);
		    m_props.Add("PROGRESS.Session.ConnectionLifetime", 0);
		    m_props.Add("PROGRESS.Session.MinIdleConnections", 0);
		    m_props.Add("PROGRESS.Session.EnableTracing", 0);
		    m_props.Add("PROGRESS.Session.NoSchemaMarshal", false);
		    m_props.Add("PROGRESS.Session.LogFileName", "");
		    m_props.Add("PROGRESS.Session.ProxyHost", "");
		    m_props.Add("PROGRESS.Session.ProxyPort", 0);
		    m_props.Add("PROGRESS.Session.ProxyUserId", "");
		    m_props.Add("PROGRESS.Session.ProxyPassword", "");
		    m_props.Add("PROGRESS.Session.Url", "");
		    m_props.Add("PROGRESS.Session.UserId", "");
		    m_props.Add("PROGRESS.Session.Password", "");
		    m_props.Add("PROGRESS.Session.AppServerInfo", "");
		    // Each root connection gets a fresh 22-character id.
		    m_props.Add("PROGRESS.Session.UUID", getUUID());

		    m_props.Add("forceAppServerVersion", "V10");
		    
		    // Security Properties
		    m_props.Add("PROGRESS.Session.SSLProtocols", "TLSv1.2");
		    m_props.Add("PROGRESS.Session.NoHostVerify", 0);
		    m_props.Add("PROGRESS.Session.NoSslSessionReuse", 0);

		    // Socket and connection properties
		    m_props.Add("PROGRESS.Session.SocketTimeout", 0);
		    m_props.Add("PROGRESS.Session.ConnectionTimeout", 0);
		    m_props.Add("PROGRESS.Session.HttpTimeout", 0);
		    m_props.Add("PROGRESS.Session.TcpClientRetry", 1000);
		    m_props.Add("PROGRESS.Session.TcpClientRetryInterval", 250);
		    m_props.Add("PROGRESS.Session.AppServerKeepalive", "denyClientASK,allowServerASK");
		    m_props.Add("PROGRESS.Session.ClientASKActivityTimeout", 60);
		    m_props.Add("PROGRESS.Session.ClientASKResponseTimeout", 60);

		    // Compression Properties
		    m_props.Add("PROGRESS.Session.EnableCompression", false);
		    m_props.Add("PROGRESS.Session.CompressionThreshold", 0);
		    m_props.Add("PROGRESS.Session.CompressionLevel", 1);

		    // versioning Properties
		    m_props.Add(IPoolProps_Fields.LOCAL_MAJOR_VERSION, IPoolProps_Fields.DEFAULT_LOCAL_MAJOR_VERSION);
		    m_props.Add(IPoolProps_Fields.LOCAL_MINOR_VERSION, IPoolProps_Fields.DEFAULT_LOCAL_MINOR_VERSION);
		    m_props.Add(IPoolProps_Fields.LOCAL_MAINT_VERSION, IPoolProps_Fields.DEFAULT_LOCAL_MAINT_VERSION);
		    m_props.Add(IPoolProps_Fields.LOCAL_CLIENT_TYPE, IPoolProps_Fields.DEFAULT_LOCAL_CLIENT_TYPE);
		    // This is a separate getUUID call, so the client context id differs from the session
		    // UUID.
		    m_props.Add(IPoolProps_Fields.CLIENT_CONTEXT_ID, getUUID());
		    
		    m_props.Add(IPoolProps_Fields.TCP_KEEPALIVE_TIME, 0);
		    m_props.Add(IPoolProps_Fields.TCP_KEEPALIVE_INTERVAL, 0);
		  }

		  /// <summary>
		  /// SessionPool getter method
		  /// </summary>
		  public Progress.Open4GL.DynamicAPI.SessionPool GetSessionPool()
		  {
		    return this.m_sessionPool;
		  }

		  /// <summary>
		  /// Connection instance references to session pool manager for pool session mode
		  /// </summary>
          /// <param name="sessionPool"></param>
		  public void AddReference(Progress.Open4GL.DynamicAPI.SessionPool sessionPool)
		  {
			  // A pool is kept and referenced only when SessionModel is 1. In any other model the
			  // call does nothing.
			  if (sessionPool != null && GetIntProperty("PROGRESS.Session.SessionModel") == 1)
			  {
				this.m_sessionPool = sessionPool;
				this.m_sessionPool.addReference();
			  }
		  }

		  /// <summary>
		  /// Connection instance release references to session pool manager
		  /// </summary>
		  public void ReleaseConnection()
		  {
			  // Clearing the field makes repeated calls harmless, so Dispose followed by the
			  // finalizer releases only once.
			  if (m_sessionPool != null)
				m_sessionPool.deleteReference();				
			  m_sessionPool = null;
		  }

		 public void Dispose() 
		 {
			ReleaseConnection();
			// The finalizer would only repeat the release just done.
			System.GC.SuppressFinalize(this);
		 }		

		 // destructor 
		 ~Connection() 
		 {
		    // Drops the pool reference if Dispose was never called. This runs on the finalizer
		    // thread.
		    ReleaseConnection();
		 }

		/// <summary>
		/// Generic property setter method.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <param name="propValue">Property value</param>
		/// 
		  public void SetProperty(string propName, 
					   object propValue)
		  {

		    object oldValue = GetProperty(propName);

		    if (propName != null)
		    {
		      // The indexer replaces an existing value, unlike Add. The write goes to this
		      // instance only and shadows any parent value without changing the parent.
		      m_props[propName] = propValue;
		    }
		  }

		/// <summary>
		/// Set property of string type.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <param name="propValue">Property value</param>
		  public object SetStringProperty(string propName, 
						   String propValue)
		  {
		    string propValueCopy;

		    // Null is stored as "". A child that sets null therefore shadows the parent's value
		    // instead of falling through to it.
		    if (propValue == null)
		      propValueCopy = "";
		    else
		      propValueCopy = String.Copy(propValue);
    
		    SetProperty(propName, propValueCopy);
		    return propValueCopy;
		  }


		/// <summary>
		/// Set property of Int type.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <param name="propValue">Property value</param>
		  public object SetIntProperty(string propName, 
					    int propValue)
		  {
  			// propName is dereferenced here, so a null name throws. These flags record that the
  			// caller set the value explicitly, as opposed to the default.
  			if(propName.Equals("PROGRESS.Session.TcpClientRetry")) 
            {
				boolTcpClientRetry = true;
		    }
  			if(propName.Equals("PROGRESS.Session.TcpClientRetryInterval")) 
            {
				boolTcpClientRetryInterval = true;
		    }
		      
		      int propValueCopy = propValue;
		    SetProperty(propName, propValueCopy);
		    return propValueCopy;
		  }

		/// <summary>
		/// Set property of Long type.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <param name="propValue">Property value</param>
		  public object SetLongProperty(string propName, 
					     long propValue) 
		  {
		      long propValueCopy = propValue;
		    SetProperty(propName, propValueCopy);
		    return propValueCopy;
		  }

		/// <summary>
		/// Set property of bool type.
		/// </summary>
		/// <param name="propName">Property name</param>
		/// <param name="propValue">Property value</param>
		  public object SetBooleanProperty(string propName, 
						    bool propValue)
		  {
		      // Stored as int so that GetBooleanProperty and GetIntProperty both read it. For
		      // example, true is stored as 1.
		      int propValueCopy = propValue ? 1 : 0;
		    SetProperty(propName, propValueCopy);
		    return propValueCopy;
		  }



		/// <summary>
		/// Retrieve and return Object.
		/// You must cast result to appropriate type.
		/// </summary>
		/// <param name="propName">Property name</param>
		  public object GetProperty(string propName)

		  {
		    object value = null;
		    value = m_props[propName];
		    
		    // Hashtable returns null for a missing key. The lookup then recurses up the parent
		    // chain until a value is found or the chain ends.
		    if (value == null && (m_parent != null))
		    {
		      value = m_parent.GetProperty(propName);
		    }
		    return value;
		  }

		/// <summary>
		/// Retrieve a String property.
		/// </summary>
		/// <param name="propName">Property name</param>
		  public String GetStringProperty(string propName)
		  {
		      object value = m_props[propName];
		      if (value == null && (m_parent != null))
			  {
				value = m_parent.GetStringProperty(propName);
			  }
		      // Any stored type is converted with ToString. For example, the default port 5162
		      // reads as "5162" and a stored bool reads as "True". A key found nowhere gives null.
		      return (value == null ? null : value.ToString());
		  }

		/// <summary>
		/// Retrieve an integer property.
		/// </summary>
		/// <param name="propName">Property name</param>
		  public int GetIntProperty(string propName) 
		  {
		    object value;
		      // Sentinel returned when the key is missing everywhere or the value is not exactly
		      // Int32, such as a long, bool or numeric string. Callers must compare against it
		      // rather than assume 0.
		      int retVal = -2123456;
		    
		    value = m_props[propName];
		    if (value == null && (m_parent != null))
		    {
		      // The parent's result is already an int, so a parent sentinel passes the type check
		      // below and is returned unchanged.
		      value = m_parent.GetIntProperty(propName);
		    }
		    if (value != null && (value.GetType().Equals(System.Type.GetType("System.Int32"))))
		    {
		      retVal =  (int)value;
		    }
		    return retVal;
		  }

		/// <summary>
		/// Retrieve a long property.
		/// </summary>
		/// <param name="propName">Property name</param>
		  public long GetLongProperty(string propName)
		  {
		    object value;
		      // Same sentinel as GetIntProperty. Only Int64 values pass, so a value stored by
		      // SetIntProperty reads as the sentinel here.
		      long retVal = -2123456L;
		    
		    value = m_props[propName];
		    if (value == null && (m_parent != null))
		    {
		      value = m_parent.GetLongProperty(propName);
		    }
		    if(value != null && (value.GetType().Equals(System.Type.GetType("System.Int64"))))
		    {
		      retVal = (long) value;
		    }
		    return retVal;
		  }

		/// <summary>
		/// Retrieve a boolean property.
		/// </summary>
		/// <param name="propName">Property name</param>
		  public bool GetBooleanProperty(string propName)
		  {
		    object value;
		    bool retVal = false;
		    value = m_props[propName];
		    if (value == null && (m_parent != null))
		    {
		      // The parent is asked for an int, not a bool. A missing key yields the sentinel,
		      // which is not 1 and so reads as false.
		      value = m_parent.GetIntProperty(propName);
		    }
		    if (value != null && (value.GetType().Equals(System.Type.GetType("System.Int32")))) 
		    {
		      // Only exactly 1 is true. For example, 2 reads as false.
		      retVal = ((int)value == 1) ? true : false;
		    }
		    return retVal;
		  }

		/// <summary>
		/// This method retrieves and sets all WEB.config Connection properties as defined in RunTimeProperties.DEFAULT_PROPERTIES.
		/// </summary>
		/// <param name="appObjName">If value is NULL it just retrieves the NameValueCollection RunTimeProperties section, else it first tries to retrieve Application specific NameValueCollection (prefixed by "appObjName_RunTimeProperties") followed by RunTimeProperties section.</param>
		public void GetWebConfigFileInfo(String appObjName)
		{
		  // The general section is applied first and the application section second, so
		  // application-specific keys win. For example, appObjName "Orders" reads the section
		  // "Orders_RunTimeProperties".
		  NameValueCollection runTimeSection = (NameValueCollection) ConfigurationManager.GetSection("RunTimeProperties");
	      RunTimeProperties.SetConnectionProperties(this, runTimeSection);
	      // Retrieving Application specific configuration parameter
		  if (appObjName != null)
		  {
			String appObjRunTimeProperties = appObjName + "_RunTimeProperties";
		    runTimeSection = (NameValueCollection) ConfigurationManager.GetSection(appObjRunTimeProperties);
	        RunTimeProperties.SetConnectionProperties(this, runTimeSection);
		  }
		}

		  /// <summary>
		  /// Property table; always returns null and ignores assigned values.
		  /// </summary>
		  public virtual System.Collections.Hashtable Properties
		  {
			  set
			  {
			  }
			  get 
		  {
		  	return null;
		  }
		  
		  }

	  

	  // ---------------- IPoolProps implementation --------------------
		/// <summary>
		/////  This method gets the propert value for Remote Major Version
		/// </summary>
		/// <returns>remote major version</returns>	
		public string getRemoteMajorVersion()
		{
			
			return GetStringProperty(IPoolProps_Fields.REMOTE_MAJOR_VERSION);
		}

		/// <summary>
		///  This method gets the propert value for Remote Minor Version
		/// </summary> 
		/// <returns>remote minor version</returns>
		public string getRemoteMinorVersion()
		{
			return GetStringProperty(IPoolProps_Fields.REMOTE_MINOR_VERSION);
		}

		/// <summary>
		/// This method gets the propert value for Remote Maintenance Version
		/// </summary>
		/// <returns>remote maintenace version</returns>
		public string getRemoteMaintVersion()
		{
			return GetStringProperty(IPoolProps_Fields.REMOTE_MAINT_VERSION);
		}

		/// <summary>
		/// This method gets the remote version information store in this object as an OEVersionInfo instance.
		/// </summary>
		/// <returns>remote version</returns>
		public OEVersionInfo getRemoteVersionInfo()
		{
			// The remote version keys get no defaults, so the parts are null unless set on this
			// instance or a parent. The cached object is updated in place, so earlier holders see
			// the new values.
			if(remoteVersionInfo==null)
				remoteVersionInfo=new OEVersionInfo(getRemoteMajorVersion(),getRemoteMinorVersion(),getRemoteMaintVersion());
			else
			{
				remoteVersionInfo.setMajorVersion(getRemoteMajorVersion());
				remoteVersionInfo.setMinorVersion(getRemoteMinorVersion());
				remoteVersionInfo.setMaintVersion(getRemoteMaintVersion());
			}
			return remoteVersionInfo;
		}

		/// <summary>
		/// This method gets the propert value for Local Major Version
		/// </summary>
		/// <returns>local major version</returns>
		public string getLocalMajorVersion()
		{
			return GetStringProperty(IPoolProps_Fields.LOCAL_MAJOR_VERSION);
		}

		/// <summary>
		///  This method gets the propert value for Local Minor Version
		/// </summary>
		/// <returns>local minor version</returns>
		public string getLocalMinorVersion()
		{
			return GetStringProperty(IPoolProps_Fields.LOCAL_MINOR_VERSION);
		}

		/// <summary>
		/// This method gets the propert value for Local Maintenance Version
		/// </summary>
		/// <returns>local maintenace version</returns>
		public string getLocalMaintVersion()
		{
			return GetStringProperty(IPoolProps_Fields.LOCAL_MAINT_VERSION);
		}

		/// <summary>
		/// This method gets the local version information stored in this object as an OEVersionInfo instance.
		/// </summary>
		/// <returns>local version</returns>
		public OEVersionInfo getLocalVersionInfo()
		{
		// The cached object is refreshed from the current properties on every call, not only on
		// the first.
		if(localVersionInfo==null)
			localVersionInfo=new OEVersionInfo(getLocalMajorVersion(),getLocalMinorVersion(),getLocalMaintVersion());
		else
		{
			localVersionInfo.setMajorVersion(getLocalMajorVersion());
			localVersionInfo.setMinorVersion(getLocalMinorVersion());
			localVersionInfo.setMaintVersion(getLocalMaintVersion());
		}
		return localVersionInfo;
		}

		/// <summary>
		/// This method sets the propert value for ClientContextID
		/// </summary>
		/// <param name="ccid">Client Context ID</param>
		public void setClientContextID(string ccid)
		{
			
			SetStringProperty(IPoolProps_Fields.CLIENT_CONTEXT_ID, ccid);
		}

		/// <summary>
		/// This method gets the propert value for ClientContextID
		/// </summary> 
		/// <returns>client context ID</returns>
		public string getClientContextID()
		{
			
			return GetStringProperty(IPoolProps_Fields.CLIENT_CONTEXT_ID);
		}
		
		/// <summary>
		/// This method gets the propert value for ClientType
		/// </summary> 
		/// <returns>client type</returns>
		public String getClientType()
		{
			return GetStringProperty(IPoolProps_Fields.LOCAL_CLIENT_TYPE);
		}
		/// <summary>
		/// This method gets the propert value for ServerType
		/// </summary> 
		/// <returns>server type</returns>
		public String getServerType()
		{
			return GetStringProperty(IPoolProps_Fields.REMOTE_CLIENT_TYPE);
		}
		private static String getUUID()
		{
			Guid guid = Guid.NewGuid();
			// 16 GUID bytes encode to 24 Base64 characters. The first 22 carry 132 bits, which is
			// enough for all 128.
			String base64Str = Convert.ToBase64String(guid.ToByteArray());

			// return the first 22 chars. The last two are ==
			String retVal = base64Str.Substring(0, 22);

			return retVal;
		}
		/// <summary>
		/// This method sets the proxy connection properties of TCPKeepAlive
		/// </summary>
		/// <param name="TcpKeepAliveTime">TCPKeepAlive Time</param>
		/// <param name="TcpKeepAliveInterval">TCPKeepAlive Interval</param>
		public void setTcpKeepAliveProperty(int TcpKeepAliveTime, int TcpKeepAliveInterval)
		{
			// Negative values are clamped. For example, -5 is stored as 0.
			if (TcpKeepAliveTime <= 0)
			{
				TcpKeepAliveTime = 0;
			}

			SetIntProperty(IPoolProps_Fields.TCP_KEEPALIVE_TIME, TcpKeepAliveTime);

			if (TcpKeepAliveInterval <= 0)
			{
				TcpKeepAliveInterval = 0;
			}

			SetIntProperty(IPoolProps_Fields.TCP_KEEPALIVE_INTERVAL, TcpKeepAliveInterval);
		}
		 /// <summary>
		/// This method sets the proxy connection properties of TCPKeepAlive from config file
		/// </summary>
		/// <param name="key">TCPKeepAlive key</param>
		/// <param name="val">TCPKeepAlive value</param>
		 public void setTcpKeepAlivePropertyFromConfigfile(string key, string val)
		 {
			// A null or unparsable value becomes 0, as does any value of 0 or less. For example,
			// "abc" and "-3" both store 0, while "30" stores 30.
			int tempValue = 0;
				try
				{
					tempValue = Int32.Parse(val);
				}
				catch(Exception)
				{
					tempValue = 0;					
				}
					
				if (tempValue <= 0)
				{
					tempValue = 0;
				}

				// The key is passed through unchecked. A null key throws inside SetIntProperty.
				SetIntProperty(key, tempValue);
		 }
	} 
}
