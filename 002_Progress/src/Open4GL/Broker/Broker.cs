namespace Progress.Open4GL.Broker;

// Disable the Warning
#pragma warning disable 1591

public interface Broker
{
    string ConnectionID { get; }
    string RequestID { get; }
    string SSLSubjectName { get; }
    string getConnectionReturnValue { get; }
    int ASKVersion { get; }
    bool ServerASKEnabled { get; }
    bool ClientASKEnabled { get; }
    int ClientASKActivityTimeout { get; }
    int ClientASKResponseTimeout { get; }
    bool receiveFlag { get; }

    /// <summary>
    /// connAckFlags returns the acknowledgement flags from the connect exchange.
    /// </summary>
    void connect(string requestID, string url, string userId, string password, string clientInfo, out int connAckFlags);
    void xid(string requestID, string url, string username, string password, string connectionStr, out int connAckFlags);
    void disconnect();

    // This method is added to disconnect client connection even in case of 
    // ABRUPT_TERMINATION (like Ctrl-C or network cable disconnect).
    // The called of this method should use proper controls to determine 
    // whether this method should be invoked or not
    // Purpose: Added to Support resource cleanup if end-user terminates 
    //          the application abruptly
    void unconditionalDisconnect();

    bool isConnected();
    void allocate(string requestID);
    void deallocate();
    void write(byte[] buffer, int offset, int n);
    void prepareToReceive(int mode);
    /// <summary>
    /// May return the negative EOF or ABNORMAL_EOF codes from Broker_Fields instead of a byte
    /// count.
    /// </summary>
    int read(byte[] buffer);
    void setStop();
    bool isReceiving();
    bool isStopping();
    string getCapability(short key);
    void manageASKPingRequest();
    void setSessionID(string id);
    string getProtocolType();
    // For sslcontext
    void setState(int state);
}

public struct Broker_Fields
{
    /// <summary>
    /// Negative, so they can never be mistaken for a byte count: EOF is -1, ABNORMAL_EOF is -2.
    /// </summary>
    public const int EOF = -1;
    public const int ABNORMAL_EOF = -2;

    // These are return values from i4glb_close.
    public const int CLOSE_OK = 0;
    public const int CLOSE_ERROR = 1;

    /// <summary>
    /// CLOSE_WRITE_GOOD shares the value 1 with CLOSE_ERROR, so never compare codes across the two
    /// sets.
    /// </summary>
    public const int CLOSE_WRITE_GOOD = 1;
    public const int CLOSE_WRITE_BAD = 2;
    public const int CLOSE_WRITE_STOP = 3;

}
#pragma warning restore 1591
