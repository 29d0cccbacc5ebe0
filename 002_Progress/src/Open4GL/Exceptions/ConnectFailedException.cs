/*
 * Signals that the AppServer refused a connection, keeping the refusal code and, when one is
 * given, the connect procedure's return value.
 */
using System;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>The AppServer refused the connection; its connect procedure's RETURN-VALUE, if any, is kept.</summary>
    public class ConnectFailedException : ConnectException
    {
        public ConnectFailedException(int code) : this(code, null)
        {
        }

        /// <summary>
        /// A null return value picks the format without the trailing text, so code 5 reads "(code
        /// 5).".
        /// </summary>
        public ConnectFailedException(int code, string returnValue)
            : base(returnValue == null ? "Connect failure: the AppServer refused the connection (code %s)."
                                       : "Connect failure: the AppServer refused the connection (code %s): %s",
                   new object[] { code, returnValue }, null, false)
        {
            // Fills the ProcReturnString inherited from Open4GLException. It stays null through
            // the code-only constructor.
            ProcReturnString = returnValue;
        }
    }
}
