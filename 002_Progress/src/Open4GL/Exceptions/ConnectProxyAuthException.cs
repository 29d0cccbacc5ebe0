using System;
using Progress.UBroker.Util;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>The HTTP proxy refused the authentication: the NetworkProtocolException's message, translated.</summary>
    public class ConnectProxyAuthException : ConnectException
    {
        public ConnectProxyAuthException(string msgId, object[] args, NetworkProtocolException previous, bool isStringId)
            : base(msgId, args, previous, isStringId)
        {
        }
    }
}
