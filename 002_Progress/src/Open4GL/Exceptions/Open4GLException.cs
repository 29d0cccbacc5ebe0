/*
 * Base exception of the Open Client API. Each constructor forwards to ProException, which builds
 * Message from a numeric id, a jcMSG string id or a %s format plus arguments, and can chain a
 * cause. ProcReturnString can also carry a 4GL procedure's RETURN-VALUE.
 */
using System;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>Base of the exceptions the Open Client API throws.</summary>
    public class Open4GLException : ProException
    {
        public Open4GLException()
        {
        }

        /// <summary>
        /// Passes null arguments, so no values are filled into the message.
        /// </summary>
        public Open4GLException(long msgId) : base(msgId, null)
        {
        }

        public Open4GLException(long msgId, object[] args) : base(msgId, args)
        {
        }

        public Open4GLException(long msgId, object[] args, Exception previous) : base(msgId, args, previous)
        {
        }

        /// <summary>A plain message text.</summary>
        public Open4GLException(string message) : base(message, null, null, false)
        {
        }

        public Open4GLException(string message, Exception previous) : base(message, null, previous, false)
        {
        }

        /// <summary>
        /// Adopts the cause's message as its own. A null cause gives a null message instead of a
        /// dereference failure.
        /// </summary>
        public Open4GLException(Exception previous) : base(previous == null ? null : previous.Message, null, previous, false)
        {
        }

        /// <summary>
        /// If the string names a jcMSG field, that numbered text is used and MessageId is set.
        /// Otherwise the string is formatted as a %s pattern and MessageId stays 0.
        /// </summary>
        public Open4GLException(string format, object[] args) : base(format, args)
        {
        }

        public Open4GLException(string format, object[] args, Exception previous) : base(format, args, previous)
        {
        }

        public Open4GLException(string msgId, object[] args, bool isStringId) : base(msgId, args, isStringId)
        {
        }

        public Open4GLException(string msgId, object[] args, Exception previous, bool isStringId)
            : base(msgId, args, previous, isStringId)
        {
        }

        /// <summary>The RETURN-VALUE of the 4GL procedure that raised the condition, if any.</summary>
        public virtual string ProcReturnString { get; set; }
    }
}
