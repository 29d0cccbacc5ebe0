/*
 * Subtype that createException builds for ERROR_CONDITION; it adds nothing to RunTime4GLException.
 */
using System;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Exceptions
{
    public class RunTime4GLErrorException : RunTime4GLException
	{
        public RunTime4GLErrorException (long id, Object[] args, int err) : base (id, args, err)
		{
		}
	}
}
