using System;
using Progress.UBroker.Util;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>The HTTPS server authentication failed: the NetworkProtocolException's message, translated.</summary>
    public class ConnectHttpsAuthException : ConnectException
    {
        public ConnectHttpsAuthException(string msgId, object[] args, NetworkProtocolException previous, bool isStringId)
            : base(msgId, args, previous, isStringId)
        {
        }
    }
}
