using System.Collections;
using System.IO;
using System.Net;

namespace Progress.UBroker.Util
{
    /// <summary>An HTTP response: its status code, headers and the whole entity (read when the response arrives).</summary>
    public class HTTPResponse
    {
        private readonly int m_status;
        private readonly WebHeaderCollection m_headers;
        private readonly byte[] m_data;

        internal HTTPResponse(HttpWebResponse response)
        {
            using (response)
            {
                m_status = (int)response.StatusCode;
                m_headers = response.Headers;
                MemoryStream data = new MemoryStream();
                using (Stream s = response.GetResponseStream())
                {
                    if (s != null)
                        s.CopyTo(data);
                }
                m_data = data.ToArray();
            }
        }

        public virtual int getStatusCode()
        {
            return m_status;
        }

        /// <summary>The value of the header (case-insensitive name), null if absent.</summary>
        public virtual string getHeader(string name)
        {
            return m_headers[name];
        }

        /// <summary>The names of the response headers.</summary>
        public virtual ICollection listHeaders()
        {
            return m_headers.AllKeys;
        }

        public virtual byte[] getData()
        {
            return m_data;
        }
    }
}
