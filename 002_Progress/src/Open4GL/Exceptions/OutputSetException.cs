using System;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>
    /// The default constructor uses message id 40 with no arguments. ProDataException.ProException
    /// relies on it when no exception was supplied.
    /// </summary>
    public class OutputSetException : Progress.Open4GL.Exceptions.Open4GLException
    {
		public OutputSetException () : base (40L, null)
		{
		}
        public OutputSetException (long id, Object[] args) : base (id, args)
		{	
		}
		public OutputSetException (long id, Object[] args, Exception innerException) : base (id, args, innerException)
		{	
		}
		/// <summary>Constructor for when calling the new message file </summary>
		public OutputSetException (string s, Object[] args) : base (s, args, true)
		{
		}
		/// <summary>Constructor for when calling the new message file </summary>
		public OutputSetException (string s, Object[] args, Exception innerException) : base (s, args, innerException, true)
		{
		}
    }
}
