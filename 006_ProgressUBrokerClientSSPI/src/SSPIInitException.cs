/*
 * Marks a failure to set up the SSL security context. It carries either an inner exception, in
 * which case ErrorCode is 0, or a numeric error code.
 */
namespace Progress.UBroker.Client.SSPI {
    using System;

    public class SSPIInitException : Exception {
        int errorCode;

        public SSPIInitException(Exception e) : base("Unable to initialize SSL security context", e) {
            errorCode = 0;
        }
        public SSPIInitException(int e) : base("Unable to initialize SSL security context") {
            errorCode = e;
        }
        public int ErrorCode {
            get {
                return errorCode;
            }
        }
    }
}
