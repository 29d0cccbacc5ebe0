using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using Progress.Common.Util;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// An HTTP/1.1 client connection to one server (http or https), on .NET's
    /// HttpWebRequest: GET, OPTIONS and POST requests with their own headers, a
    /// proxy (with its authentication), Basic authentication to the server, a timeout
    /// for each I/O, and POST bodies sent in chunks over one request (UBWebRequest's
    /// chunking state). Its keep-alive sockets are its own and close on stop().
    /// </summary>
    public class HTTPConnection
    {
        private static readonly List<string> s_noProxyHosts = new List<string>();
        private static int s_connections;

        private readonly string m_scheme;
        private readonly string m_host;
        private readonly int m_port;
        private readonly bool m_noHostVerify;
        private readonly string m_group;
        private object m_context;
        private int m_timeout;
        private WebProxy m_proxy;
        private NVPair[] m_defaultHeaders = new NVPair[0];
        private string m_basicAuth;
        private NetworkCredential m_credentials;
        private string m_serverName;
        private Uri m_lastUri;
        private HttpWebRequest m_chunkRequest;
        private Stream m_chunkStream;

        public HTTPConnection(string protocol, string host, int port, bool noHostVerify, bool strictHostVerify)
        {
            m_scheme = protocol.ToLower();
            if (m_scheme != "http" && m_scheme != "https")
                throw new ArgumentException("Unsupported protocol " + protocol);
            m_host = host;
            m_port = port;
            m_noHostVerify = noHostVerify && !strictHostVerify;
            m_group = "HTTPConnection-" + System.Threading.Interlocked.Increment(ref s_connections);
        }

        /// <summary>Requests to this host do not go through the proxy.</summary>
        public static void dontProxyFor(string host)
        {
            lock (s_noProxyHosts)
            {
                if (!s_noProxyHosts.Contains(host))
                    s_noProxyHosts.Add(host);
            }
        }

        public object getContext()
        {
            return m_context;
        }

        public void setContext(object context)
        {
            m_context = context;
        }

        /// <summary>Nothing asks the user: there is no user interaction.</summary>
        public void setAllowUserInteraction(bool allow)
        {
        }

        /// <summary>Timeout in milliseconds of each read or write, 0 for none.</summary>
        public void setTimeout(int timeout)
        {
            m_timeout = timeout;
        }

        public void setCurrentProxy(string host, string port)
        {
            m_proxy = new WebProxy(host, int.Parse(port));
        }

        public void setProxyAuth(string user, string password)
        {
            if (m_proxy != null)
                m_proxy.Credentials = new NetworkCredential(user, password);
        }

        public void setDefaultHeaders(NVPair[] headers)
        {
            m_defaultHeaders = headers ?? new NVPair[0];
        }

        /// <summary>The server name asked for (TLS server name and Host header).</summary>
        public void setSNI(string serverName)
        {
            m_serverName = serverName;
        }

        /// <summary>Base64 "user:password" sent as Basic authorization with every request (none for an empty user id).</summary>
        public void setUserAuthCredentials(string base64Credentials)
        {
            string plain = Encoding.ASCII.GetString(Convert.FromBase64String(base64Credentials));
            m_basicAuth = plain.StartsWith(":") ? null : "Basic " + base64Credentials;
        }

        /// <summary>User and (base64) password answering the server's authentication challenges.</summary>
        public void setUserCredentials(string user, string base64Password, string realm)
        {
            m_credentials = new NetworkCredential(user, Encoding.ASCII.GetString(Convert.FromBase64String(base64Password)));
        }

        public HTTPResponse Get(string url)
        {
            return send(newRequest("GET", resolve(url), null), null);
        }

        public HTTPResponse Options(string url)
        {
            return send(newRequest("OPTIONS", resolve(url), null), null);
        }

        /// <summary>
        /// Posts the data to the web request's URL. When the request is chunking, the first
        /// and the next chunks go out on one open request and give no response (null); the
        /// last chunk ends the request and gives its response.
        /// </summary>
        public HTTPResponse Post(byte[] data, NVPair[] headers, UBWebRequest webRequest)
        {
            Uri uri = webRequest != null ? webRequest.WEBREQUEST.RequestUri : (m_lastUri ?? resolve("/"));
            int state = webRequest != null ? webRequest.RQCHUNKINGSTATE : UBWebRequest.UBRQ_CHUNK_NONE;
            if (state == UBWebRequest.UBRQ_CHUNK_NONE)
                return send(newRequest("POST", uri, headers), data);

            if (state == UBWebRequest.UBRQ_CHUNK_FIRST || m_chunkRequest == null)
            {
                m_chunkRequest = newRequest("POST", uri, headers);
                m_chunkRequest.SendChunked = true;
                m_chunkStream = m_chunkRequest.GetRequestStream();
            }
            m_chunkStream.Write(data, 0, data.Length);
            m_chunkStream.Flush();
            if (state != UBWebRequest.UBRQ_CHUNK_LAST)
                return null;
            HttpWebRequest request = m_chunkRequest;
            m_chunkStream.Close();
            m_chunkRequest = null;
            m_chunkStream = null;
            return send(request, null);
        }

        /// <summary>Aborts a request in progress and closes the connection's sockets.</summary>
        public void stop()
        {
            if (m_chunkRequest != null)
            {
                m_chunkRequest.Abort();
                m_chunkRequest = null;
                m_chunkStream = null;
            }
            if (m_lastUri != null)
                ServicePointManager.FindServicePoint(m_lastUri, proxyFor(m_lastUri)).CloseConnectionGroup(m_group);
        }

        private Uri resolve(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return new Uri(url);
            return new Uri(new UriBuilder(m_scheme, m_host, m_port).Uri, url);
        }

        private IWebProxy proxyFor(Uri uri)
        {
            if (m_proxy == null)
                return null;
            lock (s_noProxyHosts)
            {
                if (s_noProxyHosts.Exists(h => string.Equals(h, uri.Host, StringComparison.OrdinalIgnoreCase)))
                    return null;
            }
            return m_proxy;
        }

        private HttpWebRequest newRequest(string method, Uri uri, NVPair[] headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            m_lastUri = uri;
            request.Method = method;
            request.ConnectionGroupName = m_group;
            request.KeepAlive = true;
            request.AllowAutoRedirect = false;
            request.ServicePoint.Expect100Continue = false;
            request.Timeout = m_timeout == 0 ? System.Threading.Timeout.Infinite : m_timeout;
            request.ReadWriteTimeout = request.Timeout;
            IWebProxy proxy = proxyFor(uri);
            request.Proxy = proxy;
            if (m_serverName != null)
                request.Host = m_serverName + (uri.IsDefaultPort ? "" : ":" + uri.Port);
            if (m_scheme == "https")
                request.ServerCertificateValidationCallback = validateCertificate;
            if (m_credentials != null)
            {
                request.Credentials = m_credentials;
                request.PreAuthenticate = true;
            }
            string auth = m_basicAuth ?? AuthorizationInfo.headerValue(m_context, uri.Host, uri.Port, uri.AbsolutePath);
            if (auth != null)
                request.Headers[HttpRequestHeader.Authorization] = auth;
            if (proxy != null)
            {
                Uri p = m_proxy.Address;
                string proxyAuth = AuthorizationInfo.headerValue(m_context, p.Host, p.Port, "/");
                if (proxyAuth != null)
                    request.Headers[HttpRequestHeader.ProxyAuthorization] = proxyAuth;
            }
            foreach (NVPair h in m_defaultHeaders)
                request.Headers[h.getName()] = h.getValue();
            if (headers != null)
                foreach (NVPair h in headers)
                    request.Headers[h.getName()] = h.getValue();
            return request;
        }

        private HTTPResponse send(HttpWebRequest request, byte[] body)
        {
            if (body != null)
            {
                request.ContentType = "application/octet-stream";
                request.ContentLength = body.Length;
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            try
            {
                return new HTTPResponse((HttpWebResponse)request.GetResponse());
            }
            catch (WebException e)
            {
                // An HTTP error status is a response like any other; the caller evaluates it.
                HttpWebResponse response = e.Response as HttpWebResponse;
                if (response == null)
                    throw;
                return new HTTPResponse(response);
            }
        }

        private bool validateCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                                         System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None || (errors == SslPolicyErrors.RemoteCertificateNameMismatch && m_noHostVerify);
        }
    }
}
