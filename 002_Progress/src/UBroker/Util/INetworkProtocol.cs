/*
 * Declares what a client protocol implementation must provide: setup from IPoolProps options and a
 * Logger with its destination, connection handling described by a SocketConnectionInfoEx, and the
 * IubMsgInputStream and IubMsgOutputStream through which messages pass, each chosen by an int
 * stream type.
 */
using System.Collections.Specialized;
using Progress.Open4GL.DynamicAPI;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// A client network protocol (TCP, SSL, HTTP/HTTPS) carrying UBroker messages
    /// to an AppServer. Constants are in INetworkProtocol_Fields.
    /// </summary>
    public interface INetworkProtocol
    {
        void init(IPoolProps protocolOptions, Logger loggingObject, int loggingDestination);

        void resolveConnectionInfo(SocketConnectionInfoEx connectInfo);

        void openConnection(SocketConnectionInfoEx connectInfo, int progressServerType,
                            NameValueCollection connectionOptions, object userId, string password);

        void closeConnection(bool forceClose);

        void resetConnection();

        void release();

        IubMsgInputStream getMsgInputStream(int streamType);

        IubMsgOutputStream getMsgOutputStream(int streamType);

        int protocolType();

        string protocolName();

        string getSSLSubjectName();

        /// <summary>
        /// Sets one property as a name and a string value, whereas init takes all its options
        /// together as IPoolProps.
        /// </summary>
        void setDynamicProtocolProperty(string propertyName, string propertyValue);
    }
}
