using System;
using System.Web;
using Progress.Common.Util;

namespace Progress.UBroker.Util
{
	/// <summary>
	/// Container class that holds all the information needed to establish
	/// a connetion to a particular AppServer.
	/// The information is in the form of a URL string and is passed to the
	/// constructur of this object.
	/// </summary>
	public class SocketConnectionInfoEx : ValriviaURLParser
	{ 
        /// <summary>
        /// Default host name.
        /// </summary>
        public const String DEF_HOST = "localhost";

        public const int FILE_PROTOCOL = 0;

        public const int APPSERVER_PROTOCOL = 1;

        public const int HTTP_PROTOCOL = 2;

        public const int HTTPS_PROTOCOL = 3;

        public const int APPSERVERDC_PROTOCOL = 4;

        public const int APPSERVERS_PROTOCOL = 5;

        public const int APPSERVERDCS_PROTOCOL = 6;

        /// <summary>
        /// Index order must match the *_PROTOCOL constants: FILE_PROTOCOL is 0 and names "file",
        /// APPSERVERDCS_PROTOCOL is 6 and names "appserverDCS". The array is public and writable,
        /// so changing it changes ProtocolType for every instance.
        /// </summary>
        public static String[] PROTOCOL_NAMES = {
                                                    "file",
                                                    "appserver",
                                                    "http",
                                                    "https",
                                                    "appserverDC", "appserverS", "appserverDCS"
                                                };

        public const String DEF_PROTOCOL = "AppServer";

        /// <summary>
        /// Defaukt Name Server port
        /// </summary>
        public const int DEF_PORT_NAMESERVER = 5162;

        /// <summary>
        /// Defaukt App Server port
        /// </summary>
        public const int DEF_PORT_APPSERVER = 3090;

        /// <summary>
        /// Defaukt WebSpeed port
        /// </summary>
        public const int DEF_PORT_WEBSPEED = 3090;
        
        
        /// <summary>
        /// Defaukt Http port
        /// </summary>
        public const int DEF_PORT_HTTP = 80;
        
        /// <summary>
        /// Defaukt Https port
        /// </summary>
        public const int DEF_PORT_HTTPS = 443;


		/// <summary>
		/// The index of the protocol in PROTOCOL_NAMES, or -1 if unknown
		/// </summary>
		public virtual int ProtocolType
		{
			get
			{
			    String scheme = base.Scheme;
			    int ptype = -1;
			    for(int i=0;i<PROTOCOL_NAMES.Length;i++){
			        // The match ignores case, so "AppServer" (DEF_PROTOCOL) and "APPSERVER" both
			        // give 1. A scheme not in the list gives -1.
			        if(scheme.ToUpper().Equals(PROTOCOL_NAMES[i].ToUpper())){
			            ptype = i;
			            break;
			        }
			    }
			    return ptype;
			}
			set
			{
			    // Only the upper bound is checked. A value at or above the array length is ignored
			    // silently, while a negative value throws IndexOutOfRangeException.
			    if(value < PROTOCOL_NAMES.Length) base.Scheme = PROTOCOL_NAMES[value];
			}
		}

		/// <summary>
		/// Specifies The port the server is listening to
		/// </summary>
		public virtual int Port
		{
			get
			{
			    return base.Port;
			}
			set
			{
			    base.Port = value;
			}
		}

		/// <summary>
		/// The Protocol to communicate with the server
		/// </summary>
		public virtual System.String Protocol
		{
		    get
		    {
				return base.Scheme;
		    }
		    set
		    {
				base.Scheme = value;
		    }
		}

		public int TcpKeepAliveTime = 0;

		public int TcpKeepAliveInterval = 0;
		
		/// <summary>
        /// Constructor.
        /// </summary>
        ///	<param name="url">String that specifies how to connect to an appserver.</param>
        /// <exception cref="UriFormatException"> when url is not a type appserver or file.
        /// not a valid APService URL.</exception>
        public SocketConnectionInfoEx(System.String url)
        {
		    // All parts come from the base parseURL. Port and Protocol read and write the base
		    // Port and Scheme, so later edits there are seen here.
		    base.parseURL(url);
        }  
	} // end of class SocketConnectionInfoEx
}
