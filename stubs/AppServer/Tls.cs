// Stand-in for the TLS side of the Progress AppServer's secure ports (the SSL-enabled broker for
// AppServerDCS:// and AppServerS://, the AIA under https://), which can't be had here: each
// connection is wrapped in .NET's SslStream, authenticated as server with the certificate given
// on the command line (a PKCS#12 file without password, made by make-certs.sh for the tests).
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace AppServer
{
    public static class Tls
    {
        public static X509Certificate2 Certificate;

        public static Stream Accept(Stream stream)
        {
            SslStream ssl = new SslStream(stream);
            ssl.AuthenticateAsServer(Certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
            return ssl;
        }
    }
}
