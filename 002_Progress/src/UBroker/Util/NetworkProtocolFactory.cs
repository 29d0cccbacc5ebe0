/*
 * Only client end points are accepted. The protocol type picks the TCP, SSL or HTTP class, then
 * create assigns the object's type, type name, logger and log destination before returning it. Any
 * other end point or protocol type throws NetworkProtocolException with UNSUPPORTED_PROTOCOL.
 */
using Progress.UBroker.Client;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// Creates the client protocol object for a connection URL: TCP for AppServer and
    /// AppServerDC, SSL for AppServerS and AppServerDCS, HTTP(S) tunnelling through the
    /// AIA for http and https.
    /// </summary>
    public static class NetworkProtocolFactory
    {
        public static INetworkProtocol create(int endPointType, SocketConnectionInfoEx connectInfo,
                                              Logger loggingObject, int loggingDestination)
        {
            // An end point type outside 0..END_POINT_MAX is reported under the
            // END_POINT_UNSUPPORTED name, so the name lookup cannot index past
            // m_endPointTypeNames.
            if (endPointType != INetworkProtocol_Fields.END_POINT_CLIENT)
                throw new NetworkProtocolException(NetworkProtocolException.UNSUPPORTED_PROTOCOL,
                    connectInfo.Protocol, INetworkProtocol_Fields.m_endPointTypeNames[
                        endPointType >= 0 && endPointType <= INetworkProtocol_Fields.END_POINT_MAX ? endPointType : INetworkProtocol_Fields.END_POINT_UNSUPPORTED]);

            int protocolType = connectInfo.ProtocolType;
            NetworkClientProtocol protocol;
            // Two protocol types map to each class; which one of the pair was asked for is kept in
            // m_protocolType below.
            switch (protocolType)
            {
                case SocketConnectionInfoEx.APPSERVER_PROTOCOL:
                case SocketConnectionInfoEx.APPSERVERDC_PROTOCOL:
                    protocol = new TcpClientProtocol();
                    break;
                case SocketConnectionInfoEx.APPSERVERS_PROTOCOL:
                case SocketConnectionInfoEx.APPSERVERDCS_PROTOCOL:
                    protocol = new SslClientProtocol();
                    break;
                case SocketConnectionInfoEx.HTTP_PROTOCOL:
                case SocketConnectionInfoEx.HTTPS_PROTOCOL:
                    protocol = new HttpClientProtocol();
                    break;
                default:
                    throw new NetworkProtocolException(NetworkProtocolException.UNSUPPORTED_PROTOCOL,
                        connectInfo.Protocol, "client");
            }
            protocol.m_protocolType = protocolType;
            // protocolType indexes the name table only after the switch has accepted it.
            protocol.m_protocolTypeName = INetworkProtocol_Fields.m_protocolTypeNames[protocolType];
            protocol.m_loggingObj = loggingObject;
            protocol.m_loggingDest = loggingDestination;
            return protocol;
        }
    }
}
