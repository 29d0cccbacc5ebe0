/*
 * Reports a failed exchange with the broker. The connection info's host and port, plus the detail
 * text, fill the message's three %s slots, and the cause is chained.
 */
using System;
using Progress.UBroker.Util;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>Communication with the AppServer broker (or NameServer) failed.</summary>
    public class BrokerIOException : ConnectException
    {
        public BrokerIOException(SocketConnectionInfoEx info, string detail, Exception previous)
            : base("Communication error with the broker at %s:%s: %s", new object[] { info.Host, info.Port, detail }, previous, false)
        {
        }
    }
}
