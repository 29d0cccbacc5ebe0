using System;
using System.Collections.Generic;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// Authorization to send preemptively to a host and port (an HTTP server or a
    /// proxy) for the paths added: a scheme (Basic) and its credentials cookie
    /// (base64 "user:password"). Registered per context; HTTPConnections with that
    /// context send it with their requests.
    /// </summary>
    public class AuthorizationInfo
    {
        private static readonly Dictionary<object, List<AuthorizationInfo>> s_byContext =
            new Dictionary<object, List<AuthorizationInfo>>();

        private readonly string m_host;
        private readonly int m_port;
        private readonly string m_scheme;
        private readonly string m_realm;
        private readonly string m_cookie;
        private readonly List<string> m_paths = new List<string>();

        public AuthorizationInfo(string host, int port, string scheme, string realm, string cookie)
        {
            m_host = host;
            m_port = port;
            m_scheme = scheme;
            m_realm = realm;
            m_cookie = cookie;
        }

        /// <summary>Sends this authorization for the path and everything below it.</summary>
        public void addPath(string path)
        {
            m_paths.Add(path);
        }

        public static void addAuthorization(AuthorizationInfo info, object context)
        {
            lock (s_byContext)
            {
                List<AuthorizationInfo> list;
                if (!s_byContext.TryGetValue(context, out list))
                    s_byContext[context] = list = new List<AuthorizationInfo>();
                if (!list.Contains(info))
                    list.Add(info);
            }
        }

        public static void removeAuthorization(AuthorizationInfo info, object context)
        {
            lock (s_byContext)
            {
                List<AuthorizationInfo> list;
                if (context != null && s_byContext.TryGetValue(context, out list) && list.Remove(info) && list.Count == 0)
                    s_byContext.Remove(context);
            }
        }

        /// <summary>The header value ("scheme cookie") registered for the context, host, port and path; null if none.</summary>
        internal static string headerValue(object context, string host, int port, string path)
        {
            lock (s_byContext)
            {
                List<AuthorizationInfo> list;
                if (context == null || !s_byContext.TryGetValue(context, out list))
                    return null;
                foreach (AuthorizationInfo info in list)
                {
                    if (info.m_port == port && string.Equals(info.m_host, host, StringComparison.OrdinalIgnoreCase)
                        && info.m_paths.Exists(p => path.StartsWith(p, StringComparison.Ordinal)))
                        return info.m_scheme + " " + info.m_cookie;
                }
                return null;
            }
        }

        public override string ToString()
        {
            return m_scheme + " realm=\"" + m_realm + "\" " + m_host + ":" + m_port;
        }
    }
}
