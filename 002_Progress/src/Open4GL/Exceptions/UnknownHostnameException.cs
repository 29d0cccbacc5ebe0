/*
 * ConnectException whose message is JCMsg.jcMSG102 with the host name as its only argument. The
 * four constructors differ only in the connection-info type they accept and in whether they take
 * an inner exception.
 */
using System;
using Progress.Message;
using Progress.Open4GL.Exceptions;
using Progress.UBroker.Util;

namespace Progress.Open4GL.Exceptions
{
    public class UnknownHostnameException : ConnectException, jcMsg
	{
        /// <summary>
        /// host.Host is read while the base arguments are built, so a null host throws before the
        /// base constructor runs.
        /// </summary>
        public UnknownHostnameException(SocketConnectionInfo host)
            : base(JCMsg.jcMSG102,
                    new Object[] { host.Host }, true)
		{
		}

        public UnknownHostnameException(SocketConnectionInfo host, Exception innerException)
            : base(JCMsg.jcMSG102,
                    new Object[] { host.Host }, innerException, true)
		{
		}

        public UnknownHostnameException(SocketConnectionInfoEx host)
            : base(JCMsg.jcMSG102,
                    new Object[] { host.Host }, true)
		{
		}

        public UnknownHostnameException(SocketConnectionInfoEx host, Exception innerException)
            : base(JCMsg.jcMSG102,
                    new Object[] { host.Host }, innerException, true)
		{
		}
	}
}
