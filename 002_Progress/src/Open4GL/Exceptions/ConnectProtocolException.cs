/*
 * Turns a network protocol failure during connect into a ConnectException, either with the
 * NetworkProtocolException chained as its cause or without one.
 */
using System;
using Progress.UBroker.Util;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>The network protocol failed while connecting: the NetworkProtocolException's message, translated.</summary>
    public class ConnectProtocolException : ConnectException
    {
        public ConnectProtocolException(string msgId, object[] args, NetworkProtocolException previous, bool isStringId)
            : base(msgId, args, previous, isStringId)
        {
        }

        /// <summary>
        /// For failures with no underlying protocol exception, where InnerException stays null.
        /// </summary>
        public ConnectProtocolException(string msgId, object[] args, bool isStringId) : base(msgId, args, isStringId)
        {
        }
    }
}
