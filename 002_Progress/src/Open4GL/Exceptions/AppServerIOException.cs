using System;
using Progress.UBroker.Util;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>Communication with the AppServer the broker handed the client to failed.</summary>
    public class AppServerIOException : ConnectException
    {
        public AppServerIOException(SocketConnectionInfoEx info, string detail, Exception previous)
            : base("Communication error with the AppServer at %s:%s: %s", new object[] { info.Host, info.Port, detail }, previous, false)
        {
        }
    }
}
