/*
 * Common base for connection failures. Every constructor only forwards to Open4GLException, so
 * message lookup, argument formatting and cause chaining work exactly as they do there.
 */
using System;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>A connection to an AppServer, its NameServer or its HTTP adapter failed.</summary>
    public class ConnectException : Open4GLException
    {
        public ConnectException(long msgId, object[] args) : base(msgId, args)
        {
        }

        /// <summary>
        /// A numeric id goes through ProException's lookup, where ids 1 to 70 are first translated
        /// through MessageMap.
        /// </summary>
        public ConnectException(long msgId, object[] args, Exception previous) : base(msgId, args, previous)
        {
        }

        public ConnectException(string msgId, object[] args, bool isStringId) : base(msgId, args, isStringId)
        {
        }

        public ConnectException(string msgId, object[] args, Exception previous, bool isStringId)
            : base(msgId, args, previous, isStringId)
        {
        }
    }
}
