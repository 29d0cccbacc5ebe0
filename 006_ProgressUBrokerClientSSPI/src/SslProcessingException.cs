/*
 * Pairs an SSL processing message with an integer code. VerifyServerCertificate throws one with
 * code 0 when no certificate is present.
 */
namespace Progress.UBroker.Client.SSPI {
    using System;

    public class SslProcessingException : Exception {
        int errorCode;

        public SslProcessingException(String message, int e) : base(message) {
            errorCode = e;
        }
        public int ErrorCode {
            get {
                return errorCode;
            }
        }
    }
}
