/*
 * Reports a malformed connection URL, passing the URL as the message argument and the parse error
 * as the cause.
 */
using System;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>The connection URL is not valid.</summary>
    public class BadURLException : ConnectException
    {
        public BadURLException(string url, UriFormatException previous)
            : base("Bad URL format: %s", new object[] { url }, previous, false)
        {
        }
    }
}
