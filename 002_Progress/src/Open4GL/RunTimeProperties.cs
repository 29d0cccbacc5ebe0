/*
 * Keeps process-wide client settings in one static Connection, root_props, and manages tracing
 * through one static Tracer. The static constructor fills root_props from the application's
 * AppSettings, then turns tracing on if the settings ask for it. Most static properties and
 * Get/Set methods pass straight through to root_props, so a change made here is seen by every
 * later reader of the shared object. EnableTracing, LogfileName and LoggingLevel also start,
 * restart or adjust the tracer, using the file name and level stored in root_props. Each instance
 * builds its own Connection from root_props.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Proxy;

namespace Progress.Open4GL
{
  public class RunTimeProperties
  {
    private Connection m_connection = null;

    [NonSerialized]
    protected internal bool m_dirty = false;

    public RunTimeProperties()
    {
      // The static constructor has finished before any instance constructor runs, so root_props is
      // already filled from configuration when it is handed to the new Connection.
      System.Threading.Monitor.Enter(this);
      m_connection = new Connection(root_props);
      System.Threading.Monitor.Exit(this);
    }

    /// <summary>
    /// Assigned only in the static constructor. C# runs static field initializers before the static
    /// constructor body, so tracer already exists when initializeLogging calls TraceOn.
    /// </summary>
    private static Connection root_props;
    public static Tracer  tracer = new Tracer();
 
    protected internal static NameValueCollection m_props = null;
  
    /// <summary>
    /// The typed Set and Get methods pass the full property name to root_props unchanged;
    /// converting, validating or rejecting the name is left to Connection.
    /// </summary>
    public static void SetStringProperty(String propName, String propValue)
    {
      root_props.SetStringProperty(propName, propValue);
    }

    public static void SetLongProperty(String propName, long propValue)
    {
      root_props.SetLongProperty(propName, propValue);
    }

    public static void SetIntProperty(String propName, int propValue)
    {
      root_props.SetIntProperty(propName, propValue);
    }

    public static void SetBooleanProperty(String propName, bool propValue)
    {
      root_props.SetBooleanProperty(propName, propValue);
    }

    public static String GetStringProperty(String propName)
    {
      return root_props.GetStringProperty(propName);
    }

    public static int GetIntProperty(String propName)
    {
      return root_props.GetIntProperty(propName);
    }

    public static long GetLongProperty(String propName)
    {
      return root_props.GetLongProperty(propName);
    }

    public static bool GetBooleanProperty(String propName)
    {
      return root_props.GetBooleanProperty(propName);
    }

    public static bool WaitIfBusy
    {
      get { return root_props.WaitIfBusy; }
      set { root_props.WaitIfBusy = value; }
    }

    public static bool EnableTracing
    {
      get { return tracer.IsTracing; }
      // True restarts tracing with the log file name and level stored in root_props. False ends
      // it. The getter reads the live tracer state, not a stored flag.
      set
      { 
        if (value == true)
          TraceOn(GetStringProperty("PROGRESS.Session.LogFileName"), 
                  GetIntProperty("PROGRESS.Session.LoggingLevel"));
        else
          TraceOff();
      }
    }

    // Protocol level properties

    public static bool NoSchemaMarshal
    {
      // Stored as an ordinary boolean property under its full configuration name, so a config key
      // with the same name sets the same value.
      get { return root_props.GetBooleanProperty("PROGRESS.Session.NoSchemaMarshal"); }
      set { root_props.SetBooleanProperty("PROGRESS.Session.NoSchemaMarshal", value); }
    }

    public static int DynamicApiVersion
    {
      // Fixed protocol versions that configuration cannot change.
      get { return 5; }
    }

    public static int StreamProtocolVersion
    {
      get { return 82; }
    }

    /// <summary>
    /// Like the properties around it, this reads and writes the matching member of the shared
    /// root_props, so the change applies process-wide.
    /// </summary>
    public static String ProxyHost
    {
      get { return root_props.ProxyHost; }
      set { root_props.ProxyHost = value; }
    }

    public static int ProxyPort
    {
      get { return root_props.ProxyPort; }
      set { root_props.ProxyPort = value; }
    }

    public static bool NoHostVerify
    {
      get { return root_props.NoHostVerify; }
      set { root_props.NoHostVerify = value; }
    }

    public static bool StrictHostVerify
    {
      get { return root_props.StrictHostVerify; }
      set { root_props.StrictHostVerify = value; }
    }

    public static String ServerName
    {
      get { return root_props.ServerName; }
      set { root_props.ServerName = value; }
    }

    public static String SSLProtocols
    {
        get { return root_props.SSLProtocols; }
        set { root_props.SSLProtocols = value; }
    }

    public static String ProxyUserId
    {
      get { return root_props.ProxyUserId; }
      set { root_props.ProxyUserId = value; }
    }

    public static String ProxyPassword
    {
      get { return root_props.ProxyPassword; }
      set { root_props.ProxyPassword = value; }
    }

    public static bool NoSslSessionReuse
    {
      get { return root_props.NoSslSessionReuse; }
      set { root_props.NoSslSessionReuse = value; }
    }

    public static int SessionModel
    {
      get { return root_props.SessionModel; }
      set { root_props.SessionModel = value; }
    }

    public static int InitialConnections
    {
      get { return root_props.InitialConnections; }
      set { root_props.InitialConnections = value; }
    }

    public static int MinConnections
    {
      get { return root_props.MinConnections; }
      set { root_props.MinConnections = value; }
    }

    public static int MaxConnections
    {
      get { return root_props.MaxConnections; }
      set { root_props.MaxConnections = value; }
    }

    public static int IdleConnectionTimeout
    {
      get { return root_props.IdleConnectionTimeout; }
      set { root_props.IdleConnectionTimeout = value; }
    }


    public static int ConnectionLifetime
    {
      get { return root_props.ConnectionLifetime; }
      set { root_props.ConnectionLifetime = value; }
    }

    public static int NsClientMinPort
    {
      get { return root_props.NsClientMinPort; }
      set { root_props.NsClientMinPort = value; }
    }

    public static int NsClientMaxPort
    {
      get { return root_props.NsClientMaxPort; }
      set { root_props.NsClientMaxPort = value; }
    }


    public static int NsClientPortRetry
    {
      get { return root_props.NsClientPortRetry; }
      set { root_props.NsClientPortRetry = value; }
    }

    public static int NsClientPortRetryInterval
    {
      get { return root_props.NsClientPortRetryInterval; }
      set { root_props.NsClientPortRetryInterval = value; }
    }


    public static int NsClientPicklistSize
    {
      get { return root_props.NsClientPicklistSize; }
      set { root_props.NsClientPicklistSize = value; }
    }

    public static int NsClientPicklistExpiration
    {
      get { return root_props.NsClientPicklistExpiration; }
      set { root_props.NsClientPicklistExpiration = value; }
    }

    public static int RequestWaitTimeout
    {
      get { return root_props.RequestWaitTimeout; }
      set { root_props.RequestWaitTimeout = value; }
    }

    public static String UUID
    {
      get { return root_props.UUID; }
      set { root_props.UUID = value; }
    }

    // Logging Properties

    public static String LogfileName
    {
      get { return root_props.LogfileName; }
      // The name is stored first. If tracing is already on, it is restarted at once, reading the
      // file name and level back by property name. If tracing is off, the new name is used only at
      // the next TraceOn.
      set
      {
        root_props.LogfileName = value;
        if (tracer.IsTracing)
          TraceOn(GetStringProperty("PROGRESS.Session.LogFileName"), 
                  GetIntProperty("PROGRESS.Session.LoggingLevel"));
      }
    }

    public static int LoggingLevel
    {
      get { return root_props.LoggingLevel; }
      set
      {
        // Unlike LogfileName, this changes the running tracer's level in place and does not
        // restart tracing.
        root_props.LoggingLevel = value;
        if (tracer.IsTracing)
          tracer.LoggingLevel = GetIntProperty("PROGRESS.Session.LoggingLevel");
      }
    }

    public static String LogEntryTypes
    {
      get { return root_props.LogEntryTypes; }
      set
      {
        // Only stored. A tracer that is already running does not pick up the new entry types.
        root_props.LogEntryTypes = value;
      }
    }

    // Network level properties

    public static int SocketTimeout
    {
      get { return root_props.SocketTimeout; }
      set { root_props.SocketTimeout = value; }
    }

    public static int ConnectionTimeout
    {
      get { return root_props.ConnectionTimeout; }
      set { root_props.ConnectionTimeout = value; }
    }

    public static int TcpClientRetry
    {
      get { return root_props.TcpClientRetry; }
      set { root_props.TcpClientRetry = value; }
    }

    public static int TcpClientRetryInterval
    {
      get { return root_props.TcpClientRetryInterval; }
      set { root_props.TcpClientRetryInterval = value; }
    }

    public static String AppServerKeepalive
    {
      get { return root_props.AppServerKeepalive; }
      set { root_props.AppServerKeepalive = value; }
    }

    public static int ClientASKActivityTimeout
    {
      get { return root_props.ClientASKActivityTimeout; }
      set { root_props.ClientASKActivityTimeout = value; }
    }

    public static int ClientASKResponseTimeout
    {
      get { return root_props.ClientASKResponseTimeout; }
      set { root_props.ClientASKResponseTimeout = value; }
    }

    // Compression Properties

    public static bool CompressionEnabled
    {
      get { return root_props.CompressionEnabled; }
      set { root_props.CompressionEnabled = value; }
    }

    public static int CompressionLevel
    {
      get { return root_props.CompressionLevel; }
      set { root_props.CompressionLevel = value; }
    }

    public static int CompressionThreshold
    {
      get { return root_props.CompressionThreshold; }
      set { root_props.CompressionThreshold = value; }
    }

    /// <summary>
    /// Both validation settings, in property and method form, always report 0.
    /// </summary>
    public static int ValidateOutput
	{
	  get { return 0; }
	}
	public static int ValidateInput
	{
	  get { return 0;}
    }

    public static int GetValidateOutput()
    {
      return 0;
    }
    public static int GetValidateInput()
    {
      return 0;
    }


    /// <summary>
    /// Runs once, before the first use of any static member or instance. The order matters:
    /// SetConnectionProperties must fill root_props before initializeLogging, which reads
    /// EnableTracing, LogFileName and LoggingLevel from it.
    /// </summary>
    static RunTimeProperties()
    {
      
      // create a definitive copy of config file settings which would have been constant post static initialization

      root_props = new Connection(null);

      NameValueCollection config = ConfigurationSettings.AppSettings;


      SetConnectionProperties(root_props, config);
      
      initializeLogging();

    }

    /// <summary>
    /// Sends each configuration entry to a typed setter by comparing its key, ignoring case,
    /// against fixed name lists. For example, "progress.session.nohostverify" = "True" goes to
    /// SetBooleanProperty, and "PROGRESS.Session.ConnectionTimeout" = "30" reaches SetIntProperty
    /// as 30. A null collection leaves connectionObj unchanged. It is public, so the same routing
    /// can fill other Connection objects.
    /// </summary>
    public static void SetConnectionProperties(Connection connectionObj, NameValueCollection config)
    {
      if (config == null)
        return;

      string propName;
      object propValue;
      // Enumerating a NameValueCollection yields its keys. Get then returns that key's values
      // joined by commas, so a key listed twice with "5" and "6" gives "5,6", which fails int
      // parsing and is dropped.
      IEnumerator name_enum = config.GetEnumerator();

      while (name_enum.MoveNext())
      {
        propName = (string)name_enum.Current;
        propValue = config.Get(propName);

        // These keys are stored as raw text, including a null value if the entry has one.
        if( string.Compare( propName, "PROGRESS.Session.AppServiceProtocol", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.AppServiceHost", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.AppServiceName", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.LoggingEntryTypes", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.LogFileName", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.ProxyHost", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.ProxyUserId", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.ProxyPassword", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.Url", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.UserId", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.Password", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.AppServerInfo", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.SSLProtocols", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.AppServerKeepalive", true) == 0)
        {
            connectionObj.SetStringProperty(propName, (String)propValue);
        }
        else if( string.Compare( propName, "PROGRESS.Session.NoHostVerify", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.NoSslSessionReuse", true) == 0 ||
            string.Compare( propName, "PROGRESS.Session.EnableCompression", true) == 0)
        {
          // bool.Parse accepts only "true" or "false" in any letter case, with surrounding spaces
          // allowed. Any other text, such as "yes" or "1", throws, and the entry is skipped so
          // that loading configuration never fails because of it.
          try
          {
            bool boolVal = bool.Parse((String) propValue);
            connectionObj.SetBooleanProperty(propName, boolVal);
          }
          catch (Exception)
          {
            // ignoring bad boolean value
          }
        }
        else if (string.Compare(propName, IPoolProps_Fields.TCP_KEEPALIVE_TIME, true) == 0 ||
                 string.Compare(propName, IPoolProps_Fields.TCP_KEEPALIVE_INTERVAL, true) == 0)
        {
          // The TCP keepalive keys are handed to Connection's own parser as strings rather than
          // parsed here.
          connectionObj.setTcpKeepAlivePropertyFromConfigfile(propName, (string)propValue);
        }
        else
        {
          // string name must be an int type
          try
          {
            // Every key not matched above, including unknown ones, ends up here. Text that is not
            // a number ("abc"), is out of range ("3000000000") or is null throws, and that entry
            // is skipped.
            int intVal = int.Parse((String) propValue);
            connectionObj.SetIntProperty(propName, intVal);
          }
          catch (Exception)
          {
            // ignoring bad int value
          }
        }
      }

    }

    private static void initializeLogging()
    {

      int logging;

      // EnableTracing is read as an integer because its key falls into the int branch of
      // SetConnectionProperties. A config value of "true" fails int parsing there and is never
      // stored, while "1" is.
      logging = GetIntProperty("PROGRESS.Session.EnableTracing");
      // Any nonzero value, such as 1 or -1, turns tracing on.
      if (logging != 0)
      {
        // Trace logging is ON, turn it on logging and pass in the other default logging
        // properties.
        TraceOn (GetStringProperty("PROGRESS.Session.LogFileName"),
                 GetIntProperty("PROGRESS.Session.LoggingLevel")
                 );
      }
    }

    /// <summary>
    /// Start tracing to standard error with a given logging level.
    /// </summary>
    /// <param name="level">
    /// logging level.  If this value is not in the range 1-5
    /// then 5 is used as a logging level.
    /// </param>
    public static void TraceOn(int level)
    {
      tracer.startTrace(level);
    }

    /// <summary>
    /// Start tracing to specified output.
    /// </summary>
    /// <param name="fileName">
    /// file to write logging statements to.
    /// </param>
    public static void TraceOn(string fileName)
    {
      tracer.startTrace(fileName);
    }

    /// <summary>
    /// Start tracing to specified output with a given logging level.
    /// </summary>
    /// <param name="fileName">
    /// file to write logging statements to.
    /// </param>
    /// <param name="level">
    /// logging level.  If this value is not in the range 1-5
    /// then 5 is used as a logging level.
    /// </param>
    public static void TraceOn(string fileName, int level)
    {
      tracer.startTrace(fileName, level);
    }

    /// <summary>
    /// Sends trace output through a caller-supplied logger, tagged with the given component and
    /// subsystem IDs, instead of writing to a named file.
    /// </summary>
    public static void TraceOn(Progress.Common.EhnLog.IAppLogger log, int level, string componentID, string subsystemID)
    {
        tracer.startTrace(log, level, componentID, subsystemID);
    }

    /// <summary>
    /// Turn tracing off
    /// </summary>
    public static void TraceOff()
    {
      tracer.endTrace();
    }

    /// <summary>
    /// Returns the tracing status
    /// </summary>
    /// <returns>"True" if tracing is on, otherwise returns "False"</returns>
    public static bool IsTracing()
    {
      // Reports the same tracer state as the EnableTracing getter.
      return tracer.IsTracing;
    }

    /// <summary>
    /// Gets a Connection that has been set up with the Static
    /// properties.
    /// </summary>
    /// <returns>
    /// Connection object with Static properties.
    /// </returns>
    public static Connection GetStaticProperties()
    {
      // Returns the shared object itself rather than a copy, so changes made through the result
      // are seen by every static getter in this class.
      return root_props;
    }

  }
}
