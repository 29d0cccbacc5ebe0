/*
 * Defines the exceptions that NameServer lookups raise, all of them subclasses of
 * ConnectException. Each constructor passes the base a message containing %s placeholders, an
 * argument array or null, and a trailing false. Some constructors also pass the underlying
 * exception as the cause. Callers that catch ConnectException therefore handle every one of these.
 * Callers can still tell the causes apart by type: bad port settings, no free port, communication
 * failure, no answer, malformed message, wrong message version and unknown service.
 */
using System;
using Progress.Open4GL.Exceptions;
using Progress.NameServer.Util;

namespace Progress.NameServer.Client
{
    // The NameServerClient's exceptions (inner classes of the Java NameServerClient).
    // They are ConnectExceptions: the session pool treats a failed NameServer lookup
    // as a failed connection.

    public class NameServerClientPortRangeException : ConnectException
    {
        /// <summary>
        /// This constructor takes no arguments, so the text gives the allowed limits but not the
        /// rejected values.
        /// </summary>
        public NameServerClientPortRangeException()
            : base("Invalid NameServer client port range: ports must lie between 1024 and 65535, the minimum not above the maximum.", null, false)
        {
        }
    }

    /// <summary>
    /// Like the port range exception, it takes no arguments and reports only the allowed limits.
    /// </summary>
    public class NameServerClientPortRetryException : ConnectException
    {
        public NameServerClientPortRetryException()
            : base("Invalid NameServer client port retry values: the retry count must lie between 0 and 500, the retry interval between 0 and 10000 ms.", null, false)
        {
        }
    }

    public class NameServerClientPortException : ConnectException
    {
        public NameServerClientPortException()
            : base("No NameServer client port in the given range is available.", null, false)
        {
        }
    }

    public class NameServerCommunicationsException : ConnectException
    {
        /// <summary>
        /// previous must not be null, because its Message is read while the argument array is
        /// built, before the base constructor runs.
        /// </summary>
        public NameServerCommunicationsException(Exception previous)
            : base("Communication error with the NameServer: %s", new object[] { previous.Message }, previous, false)
        {
        }
    }

    public class InvalidNameServerPortException : ConnectException
    {
        public InvalidNameServerPortException(int port)
            : base("Invalid NameServer port: %s", new object[] { port }, false)
        {
        }
    }

    public class NameServerInterruptException : ConnectException
    {
        /// <summary>
        /// The same precondition applies here: a null previous fails while the arguments are being
        /// built.
        /// </summary>
        public NameServerInterruptException(Exception previous)
            : base("The NameServer did not answer: %s", new object[] { previous.Message }, previous, false)
        {
        }
    }

    public class NameServerMessageFormatException : ConnectException
    {
        /// <summary>
        /// previous must not be null, and its Message fills the single %s.
        /// </summary>
        public NameServerMessageFormatException(Exception previous)
            : base("Invalid NameServer message: %s", new object[] { previous.Message }, previous, false)
        {
        }
    }

    public class MsgVersionInvalidException : ConnectException
    {
        /// <summary>
        /// The message text is exactly previous.Message, and previous is also kept as the cause.
        /// previous must not be null.
        /// </summary>
        public MsgVersionInvalidException(short gotVersion, short expectedVersion, MsgUtil.InvalidMsgVersionException previous)
            : base(previous.Message, null, previous, false)
        {
        }
    }

    public class NoSuchAppServiceException : ConnectException
    {
        /// <summary>
        /// Chains to the four-argument overload with a null cause, so both overloads build the same
        /// message.
        /// </summary>
        public NoSuchAppServiceException(string service, string host, int port)
            : this(service, host, port, null)
        {
        }

        /// <summary>
        /// port is boxed into the argument array. The three arguments fill the three placeholders
        /// in order: service, host, port.
        /// </summary>
        public NoSuchAppServiceException(string service, string host, int port, Exception previous)
            : base("Application service %s is not known to the NameServer (host %s, port %s).",
                   new object[] { service, host, port }, previous, false)
        {
        }
    }
}
