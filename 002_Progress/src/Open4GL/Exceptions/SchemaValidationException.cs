using System;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>
    /// Built only from string message ids with arguments; there is no numeric-id constructor.
    /// </summary>
    public class SchemaValidationException : Open4GLException
	{
		/// <summary>Constructor for when calling the new ID system (message files) </summary>
		public SchemaValidationException (string s, Object[] args) : base (s, args, true)
		{
		}
	}
}
