using System;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>No more data (no HTTP response) where one was expected.</summary>
    public class EOFException : ProException
    {
        public EOFException(string message, Exception previous) : base(message, null, previous, false)
        {
        }
    }
}
