/*
 * Pairs a message with a message number, which callers read back through MessageNumber.
 */
namespace Progress.UBroker.Client.SSPI {
    using System;

    public class ServerCertificateException : Exception {
        int msgNum;

        public ServerCertificateException(String message, int mNum) : base(message) {
            msgNum = mNum;
        }
        public int MessageNumber {
            get {
                return msgNum;
            }
        }
    }
}
