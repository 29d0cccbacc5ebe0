/*
 * Open4GLException subtype whose four constructors pass arguments straight to the base, with
 * either a numeric message id or a string message id.
 */
using System;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Exceptions
{
    //When host connection or other host error is invoked during login
    public class SystemErrorException : Open4GLException
	{
        public SystemErrorException(long id, Object[] args)
            : base(id, args)
		{
		}
        public SystemErrorException(long id, Object[] args, Exception innerException)
            : base(id, args, innerException)
        {
        }
        /// <summary>
        /// The string-id overloads pass true to the base, as the message-file constructors of the
        /// other exception types do.
        /// </summary>
        public SystemErrorException(string s, Object[] args)
            : base(s, args, true)
        {
        }
        public SystemErrorException(string s, Object[] args, Exception innerException)
            : base(s, args, innerException, true)
        {
        }
	}
}
