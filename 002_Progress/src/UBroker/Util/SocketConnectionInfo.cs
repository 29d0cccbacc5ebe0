using System;
using System.Web;

namespace Progress.UBroker.Util
{
	/// <summary>
	/// Container class that holds all the information needed to establish
	/// a connetion to a particular AppServer.
	/// The information is in the form of a URL string and is passed to the
	/// constructur of this object.
	/// </summary>
	public class SocketConnectionInfo 
	{
        /// <summary>
        /// Default host name.
        /// </summary>
        public const System.String DEF_HOST               = "localhost";
        
        /// <summary>
        /// Default URL protocol
        /// </summary>
        public const System.String DEF_PROTOCOL           = "file";
        
        /// <summary>
        /// Defaukt Name Server port
        /// </summary>
        public const int DEF_PORT_NAMESERVER    = 5162;

        /// <summary>
        /// Defaukt App Server port
        /// </summary>
        public const int DEF_PORT_APPSERVER     = 3090;

        /// <summary>
        /// Defaukt WebSpeed port
        /// </summary>
        public const int DEF_PORT_WEBSPEED      = 3090;

        private System.String url;
        private System.String host;
        private System.String service;
        private System.String protocol;
        private int port;

        /// <summary>
        /// The host name
        /// </summary>
        public virtual string Host
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }

        /// <summary>
        /// The Service Name
        /// </summary>
        public virtual System.String Service
        {
            get
            {
                return service;
            }
            set
            {
                service = value;
            }
        }
        

        /// <summary>
        /// The Protocol to communicate with the server
        /// </summary>
        public virtual System.String Protocol
        {
            get
            {
                return protocol;
            }
            set
            {
                protocol = value;
            }
        }

        /// <summary>
        /// Specifies The port the server is listening to
        /// </summary>
        public virtual int Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }

        /// <summary>
        /// The Connection string
        /// </summary>
        public virtual System.String Url
        {
            get
            {
                return protocol + "://" + host + ":" + port + "/" + service;
            }
        }

         
        /// <summary>
        /// Constructor.
        /// </summary>
        ///	<param name="url">String that specifies how to connect to an appserver.</param>
        /// <exception cref="UriFormatException"> when url is not a type appserver or file.
        /// not a valid APService URL.</exception>
        public SocketConnectionInfo(System.String url)
        {
            // Uri throws UriFormatException for a malformed string and ArgumentNullException for
            // null, before any field is set.
            Uri tmpUri = new Uri(url);
            protocol = tmpUri.Scheme;
            host = tmpUri.Host;
			if (host.Length == 0)
				host = DEF_HOST;
            System.String path = tmpUri.AbsolutePath;
            // AbsolutePath begins with "/" for these URLs, so Substring(1) removes it. A bare "/"
            // leaves an empty service here, unlike the two-argument constructor. The path stays
            // percent-escaped.
            service = path.Substring(1);
            port = tmpUri.Port;
            // Uri.Port is -1 only when no port is written and the scheme has no known default.
            // http without a port still gets 80 and passes.
            if (port == -1)
                throw new UriFormatException("Port number required");
        }  
         
        /// <summary>
        /// Constructor.
        /// </summary>
        ///	<param name="url">String that specifies how to connect to an appserver.</param>
        /// <exception cref="UriFormatException"> when url is not a type appserver or file.
        /// not a valid APService URL.</exception>
        public SocketConnectionInfo(System.String url, int defPort)
        {
            Uri tmpUri = new Uri(url);
            protocol = tmpUri.Scheme;
            host = tmpUri.Host;
			if (host.Length == 0)
				host = DEF_HOST;
            System.String path = tmpUri.AbsolutePath;
            // Rejects URLs without a service name, that is, an empty path or only "/".
            if (path.Length == 0 || path.Equals("/"))
				throw new UriFormatException("Missing service name");
            service = path.Substring(1);
            port = tmpUri.Port;
            // defPort applies only when Uri reports -1. For a scheme with a known default, such as
            // http, that default wins over defPort.
            if (port == -1)
            {
                port = defPort;
            }
        }

	} // end of class SocketConnectionInfo
}
