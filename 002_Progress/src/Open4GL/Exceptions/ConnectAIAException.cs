using System;
using Progress.UBroker.Util;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>The AIA (HTTP adapter) reported an error: the NetworkProtocolException's message, translated.</summary>
    public class ConnectAIAException : ConnectException
    {
        public ConnectAIAException(string msgId, object[] args, NetworkProtocolException previous, bool isStringId)
            : base(msgId, args, previous, isStringId)
        {
        }
    }
}
