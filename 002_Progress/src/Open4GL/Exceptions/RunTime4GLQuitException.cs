/*
 * Subtype that createException builds for QUIT_CONDITION; it adds nothing to RunTime4GLException.
 */
using System;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL.Exceptions
{
    public class RunTime4GLQuitException : RunTime4GLException
	{
        public RunTime4GLQuitException(long id, Object[] args, int err) : base (id, args, err)
		{
		}
	}
}
