/*
 * Exception that carries a reason code, either a numeric or a string message id, and message
 * arguments. Message builds its text by creating an Open4GLException from whichever id is set and
 * returning that exception's message.
 */
using System;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.DynamicAPI
{
    public class ClientException : Exception
	{
        /// <summary>
        /// Reason codes read through Reason; constructors that take no reason use UNKNOWN_REASON.
        /// </summary>
        internal const int IO_REASON = 1;
        internal const int STREAM_PROTOCOL_REASON = 2;
        internal const int INPUT_TTABLE_REASON = 3;
        internal const int UNKNOWN_REASON = 4;
		internal const int INPUT_LIMITS_REASON = 5;
    	internal const int END_OF_STREAM_REASON = 6;

		private int messageId;
		private string messageStringId;
		private int reason;
		private Object[] args;

		public virtual Object[] Args
		{
			get
			{
				return args;
			}
		}

		public virtual int Reason
		{
			get
			{
				return reason;
			}
		}

		public virtual int MessageId
		{
			get
			{
				return messageId;
			}
		}

		public virtual string MessageStringId
		{
			get
			{
				return messageStringId;
			}
		}

		public override string Message
		{
			get
			{
				// An id of 0 means no message lookup, so the text comes from the base exception:
				// the default message or the inner exception's message.
				if (messageId == 0)
				{
    				return base.Message;
				}
				else if (messageStringId != null)
				{
				    Open4GLException e = new Open4GLException(messageStringId, args,true);
                    return e.Message;
				}
				else
				{
                    Open4GLException e = new Open4GLException(messageId, args);
                    return e.Message;
                }
			}
		}

		internal ClientException ()
		{
			reason = UNKNOWN_REASON;
			messageId = 0;
			messageStringId = null;
			args = null;
		}

		internal ClientException (int r, int id, Object[] a)
		{
			reason = r;
			messageId = id;
			messageStringId = null;
			args = a;
		}

		/// <summary>
		/// The inner exception's Message is read in the base call, so a null innerException throws
		/// before the body runs.
		/// </summary>
		internal ClientException (int r, int id, Object[] a, Exception innerException) : base (innerException.Message, innerException)
		{
			reason = r;
			messageId = id;
			messageStringId = null;
			args = a;
		}

		internal ClientException (int id, Object[] a)
		{
			reason = UNKNOWN_REASON;
			messageId = id;
			messageStringId = null;
			args = a;
		}

		internal ClientException (int id, Object[] a, Exception innerException) : base (innerException.Message, innerException)
		{
			reason = UNKNOWN_REASON;
			messageId = id;
			messageStringId = null;
			args = a;
		}

	    // These are the constructors that can be used when calling the new message file.
		internal ClientException (int r, string strId, Object[] a)
		{
			reason = r;
			messageId = -1;
			messageStringId = strId;
			args = a;
		}

		internal ClientException (int r, string strId, Object[] a, Exception innerException) : base (innerException.Message, innerException)
		{
			reason = r;
			messageId = -1;
			messageStringId = strId;
			args = a;
		}

		internal ClientException (string strId, Object[] a)
		{
			reason = UNKNOWN_REASON;
			messageId = -1;
			messageStringId = strId;
			args = a;
		}

		internal ClientException (string strId, Object[] a, Exception innerException) : base (innerException.Message, innerException)
		{
			reason = UNKNOWN_REASON;
			messageId = -1;
			messageStringId = strId;
			args = a;
		}
	}
}
