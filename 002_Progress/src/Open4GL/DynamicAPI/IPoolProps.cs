/*
 * Defines the property access that AppServerConnection and other components use for a session,
 * along with the keys and defaults in IPoolProps_Fields. Properties are looked up by string key
 * and read as object, string, int or bool.
 */
namespace Progress.Open4GL.DynamicAPI;

/// <summary>
/// The session properties of an AppServer connection, read and written by
/// the session pool, the broker and the network protocols.
/// </summary>
public interface IPoolProps
{
    object GetProperty(string propName);
    string GetStringProperty(string propName);
    /// <summary>
    /// AppServerConnection reads "PROGRESS.Session.SessionModel" through this method and treats the
    /// value 1 as session-free, which makes it use XID instead of CONNECT.
    /// </summary>
    int GetIntProperty(string propName);
    bool GetBooleanProperty(string propName);
    object SetStringProperty(string propName, string propValue);
    object SetIntProperty(string propName, int propValue);
    SessionPool GetSessionPool();
    void AddReference(SessionPool sessionPool);
}

/// <summary>
/// Property keys and default values of IPoolProps.
/// </summary>
public struct IPoolProps_Fields
{
    public const string TCP_KEEPALIVE_TIME = "PROGRESS.Session.TcpKeepAliveTime";
    public const string TCP_KEEPALIVE_INTERVAL = "PROGRESS.Session.TcpKeepAliveInterval";
    public const string LOCAL_MAJOR_VERSION = "PROGRESS.Session.LocalMajorVersion";
    public const string LOCAL_MINOR_VERSION = "PROGRESS.Session.LocalMinorVersion";
    public const string LOCAL_MAINT_VERSION = "PROGRESS.Session.LocalMaintVersion";
    public const string LOCAL_CLIENT_TYPE = "PROGRESS.Session.LocalClientType";
    /// <summary>
    /// After connect, AppServerConnection reads these remote version keys as strings and parses
    /// them with int.TryParse. A missing or non-numeric value keeps the version it had before.
    /// </summary>
    public const string REMOTE_MAJOR_VERSION = "PROGRESS.Session.RemoteMajorVersion";
    public const string REMOTE_MINOR_VERSION = "PROGRESS.Session.RemoteMinorVersion";
    public const string REMOTE_MAINT_VERSION = "PROGRESS.Session.RemoteMaintVersion";
    public const string REMOTE_CLIENT_TYPE = "PROGRESS.Session.RemoteClientType";
    public const string CLIENT_CONTEXT_ID = "PROGRESS.Session.ClientContextID";

    /// <summary>
    /// The defaults are strings, even the numeric ones, so they have to be parsed before use as
    /// numbers.
    /// </summary>
    public const string DEFAULT_LOCAL_MAJOR_VERSION = "11";
    public const string DEFAULT_LOCAL_MINOR_VERSION = "7";
    public const string DEFAULT_LOCAL_MAINT_VERSION = "0";
    public const string DEFAULT_LOCAL_CLIENT_TYPE = "NET";
}
