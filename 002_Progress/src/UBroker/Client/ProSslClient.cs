/*
 * Opens a TCP connection to a host, runs a TLS client handshake over it, and then reports details
 * of the negotiated session. Each constructor that takes arguments calls one of two init
 * overloads. These resolve the address, connect with an optional millisecond timeout, choose the
 * name to authenticate against, and call AuthenticateAsClient on an SslStream built over the
 * connection's NetworkStream. During that handshake the SslStream calls ValidateServerCertificate,
 * which reads m_serverName, m_noHostVerify, m_dns_fail and m_isStrictHostVerify, so all of these
 * must be set before authentication starts. The wildcard helpers and getCN serve that callback,
 * and the properties read the negotiated protocol, cipher, hash and key exchange from the
 * SslStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Progress.UBroker.Util;

namespace Progress.UBroker.Client
{
    public class ProSslClient : TcpClient
    {
        /// <summary>
        /// Read-only view of the connected socket, which isRecvTimeout polls directly.
        /// </summary>
        public new Socket Client => base.Client;

        private bool disposed = false;
        private NetworkStream m_baseStream = null;
        /// <summary>
        /// Created in init over the same connection as m_baseStream; stays null after the
        /// parameterless constructor, which is why every session property checks it before use.
        /// </summary>
        private SslStream m_sslStream = null;
        private X509Certificate m_serverCertificate = null;
        private string m_certName = null;
        /// <summary>
        /// Set by ValidateServerCertificate when the presented certificate's hash is one of the
        /// fixed values in isDefaultCert; it can only become true when the handshake reported some
        /// policy error.
        /// </summary>
        private bool m_isDefaultCert = false;
        private string m_certHashString = null;
        private bool m_noHostVerify = false;
        /// <summary>
        /// Name passed to AuthenticateAsClient and later matched against the certificate's CN and
        /// SAN wildcards, so it must hold its final value before the handshake.
        /// </summary>
        private string m_serverName = null;
        /// <summary>
        /// The tokens parseProtocol accepts, compared exactly and case-sensitively; TLSv1 is also
        /// the default of the six-argument init.
        /// </summary>
        private string SSLv3 = "SSLv3";
        private string SSLv2 = "SSLv2";
        private string TLSv1 = "TLSv1";
        private string TLSv1_1 = "TLSv1.1";
        private string TLSv1_2 = "TLSv1.2";
        /// <summary>
        /// Set only by the eight-argument init when the reverse lookup of a numeric host fails; it
        /// lets a name mismatch pass for a certificate that carries no extensions.
        /// </summary>
        private bool m_dns_fail = false;
        private bool m_isStrictHostVerify = false;

        public ProSslClient() : base()
        {
        }

        /// <summary>
        /// Uses a 200 ms connect timeout, host verification on and no protocol list, so the
        /// handshake is limited to TLSv1.
        /// </summary>
        public ProSslClient(String hostname, int port) : base()
        {
            init(hostname, port, 200, null, false, false);
        }

        public ProSslClient(String hostname, int port, int sktTo, bool noHostVerify, bool noSessionReuse)
        {
            init(hostname, port, sktTo, null, noHostVerify, noSessionReuse);
        }

        public ProSslClient(String hostname, int port, int sktTo, String servername, string protocols,
            bool noHostVerify, bool noSessionReuse, Logger m_loggingObj)
        {
            init(hostname, port, sktTo, servername, protocols, noHostVerify, noSessionReuse, m_loggingObj);
        }

        /// <summary>
        /// Strict mode is stored before init runs because the validation callback reads it during
        /// the handshake inside init.
        /// </summary>
        public ProSslClient(String hostname, int port, int sktTo, String servername, string protocols,
            bool noHostVerify, bool strictHostNameVerify, bool noSessionReuse, Logger m_loggingObj)
        {
            setStrictHostNameVerify(strictHostNameVerify);
            init(hostname, port, sktTo, servername, protocols, noHostVerify, noSessionReuse, m_loggingObj);
        }

        ~ProSslClient()
        {
            // A finalizer call passes false, so Dispose releases only what base.Dispose handles
            // and does not touch the managed streams.
            Dispose(false);
        }

        private void init(string hostname, int port, int sktTo, string serverName, string protocols, bool noHostVerify,
            bool noSessionReuse, Logger m_loggingObj)
        {
            // This starting value is only read when the connect succeeds, and by then it has been
            // replaced with the measured connect time.
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks);
            bool ignoreConnectionTimeout = false;
            try
            {
                IPAddress[] ipList = Dns.GetHostAddresses(hostname);
                IAsyncResult result = this.BeginConnect(ipList, port, null, null);
                DateTime conectStartTime = DateTime.Now;
                // Waits at most sktTo milliseconds for the connect; a value of zero or less waits
                // until BeginConnect completes without any limit.
                if ((sktTo > 0) && !result.AsyncWaitHandle.WaitOne(sktTo, false))
                {
                    throw new TimeoutException("Socket Connection TimeOut Exception");
                }

                // Measured from after BeginConnect, so DNS resolution time is not counted against
                // the timeout.
                ts = DateTime.Now - conectStartTime; //SSLSocket Connection Time
                EndConnect(result);
            }
            catch (TimeoutException)
            {
                ignoreConnectionTimeout = true;
                // The logger is used here without a null check, so callers of this overload must
                // pass a non-null Logger.
                m_loggingObj.LogMsgln(2, 5, false , "Socket Connection TimeOut Exception for hostname : " + hostname);
                throw new TimeoutException("Socket Connection TimeOut Exception");
            }
            catch (Exception)
            {
                ignoreConnectionTimeout = true;
                // Other connect or lookup failures are logged and swallowed, and execution
                // continues to the stream setup below without a connected socket.
                m_loggingObj.LogMsgln(2, 5, false, "GetHostAddresses for hostname : " + hostname);
            }

            // Decides whether the host is an IP literal from its first character alone; an empty
            // hostname makes ToCharArray throw ArgumentOutOfRangeException.
            char[] ipaddress = hostname.ToCharArray(0, 1);
            char numericVal = ipaddress[0];

            if ((numericVal >= '0') && (numericVal <= '9'))
            {
                if (!m_loggingObj.ignore(5))
                {
                    m_loggingObj.LogMsgln(2, 5, false, "Trying to Resolve host name from IP Address  : " + hostname);
                }
                try
                {
                    // A reverse lookup turns a numeric address into a host name, so that
                    // certificate name checks compare against a name rather than an address.
                    IPHostEntry ihe =
                        Dns.GetHostEntry(hostname);
                    m_serverName = ihe.HostName;
                    if (!m_loggingObj.ignore(5))
                    {
                        m_loggingObj.LogMsgln(2, 5, false, "Successfully resolve hostname : '" + m_serverName + "'  from IP Address '" + hostname + "' using (Dns.GetHostEntry)");
                    }
                }
                catch (Exception)
                {
                    if (!m_loggingObj.ignore(5))
                    {
                        m_loggingObj.LogMsgln(2, 5, false, "Unable to resolve hostname from IP Address '" + m_serverName + "' (Using Dns.GetHostEntry) : ");
                        m_loggingObj.LogMsgln(2, 5, false, "DNS loopup fails for IP Address : " + hostname);
                    }
                    // Falls back to the literal address and sets m_dns_fail, which
                    // ValidateServerCertificate later uses to accept a name mismatch.
                    m_serverName = hostname;
                    m_dns_fail = true;
                }
            }
            else
            {
                if (!m_loggingObj.ignore(5))
                {
                    m_loggingObj.LogMsgln(2, 5, false, "Remote host in the form of hostname  : " + hostname);
                }
                m_serverName = hostname;
            }

            // An explicit server name overrides the resolved or literal host, and it is the name
            // sent for SNI and used in verification.
            if (serverName != null)
            {
                m_serverName = serverName;
                if (!m_loggingObj.ignore(5))
                {
                    m_loggingObj.LogMsgln(2, 5, false, "SNI server name  : " + m_serverName);
                }
            }

            // Must be assigned before AuthenticateAsClient, because the validation callback reads
            // it during the handshake.
            m_noHostVerify = noHostVerify;
            m_baseStream = GetStream();
            // The SslStream wraps the same connection as m_baseStream, and false means that
            // disposing the SslStream also closes that inner stream.
            m_sslStream = new SslStream(GetStream(),
                false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);

            if (sktTo > 0)
            {
                // Only the time left after connecting becomes the read timeout; for example sktTo
                // 200 with a 50 ms connect gives ReadTimeout 150. If nothing is left, the stream
                // keeps its default timeout.
                if (!ignoreConnectionTimeout) sktTo = sktTo - (int) ts.TotalMilliseconds;
                if (sktTo > 0) m_sslStream.ReadTimeout = sktTo;
            }

            try
            {
                if (protocols != null)
                {
                    // A list such as "TLSv1.1,TLSv1.2" becomes Tls11|Tls12; the third argument
                    // false turns off certificate revocation checking.
                    SslProtocols sslvlist = parseProtocol(protocols.Split(','));
                    m_sslStream.AuthenticateAsClient(m_serverName, null, (SslProtocols) sslvlist, false);
                }
                else
                    m_sslStream.AuthenticateAsClient(m_serverName);
            }
            catch (AuthenticationException e)
            {
                // Prints the reason for the failed handshake and rethrows it unchanged to the
                // caller.
                Console.WriteLine("Exception: {0}", e.Message);
                throw;
            }
        }

        /// <summary>
        /// Unlike the eight-argument overload, nothing here catches connect or DNS failures, so
        /// they propagate, and a failed reverse lookup does not set m_dns_fail.
        /// </summary>
        private void init(String hostname, int port, int sktTo, string protocols, bool noHostVerify,
            bool noSessionReuse)
        {
            IPAddress[] ipList = Dns.GetHostAddresses(hostname);
            IAsyncResult result = this.BeginConnect(ipList, port, null, null);
            DateTime conectStartTime = DateTime.Now;
            if ((sktTo > 0) && !result.AsyncWaitHandle.WaitOne(sktTo, false))
            {
                throw new TimeoutException("Socket Connection TimeOut Exception");
            }

            TimeSpan ts = DateTime.Now - conectStartTime; //SSLSocket Connection Time
            EndConnect(result);

            char[] ipaddress = hostname.ToCharArray(0, 1);
            char numericVal = ipaddress[0];

            if ((numericVal >= '0') && (numericVal <= '9'))
            {
                try
                {
                    IPHostEntry ihe =
                        Dns.GetHostEntry(hostname);
                    m_serverName = ihe.HostName;
                }
                catch (Exception)
                {
                    m_serverName = hostname;
                }
            }
            else
                m_serverName = hostname;

            m_noHostVerify = noHostVerify;
            m_baseStream = GetStream();
            m_sslStream = new SslStream(GetStream(),
                false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);

            if (sktTo > 0)
            {
                // The connect time is always subtracted here, since this overload has no path
                // where the connect failed and execution went on.
                sktTo = sktTo - (int) ts.TotalMilliseconds;
                if (sktTo > 0) m_sslStream.ReadTimeout = sktTo;
            }

            // With no protocol list the handshake is restricted to TLSv1 only.
            if (protocols == null) protocols = TLSv1;

            try
            {
                if (protocols != null)
                {
                    SslProtocols sslvlist = parseProtocol(protocols.Split(','));
                    m_sslStream.AuthenticateAsClient(m_serverName, null, (SslProtocols) sslvlist, false);
                }
                else
                    m_sslStream.AuthenticateAsClient(m_serverName);
            }
            catch (AuthenticationException e)
            {
                Console.WriteLine("Exception: {0}", e.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds a flag set from exact token matches without trimming, so "TLSv1, TLSv1.2" matches
        /// only TLSv1 and prints " TLSv1.2" as invalid. If no token matches, the result is
        /// SslProtocols.None.
        /// </summary>
        public SslProtocols parseProtocol(string[] versions)
        {
            SslProtocols sslvlist = SslProtocols.None;
            for (int i = 0; i < versions.Length; i++)
            {
                if (SSLv3.Equals(versions[i]))
                    sslvlist |= System.Security.Authentication.SslProtocols.Ssl3;
                else if (SSLv2.Equals(versions[i]))
                    sslvlist |= System.Security.Authentication.SslProtocols.Ssl2;
                else if (TLSv1.Equals(versions[i]))
                    sslvlist |= System.Security.Authentication.SslProtocols.Tls;
                else if (TLSv1_1.Equals(versions[i]))
                    sslvlist |= System.Security.Authentication.SslProtocols.Tls11;
                else if (TLSv1_2.Equals(versions[i]))
                    sslvlist |= System.Security.Authentication.SslProtocols.Tls12;
                else
                    Console.WriteLine("Invalide protocol :{0}", versions[i]);
            }

            return sslvlist;
        }

        /// <summary>
        /// Returns true either when the handshake reported no policy errors, or when the only error
        /// is a name mismatch and one of the relaxations below applies. Any other error, or a name
        /// mismatch combined with chain errors, returns false.
        /// </summary>
        public bool ValidateServerCertificate(Object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            bool valid = false;
            X509Certificate2 certificate2 = new X509Certificate2(certificate);
            X509ExtensionCollection extCollection = certificate2.Extensions;
            string[] dnsName = null;


            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                valid = true;
            }
            else
            {
                // The default-certificate flag is recorded whenever there is any error, whether or
                // not the certificate ends up accepted.
                if (isDefaultCert(certificate)) //PCT 1 Server Cert
                    m_isDefaultCert = true;
                if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch)
                {
                    if (m_noHostVerify) //for dynamic noHostVerify property
                    {
                        valid = true;
                    }
                    else if (isWildcardMatch(m_serverName, getCN(certificate))) //PCT 2
                    {
                        valid = true;
                    }

                    else if (extCollection.Count > 0)
                    {
                        X509ExtensionEnumerator enumerator = extCollection.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            X509Extension extension = enumerator.Current;

                            if (extension.Oid.Value.Equals("2.5.29.17"))
                            {
                                AsnEncodedData asndata =
                                    new AsnEncodedData(extension.Oid, extension.RawData);
                                // Single-line formatting gives comma-separated entries such as
                                // "DNS Name=*.a.b", which are then split on commas below.
                                string str = asndata.Format(false);
                                if (str.Length > 0)
                                    dnsName = str.Split(','); //SAN List
                                break;
                            }
                        }

                        if (dnsName != null)
                        {
                            foreach (var san in dnsName)
                            {
                                // Only wildcard SAN entries are checked, because an exact SAN
                                // match would not have produced a name-mismatch error in the first
                                // place.
                                if (san.Contains("*"))
                                {
                                    String wildcard = san.Replace("DNS Name=", "");
                                    if (isWildcardMatch(m_serverName, wildcard.Trim())) //PCT 3
                                    {
                                        valid = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (m_dns_fail)
                    {
                        valid = true;
                    }
                }
            }

            if (valid)
            {
                // The subject name is recorded only for an accepted certificate, and
                // CertificateName reports it.
                m_certName = certificate.GetName();
            }
            return valid;
        }

        /// <summary>
        /// Integer parameter as passed in microseconds
        /// </summary>
        /// <param name="rv"></param>
        /// <returns></returns>
        public bool isRecvTimeout(int rv)
        {
            /* Check Receive timeout*/
            Socket client = Client;
            // Waits up to rv microseconds and returns true when data can be read or the connection
            // has been closed or reset, and false when neither happens in that time.
            bool isRecvTimeout = client.Poll(rv, SelectMode.SelectRead);
            return isRecvTimeout;
        }

        public void setStrictHostNameVerify(bool isStrictHostVerify)
        {
            m_isStrictHostVerify = isStrictHostVerify;
        }

        public X509Certificate localCertificateCallback(object sender,
            string targetHost, X509CertificateCollection localCertificates,
            X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            Console.WriteLine("In LocalCertificateSelectionCallback");
            // Returns whichever remote certificate it is given, after printing a trace line.
            return remoteCertificate;
        }

        public SslStream GetSslStream()
        {
            return m_sslStream;
        }

        public void WriteEncrypted(byte[] buffer, int offset, int cbBytes)
        {
            // Writes straight to the NetworkStream and bypasses the SslStream, so the bytes go out
            // exactly as given without TLS framing.
            m_baseStream.Write(buffer, offset, cbBytes);
        }

        public int ReadEncrypted(byte[] buffer, int offset, int size)
        {
            int bytesRead = 0;
            try
            {
                // Reads raw bytes from the NetworkStream and not through the SslStream.
                bytesRead = m_baseStream.Read(buffer, offset, size);
            }
            catch (IOException)
            {
            }
            // An IOException yields 0, the same as end of stream, so callers cannot tell the two
            // apart.
            return bytesRead;
        }

        public new void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // The SslStream is disposed before the inner NetworkStream is closed and
                        // the client itself is shut down.
                        if (m_sslStream != null) m_sslStream.Dispose();
                        m_sslStream = null;
                        if (m_baseStream != null) m_baseStream.Close();
                        this.Close();
                    }
                    // If disposing equals false, the method has been called by the
                    // runtime from inside the finalizer and you should not reference
                    // other objects. Only unmanaged resources can be disposed.
                }
                finally
                {
                    // Note disposing has been done.
                    disposed = true;
                    // Runs in the finally block so that the base class releases its resources even
                    // if closing the streams throws; the disposed flag makes any later call do
                    // nothing.
                    base.Dispose(disposing);
                }
            }
        }

        // Returns the protocol that is used for the SSL Session.

        public string Protocol
        {
            get
            {
                // Returns an empty string before init has created the stream, for example after
                // the parameterless constructor.
                if (m_sslStream == null)
                    return "";
                else
                    return m_sslStream.SslProtocol.ToString();
            }
        }

        //Retuns the cipher suite used.
        public string Cipher
        {
            get
            {
                if (m_sslStream == null)
                    return "";
                else
                    return m_sslStream.CipherAlgorithm.ToString();
            }
        }

        //Returns the strength of the cipher suite used.

        public int CipherStrength
        {
            get
            {
                // Zero means that no stream exists yet.
                if (m_sslStream == null)
                    return 0;
                else
                    return m_sslStream.CipherStrength;
            }
        }

        //Returns the hash algorithm used.
        public string Hash
        {
            get
            {
                if (m_sslStream == null)
                    return "";
                else
                    return m_sslStream.HashAlgorithm.ToString();
            }
        }

        //Returns the strength of the hash algorithm used.
        public int HashStrength
        {
            get
            {
                if (m_sslStream == null)
                    return 0;
                else
                    return m_sslStream.HashStrength;
            }
        }

        //Returns the Key Exchange Algorithm used.
        public string KeyExchange
        {
            get
            {
                if (m_sslStream == null)
                    return "";
                else
                    return m_sslStream.KeyExchangeAlgorithm.ToString();
            }
        }
        //Returns the name of the accepted server certificate.
        public string CertificateName
        {
            get { return m_certName; }
        }

        public string CertificateHashString
        {
            get { return m_certHashString; }
        }

        //Returns the Key Exchange Strength.
        public int KeyExchangeStrength
        {
            get
            {
                if (m_sslStream == null)
                    return 0;
                else
                    return m_sslStream.KeyExchangeStrength;
            }
        }

        //Returns the Server Public Certificate.
        public X509Certificate ServerCertificate
        {
            get { return m_serverCertificate; }
        }

        public bool IsDefaultServerCertificate
        {
            get { return m_isDefaultCert; }
        }

        /// <summary>
        /// Compares the certificate's SHA-1 thumbprint, as returned by GetCertHashString in
        /// uppercase hex, against four fixed values; a null certificate returns false.
        /// </summary>
        private bool isDefaultCert(X509Certificate certificate)
        {
            bool valid = false;
            /* Checks whether server certificate is the default server certificate*/
            if (certificate != null)
            {
                bool DefaultCert = certificate.GetCertHashString().Equals("EB31FBA0606E884541A2BDBE38CB751E7ED08C43") ||
                    certificate.GetCertHashString().Equals("71B7F07626DFBB27C871D7F63BBB7B80ABFE2195") ||
                    certificate.GetCertHashString().Equals("A371FCF2678CB642DBA585540642392C150D6F49") ||
                    certificate.GetCertHashString().Equals("B05AD4FC19F983C5F486AB128CB04586C6737230");
                valid = DefaultCert;
            }
            return valid;
        }

        /// <summary>
        /// Returns true only when the last dot-separated label containing '*' is the first label or
        /// no label contains one. For example "*.a.b" is accepted and "x.*.b" is rejected, because
        /// cnt ends at 1.
        /// </summary>
        private bool isValidWildCard(String wildCardString)
        {
            int cnt = 0;
            int index = -1;

            char[] delimiterChars = {'.'};
            string[] tokenList = wildCardString.Split(delimiterChars);

            foreach (var token in tokenList)
            {
                index++;
                if (token.Contains("*")) cnt = index;
            }

            if (cnt == 0) return true;
            else return false;
        }

        /// <summary>
        /// Returns true when both names have the same number of dot-separated labels; "srv.a.b"
        /// against "*.a.b" gives 3 and 3, while "x.srv.a.b" gives 4 and fails.
        /// </summary>
        private bool wildCardMatchStrictMode(String regularString, String wildCardString)
        {
            char[] delimiterChars = {'.'};
            int regularCount = 0;
            int wildCardCount = 0;
            string[] regularList = regularString.Split(delimiterChars);
            foreach (var character in regularList)
            {
                regularCount++;
            }

            string[] wildList = wildCardString.Split(delimiterChars);
            foreach (var character in wildList)
            {
                wildCardCount++;
            }
            if (wildCardCount != regularCount) return false;
            else return true;
        }

        /// <summary>
        /// Runs its checks in order: both names present, '*' present, '*' only in the first label,
        /// equal label counts in strict mode, the literal prefix before the first '*', the literal
        /// suffix after the last '*', and finally a regex match.
        /// </summary>
        private bool isWildcardMatch(String regularString, string wildCardString)
        {
            if ((wildCardString == null) || (regularString == null))
            {
                return false;
            }

            if (!wildCardString.Contains("*"))
            {
                return false;
            }

            if (!isValidWildCard(wildCardString))
            {
                return false;
            }

            if (m_isStrictHostVerify) /*property to enforce strict hostname verification*/
            {
                bool match = wildCardMatchStrictMode(regularString, wildCardString);
                if (!match) return false;
            }

            if (!wildCardString.StartsWith("*"))
            {
                int firstwild = wildCardString.IndexOf('*');
                // For a pattern like "w*.a.b" the host must begin with "w".
                if (!regularString.StartsWith(wildCardString.Substring(0, firstwild)))
                {
                    return false;
                }
            }

            if (!wildCardString.EndsWith("*"))
            {
                // For "*.a.b", lastWild is 1, so the required suffix is ".a.b".
                int lastWild = wildCardString.LastIndexOf('*') + 1;
                if (!regularString.EndsWith(wildCardString.Substring(lastWild,
                    wildCardString.Length - lastWild)))
                {
                    return false;
                }
            }

            // Dots are escaped and each '*' becomes ".*", giving ".*\.a\.b". The regex is not
            // anchored, so without strict mode "x.srv.a.b" also matches "*.a.b".
            Regex regex = new Regex(wildCardString.Replace(".", "\\.").Replace("*", ".*"));
            return regex.IsMatch(regularString);
        }

        private String getCN(X509Certificate certificate)
        {
            String cn = null;
            String ret = certificate.Subject;
            if (ret != null)
            {
                // Uses the first "CN=" in the subject text and takes everything up to the next
                // comma or the end; "CN=srv.a.b, O=Org" gives "srv.a.b", and a subject without
                // "CN=" gives null.
                int start = ret.IndexOf("CN=");
                if (start >= 0)
                {
                    int end = ret.IndexOf(",", start);
                    if (end > 0)
                    {
                        cn = ret.Substring(start + 3, end - start - 3);
                    }
                    else
                    {
                        cn = ret.Substring(start + 3);
                    }
                }
            }
            return cn;
        }
    }
}
