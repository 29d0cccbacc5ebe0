/*
 * Parses URLs for six scheme names and builds them back into strings. The parts are held in fields
 * that parseURL, the property setters and init all write: scheme, raw authority, user, password,
 * host, port, path, query and fragment. parseURL resets them through init, then walks the input
 * left to right with one moving position, passing the authority text to parseAuthority and the
 * port text to parseAuthorityPort. ToString, URL, getURLString and getAppServerURL assemble
 * strings from the fields, and getAppServerURL also fills in a default service and rejects layouts
 * its scheme does not allow. Per-scheme defaults come from two arrays that share their indexes.
 */
namespace Progress.Common.Util
{
    using System;
    using System.Text;
    public class ValriviaURLParser {
        private const String m_defHost = "localhost";
        private const String m_defPath = "/";
        private String m_scheme;
        /// <summary>
        /// Raw authority text as parsed; the Authority getter rebuilds its value from the split
        /// fields instead of reading this one.
        /// </summary>
        private String m_authority;
        private String m_authorityHost;
        private String m_path;

        /// <summary>
        /// Sets scheme, authority, host and path; the other fields take theirs from their
        /// initializers, which run before any constructor body, so a new instance starts in the
        /// same state init produces.
        /// </summary>
        private void  InitBlock()
        {
            m_scheme = m_validSchemes[0];
            m_authority = m_defHost;
            m_authorityHost = m_defHost;
            m_path = "/";
        }
        // AppServer attributes
        public virtual String Scheme {
			get {
	            return (m_scheme != null) ? new String(m_scheme.ToCharArray()) : null;
			}
			// Null or empty falls back to the first scheme; the name is not checked against the
			// list here, only in the URL getter.
			set {
				if (value != null && value.Length > 0)
				   
					m_scheme = value;
				else
					
					m_scheme = m_validSchemes[0];
			}
		}

        public virtual String Authority {
			get {
				StringBuilder temp = new StringBuilder(512);
	            if (m_authorityUser != null)
		        {
			        temp.Append(m_authorityUser);
				    if (m_authorityPwd != null)
					{
					    temp.Append(":");
					    temp.Append(m_authorityPwd);
					}
				    temp.Append("@");
				}
				if (m_authorityHost != null)
				{
					temp.Append(m_authorityHost);
					if (m_authorityPort != null)
					{
						temp.Append(":");
						temp.Append(m_authorityPort);
					}
				}
	            return (0 < temp.Length) ? new String(temp.ToString().ToCharArray()) : null;
			}
		}
        public virtual String Path
        {
			get {
	            return new String(m_path.ToCharArray());
			}
			// A missing leading '/' is added, so "svc" is stored as "/svc"; null or empty resets
			// the path to "/".
			set {
				if ((value != null) && (value.Length > 0))
				{
					if (value.StartsWith("/"))
						m_path = value;
					else
						m_path = "/" + value;
				}
				else
				    
					
					m_path = "/";
			}
        }

        public virtual String Query 
        {
			get {
				return (m_query == null) ? null : new String(m_query.ToCharArray());
			}
			// One leading '?' is stripped, and a lone "?" or an empty value clears the query to
			// null.
			set {
				if (value != null && value.Length > 0)
				{
					if (value.StartsWith("?"))
					{
						if (1 < value.Length)
						{
							m_query = value.Substring(1);
						}
						else
						{
							m_query = null;
						}
					}
					else
					{
						m_query = value;
					}
				}
				else
				{
					m_query = null;
				}
			}
        }

        public virtual String Fragment 
        {
			get {
	            return (m_fragment == null) ? null : new String(m_fragment.ToCharArray());
			}
			// Same rules as Query, with '#' in place of '?'.
			set {
				if (value != null && value.Length > 0)
				{
					if (value.StartsWith("#"))
					{
						if (1 < value.Length)
						{
							m_fragment = value.Substring(1);
						}
						else
						{
							m_fragment = null;
						}
					}
					else
					{
						m_fragment = value;
					}
				}
				else
				{
					m_fragment = null;
				}
			}
        }
        public virtual String UserId 
        {
			get {
	            return (m_authorityUser == null) ? null : new String(m_authorityUser.ToCharArray());
			}
			// Clearing the user also clears the password, so Authority and ToString then write no
			// user info.
			set {
				if ((value != null) && (value.Length > 0))
					m_authorityUser = value;
				else
				{
					m_authorityUser = null;
					m_authorityPwd = null;
				}
			}
        }

        public virtual String UserPassword 
        {
			get {
	            return (m_authorityPwd == null) ? null : new String(m_authorityPwd.ToCharArray());
			}
			// A non-empty password is ignored unless a user is set. An empty one stores "" when a
			// user exists, so ToString writes "user:@", and null when none does.
			set {
				if ((value != null) && (value.Length > 0))
				{
					if ((m_authorityUser != null) && (0 < m_authorityUser.Length))
						m_authorityPwd = value;
				}
				else
				{
					if ((m_authorityUser != null) && (0 < m_authorityUser.Length))
						m_authorityPwd = "";
					else
						m_authorityPwd = null;
				}
			}
        }

        public virtual String Host 
        {
			get {
	            return new String(m_authorityHost.ToCharArray());
			}
			set {
				// Null or empty falls back to "localhost".
				if ((value != null) && (value.Length > 0))
					m_authorityHost = value;
				else
					m_authorityHost = m_defHost;
			}
        }

        public virtual int Port 
        {
			// With no explicit port it parses the scheme's default. For a scheme not in the table
			// getDefaultPort yields an empty string, which Int32.Parse rejects with a
			// FormatException.
			get {
				if (m_authorityPort == null)
					return (System.Int32.Parse(getDefaultPort(m_scheme)));
				else
					return System.Int32.Parse(m_authorityPort);
			}
			set {
				int p = value;
				// -1 removes the explicit port. Any other value is clamped into 3..65536, so 1 is
				// stored as "3" and 70000 as "65536".
				if (-1 == p)
				{
					m_authorityPort = null;
				}
				else
				{
					if (p < 3)
						p = 3;
					if (p > 65536)
						p = 65536;
					m_authorityPort = System.Convert.ToString(p);
				}
			}
        }

        public virtual String SetPort
        {
			// Write-only. The text goes through Int32.Parse and back, so "0081" is stored as "81".
			// Text that does not parse is ignored and the previous port is kept, and there is no
			// range check here.
			set {
				if ((value == null) || (value.Length == 0))
					m_authorityPort = null;
				else
				{
					try {
						int p = System.Int32.Parse(value);
						m_authorityPort = System.Convert.ToString(p);
				    }
					catch (System.Exception) {
                    }
				}
			}       
        } // end property

        public virtual String Service 
        {
			// Where the service name lives depends on the scheme index. For 0, 1, 4 and 5 it is
			// the path after its leading '/'. For the http pair it is the value of the first
			// "AppService=" pair in the '&'-separated query, so "a=1&AppService=x" gives "x". It
			// returns null when the path is just "/" or no such pair exists.
			get {
				// get the service path from the URL
				String tmpEndpoint = null;
	            // Both sides are upper-cased, so scheme matching ignores case; m_scheme is never
	            // null here because init, the constructors and the Scheme setter always leave a
	            // non-null value.
	            if ((m_scheme.ToUpper().Equals(m_validSchemes[0].ToUpper())) ||
		            (m_scheme.ToUpper().Equals(m_validSchemes[1].ToUpper())))
				{
					// extract the service path, if any, from the path spec
					if (1 < m_path.Length)
					{
						tmpEndpoint = m_path.Substring(1);
					}
				}
				else if ((m_scheme.ToUpper().Equals(m_validSchemes[2].ToUpper())) ||
					(m_scheme.ToUpper().Equals(m_validSchemes[3].ToUpper())))
				{
					// extract the service path, if any, from the query option
					if (m_query != null)
					{
						 SupportClass.Tokenizer qryTok = new SupportClass.Tokenizer(m_query, "&");
						 while (qryTok.HasMoreTokens())
						 {
							 String tmpVal = qryTok.NextToken();
							 if (tmpVal.StartsWith("AppService="))
							 {
								tmpEndpoint = tmpVal.Substring(tmpVal.IndexOf("=")+1);
								break;
							 }
						 }
					}
				}
				// for AppServerS and AppServerDCS URLs
				else if ((m_scheme.ToUpper().Equals(m_validSchemes[4].ToUpper())) ||
					     (m_scheme.ToUpper().Equals(m_validSchemes[5].ToUpper())))
				{
					// extract the service path, if any, from the path spec
					if (1 < m_path.Length)
					{
						tmpEndpoint = m_path.Substring(1);
					}
				}
				return tmpEndpoint;
			}
			// For the path schemes the path becomes "/" + value, or "/" when the value is empty.
			// For the http pair the whole query is replaced by "AppService=value", which drops any
			// other pairs, or is cleared. Unknown schemes are left unchanged.
			set {
				StringBuilder tmpStrBld = new StringBuilder();
				if ((m_scheme.ToUpper().Equals(m_validSchemes[0].ToUpper())) ||
					(m_scheme.ToUpper().Equals(m_validSchemes[1].ToUpper())) ||
					(m_scheme.ToUpper().Equals(m_validSchemes[4].ToUpper())) ||
					(m_scheme.ToUpper().Equals(m_validSchemes[5].ToUpper())))
				{
					m_path = "/";
					if ((value != null) && (value.Length > 0))
					{
						tmpStrBld.Append("/");
						tmpStrBld.Append(value);
						m_path = tmpStrBld.ToString();
					}
				}
				else if ((m_scheme.ToUpper().Equals(m_validSchemes[2].ToUpper())) ||
					(m_scheme.ToUpper().Equals(m_validSchemes[3].ToUpper())))
				{
					if (m_query != null)
					{
						m_query = null;
					}
					if ((value != null) && (value.Length > 0))
					{
						tmpStrBld.Append("AppService=");
						tmpStrBld.Append(value);
						m_query = tmpStrBld.ToString();
					}
				}
			}
			
        }
        public virtual String URL 
        {
			// Checks the fields before returning ToString: the scheme must match one of the six
			// names, ignoring case, and the explicit or default port must parse and lie in
			// 2..65536.
			get {
				String tmpURL    = null; 
				bool   validScheme = false;
				int    tmpPort;

				for(int scheme=0; scheme < m_validSchemes.Length; scheme++)
				{
					if (m_scheme.ToUpper().Equals(m_validSchemes[scheme].ToUpper()))
					{
						validScheme = true;
					}
				}
				if (!validScheme)
				{
					throw new System.UriFormatException("URL' scheme is not supported: " +
						m_authorityPort);
				}
				tmpPort = -1;
				try {
					if (m_authorityPort != null)
						tmpPort = System.Int32.Parse(m_authorityPort);
					else
						tmpPort = System.Int32.Parse(getDefaultPort(m_scheme));
				}
				catch (System.Exception nfe) {
					throw new System.UriFormatException("URL' port number is invalid: " +
						m_authorityPort, nfe);
				} 
				if (2 > tmpPort || tmpPort > 65536)
				{
					throw new System.UriFormatException("URL' port number is invalid: " +
						m_authorityPort);
				}
				return this.ToString();
			}	        
        }

		// AppServer fields having explicit defaults
		private String m_authorityUser = null;
		private String m_authorityPwd  = "";
		private String m_authorityPort = null;
		private String m_query = null;
		private String m_fragment = null;
		public ValriviaURLParser()
		{
			InitBlock();
		}
		/// <summary>
		/// Only a non-empty spec is parsed; a null or empty one leaves the defaults from InitBlock.
		/// </summary>
		public ValriviaURLParser(String urlSpec)
		{
			InitBlock();
			if (urlSpec != null && 0 < urlSpec.Length)
			{
				parseURL(urlSpec);
			}
		}
		public virtual void parseURL(String inURL)
		{
			// local variables
			int i0 = 0;   // first char of substring
			int i1 = 0;   // last char of substring
			int authStrt = -1;  // start of Authority are, in case we have no path
			int parseStrPos; // next position to continue parsing
			int inUrlLen = inURL.Length;
			int inUrlLi = inUrlLen - 1;
			parseStrPos = 0; //  position to start parsing from
			init(); // reset members
	        
			/*-- scheme ----------------------------------------------*/
			if (0 < inUrlLen)
			{
				// locate ':' to end scheme
				i1 = inURL.IndexOf(":", i0);
				// locate '/' in case there is no scheme
				authStrt = inURL.IndexOf("/", i0);
				// With no '/' at all, authStrt becomes the length, so any ':' with text before it
				// counts as a scheme end; "abc:def" gets the scheme "abc".
				authStrt = ((-1 == authStrt)) ? inUrlLen : authStrt;
				// A scheme is taken only when ':' comes before the first '/' and is not at index
				// 0. Otherwise the default scheme stays and parsing starts at 0.
				if ((-1 != i1) && (i1 < authStrt) && ((i1) > i0))
				{
					// use the location of ':' to extract scheme
					m_scheme = inURL.Substring(i0, (i1) - i0);
					parseStrPos = i1+1;
				}

				// did the scheme end at the end of inURL?
				if (parseStrPos > inUrlLi)
				{
					// Input that ends just after the scheme, such as "http:", leaves every other
					// field at its default.
					return;
				}

				/*-- Authority: user info, host, port -----------------------------*/
				i0 = inURL.IndexOf("//", parseStrPos);
				// The authority is optional. When present it runs from after the first "//" to the
				// first following '/'; a '?' or '#' is used as the end only when no such '/'
				// exists.
				if (-1 != i0)
				{
					i0 = i0 + 2;
					i1 = inURL.IndexOf("/", i0);
					if ((-1 == i1))
					{
						i1 = inURL.IndexOf("?", i0);
					}
					if (-1 == i1)
					{
						i1 = inURL.IndexOf("#", i0);
					}
					if (-1 != i1)
					{
						if (i1 > i0)  // found authority -> i0 != i1 !
						{
							m_authority = inURL.Substring(i0, (i1) - i0);
						}
						parseStrPos = i1; // begin parsing next section at '/'
					}
					else if ((inUrlLi - i0) > 0) // found authority -> i0 != i1 !
					{
						m_authority = new String(inURL.Substring(i0).ToCharArray());
						parseStrPos = inUrlLen+1;
					}
					else
					{
						parseStrPos = i0;   // -> len == 0
					}
					// After init, m_authority still holds "localhost" when no authority text was
					// taken, so parseAuthority then just derives the default host again.
					if ((m_authority != null) && (0 < m_authority.Length))
					{
						parseAuthority();	
					}
				}

				/*-- path: e.g. "/MyService" Default: "/" ---------------------------------*/
				if (!(parseStrPos > inUrlLi))
				{
					// The path runs from the first '/' up to '?' or '#'. A lone trailing '/' keeps
					// the default "/".
					i0 = inURL.IndexOf("/", parseStrPos);
					if (-1 != i0)
					{
						i1 = inURL.IndexOf("?", i0);
						if ( -1 == i1)
						{
							i1 = inURL.IndexOf("#", i0);
						}
						if (-1 != i1)
						{
							if (i1 > i0)
							{
								m_path = inURL.Substring(i0, (i1) - i0);
							}
							parseStrPos = i1; // begin parsing next section at '?' or '#'
						}
						else if ((inUrlLi - i0) > 0)
						{
							m_path = new String(inURL.Substring(i0).ToCharArray());
							parseStrPos = inUrlLen+1;
						}
						else
						{
							parseStrPos = i0+1;   // -> len == 0
						}
					}
				}

				/*-- query: e.g. "?MyService" Default: "" --------------------------------*/
				if (!(parseStrPos > inUrlLi))
				{
					// The query is the text after '?' up to '#'. An empty one, as in "?#", leaves
					// it null.
					i0 = inURL.IndexOf("?", parseStrPos);
					if (-1 != i0)
					{
						i0++;
						i1 = inURL.IndexOf("#", i0);
						if (-1 != i1)
						{
							if (i1 > i0)
							{
								m_query = inURL.Substring(i0, (i1) - i0);
								parseStrPos = i1; // begin parsing next section at '#'
							}
							parseStrPos = i1; // begin parsing next section at '#'
						}
						else if ((inUrlLi - i0) > 0)
						{
							m_query = new String(inURL.Substring(i0).ToCharArray());
							parseStrPos = inUrlLen+1;
						}
						else
						{
							parseStrPos = i0+1;   // -> len == 0
						}
					}
				}

				if (parseStrPos < inUrlLi)
				{
					if ((m_path.CompareTo("/") == 0)
						&& (null == m_query))
					{
						m_path = m_path + inURL.Substring(parseStrPos);
					}
					else
						m_fragment = inURL.Substring(++parseStrPos);
				}
			}
		}
		/// <summary>
		/// Writes user info and host like Authority. An explicit port is written, and otherwise the
		/// default port is written only for the first two schemes. The fragment is appended only
		/// when a query is present.
		/// </summary>
		public override String ToString()
		{
			StringBuilder tmpStrBld = new StringBuilder(512);
			tmpStrBld.Append(m_scheme);
			tmpStrBld.Append("://");
			if (m_authorityUser != null)
			{
				tmpStrBld.Append(m_authorityUser);
				if (m_authorityPwd != null)
				{
					tmpStrBld.Append(":");
					tmpStrBld.Append(m_authorityPwd);
				}
				tmpStrBld.Append("@");
			}
			if (m_authorityHost != null)
			{
				tmpStrBld.Append(m_authorityHost);
				if (m_authorityPort != null)
				{
					tmpStrBld.Append(":");
					tmpStrBld.Append(m_authorityPort);
				}
				else if ((m_scheme.ToUpper().Equals(m_validSchemes[0].ToUpper())) || 
					    (m_scheme.ToUpper().Equals(m_validSchemes[1].ToUpper())))
				{
					tmpStrBld.Append(":");
					tmpStrBld.Append(getDefaultPort(m_scheme));
				}
			}
			tmpStrBld.Append(m_path);
			if (m_query != null)
			{
				tmpStrBld.Append("?");
				tmpStrBld.Append(m_query);
				if (m_fragment != null)
				{
					tmpStrBld.Append("#");
					tmpStrBld.Append(m_fragment);
				}
			}
			return new System.String(tmpStrBld.ToString().ToCharArray());
		}

		/// <summary>
		/// Changes the fields, not just the result, so a default service filled in here stays for
		/// later calls. Schemes 1 and 5 pass through unchanged and any unlisted scheme throws.
		/// </summary>
		public virtual String getAppServerURL(String defaultService)
		{
			if ((m_scheme.ToUpper().Equals(m_validSchemes[0].ToUpper())) ||
				(m_scheme.ToUpper().Equals(m_validSchemes[4].ToUpper())))
			{
				// A bare "/" path takes the default service, so "svc" gives "/svc"; without one
				// the call throws.
				if (m_path.CompareTo("/") == 0)
				{
					if ((defaultService != null) && (defaultService.Length > 0))
						m_path += defaultService;
					else
						throw new System.UriFormatException("Missing service name");
				}
				// Searching from index 1 skips the leading '/', so "/svc" passes and "/a/b" is
				// rejected.
				if (! (-1 == m_path.IndexOf("/", 1)))
				{
					throw new System.UriFormatException("The URL's service name includes a sub-path");
				}
			}
			else if ((m_scheme.ToUpper().Equals(m_validSchemes[2].ToUpper())) || 
				     (m_scheme.ToUpper().Equals(m_validSchemes[3].ToUpper())))
			{
				// Reading Service and writing it back cuts the query down to a single AppService
				// pair, or to null when there is none.
				String svc = this.Service;
				if (svc == null)
					this.Service = null;
				else
					this.Service = svc;
				if (m_query == null)  
				{
					if ((defaultService != null) && (defaultService.Length > 0))
					{
						// catch case where a defaultService contains a sub-path
						if (! (-1 == defaultService.IndexOf("/", 1)))
						{
							throw new System.UriFormatException("The URL's service name includes a sub-path");
						}
						m_query = "AppService=" + defaultService;
					}
					else
						throw new System.UriFormatException("Missing service name");
				}
				// verify the authority part
				int tmpPort = -1;
				try {
					if (m_authorityPort != null)
						tmpPort = System.Int32.Parse(m_authorityPort);
					else
						tmpPort = System.Int32.Parse(getDefaultPort(m_scheme));
				}
				catch (System.Exception nfe) {
					throw new System.UriFormatException("URL' port number is invalid: " +
						m_authorityPort, nfe);
				} 
				if (2 > tmpPort || tmpPort > 65536)
				{
					throw new System.UriFormatException("URL' port number is invalid: " +
						m_authorityPort);
				}
				// For the http pair the path must hold more than "/", because here the service
				// comes from the query, not the path.
				if (m_path.CompareTo("/") == 0)
				{
					throw new System.UriFormatException("The URL is missing the AIA adapter path");
				}
			}
			else if ((!m_scheme.ToUpper().Equals(m_validSchemes[1].ToUpper())) &&
					 (!m_scheme.ToUpper().Equals(m_validSchemes[5].ToUpper())))
			{
				throw new System.UriFormatException("Unsupported network scheme: " + m_scheme);
			}
			return this.ToString();
		}
	        
		/// <summary>
		/// Matches the scheme ignoring case and returns the port text at the same index of
		/// m_defPorts. It returns an empty string for a null, empty or unlisted scheme.
		/// </summary>
		public virtual String getDefaultPort(String scheme)
		{
			String tmpStr = "";
			if (scheme != null && 0 < scheme.Length)
			{
				for(int scheme_Index=0; scheme_Index < m_validSchemes.Length; scheme_Index++)
				{
					if (scheme.ToUpper().Equals(m_validSchemes[scheme_Index].ToUpper()))
					{
						tmpStr = m_defPorts[scheme_Index];
						break;
					}
				}
			}
			return tmpStr;
		}
		/// <summary>
		/// args must be non-null. After printing the parsed parts it changes the instance through
		/// getAppServerURL and the Service setter. Any exception, such as a rejected AppServer URL,
		/// propagates to the caller.
		/// </summary>
		public virtual void run(String[] args)
		{
			if (1 > args.Length)
				System.Console.Out.WriteLine("usage: ValriviaURLParser <url> [def_service]");
			else
			{
				parseURL(args[0]);
				System.Console.Out.WriteLine("Results:");
				System.Console.Out.WriteLine("    scheme:    " + Scheme);
				System.Console.Out.WriteLine("    authority: " + Authority);
				if (m_authority != null) {
					if (m_authorityUser != null) {
						System.Console.Out.WriteLine("        user info:     ");
						System.Console.Out.WriteLine("            uid: " + UserId );
						System.Console.Out.WriteLine("            pwd: " + UserPassword );
					}
					if (m_authorityHost != null) {
						System.Console.Out.WriteLine("        net addr: " );
						System.Console.Out.WriteLine("            host: " + Host);
						System.Console.Out.WriteLine("            port: " + System.Convert.ToString(Port));
					}
				}
				System.Console.Out.WriteLine("    path:      " + Path);
				System.Console.Out.WriteLine("    query:     " + Query);
				System.Console.Out.WriteLine("    fragment:  " + Fragment);
				System.Console.Out.WriteLine("toString(): " + this.ToString());
				System.Console.Out.WriteLine("getURL(): " + URL);
				System.Console.Out.WriteLine("Resulting AppServer URL: " + getAppServerURL((1 < args.Length) ? args[1] : null));
				System.Console.Out.WriteLine("Service: " + Service);
				Service = null;
				System.Console.Out.WriteLine("Remove Service: " + URL);
				Service = "newService";
				System.Console.Out.WriteLine("set Service: " + URL);
			}
		} // end method

		/// <summary>
		/// Exceptions from run are handled by the inner catch; the outer catch sees only exceptions
		/// raised inside that handler.
		/// </summary>
		[STAThread]
		public static void  testMain(System.String[] args)
		{
			//		launch from command line
			ValriviaURLParser url = new ValriviaURLParser();
			try
			{
				try
				{
					url.run(args);
				}
				catch (System.Exception e)
				{
					SupportClass.WriteStackTrace(e, Console.Error);
				}
			}
			catch (System.Exception ex)
			{
				System.Console.Out.WriteLine("Error: " + ex.ToString());
			}
		}
		/// <summary>
		/// Resets every parsed field to the state a new instance starts in, so the same parser can
		/// be reused for several parseURL calls.
		/// </summary>
		protected internal virtual void init()
		{
			// AppServer attributes
			m_scheme = m_validSchemes[0];
			m_authority = m_defHost;
			// defaults if fields are null: member=null; user=""
			m_authorityUser = null;
			m_authorityPwd = "";
			m_authorityHost = m_defHost;
			m_authorityPort = null;
			m_path = "/";

			m_query = null;
			m_fragment = null;
		}
		/// <summary>
		/// Splits at the first '@', then splits the user info at its last ':', so "u:p:q@h" gives
		/// user "u:p" and password "q". The host and port split at the last ':', for example
		/// "h:81", or after a bracketed literal. Without a ':' the port stays null.
		/// </summary>
		protected internal virtual void parseAuthority()
		{
			String userInfo = null;
			String netAddr = null;
			int    i;

			// (1) authority -> user info @ net addr.
			i = m_authority.IndexOf("@");
			if (-1 != i)
			{
				userInfo = m_authority.Substring(0, (i) - 0);
				netAddr  = m_authority.Substring(i = i + 1);
			}
			else
			{
				netAddr = m_authority;
			}
			// (2.1) parse user info -> user + password
			if (userInfo != null)
			{
				i = userInfo.LastIndexOf(":");
				if (-1 != i)
				{
					m_authorityUser = userInfo.Substring(0, (i) - 0);
					m_authorityPwd  = userInfo.Substring(i = i + 1);
				}
				else
				{
					m_authorityUser = userInfo;
				}
			}
			// (2.2) parse net addr -> host + port
			if (netAddr != null)
			{
				if (netAddr[0] == '[')
				{
					// IPV6 literal address
					int k2 = netAddr.IndexOf("]");
					if (k2 == - 1)
					{
						throw new System.UriFormatException("Invalid IPv6 literal address: " +
							netAddr);
					}
					// The post-increment uses the old k2 for the length and then moves past ']'.
					// For "[::1]:81" k2 is 4, the host is "::1", k2 becomes 5, the ':' at 5 moves
					// it to 6, and the port text is "81".
					m_authorityHost = netAddr.Substring(1, (k2++) - 1);
					if (netAddr.Length > k2)
					{
						if (netAddr[k2] != ':')
						{
							throw new System.UriFormatException("Invalid IPv6 literal address: " +
								netAddr);
						}
						k2++;
						// k2 = start_of_port;
						m_authorityPort = parseAuthorityPort(netAddr.Substring(k2));
					}
				}
				else if (! ((i = netAddr.LastIndexOf(":")) == -1))
				{
					m_authorityHost = netAddr.Substring(0, (i) - 0);
					m_authorityPort = parseAuthorityPort(netAddr.Substring(i = i + 1));
				}
				else
				{
					m_authorityHost = netAddr;
				}
			}
		} // end method
		/// <summary>
		/// The comparison is textual. "80" under http equals the default and becomes null, so
		/// ToString leaves it out or adds the default back. "080" is checked as 80 but kept as
		/// "080". Other text must parse to 3..65536, so "0" or "x" throws.
		/// </summary>
		protected internal virtual String parseAuthorityPort(String portString)
		{
			String tmpPort = portString;
			if (0 == tmpPort.CompareTo(getDefaultPort(m_scheme)))
			{
				tmpPort = null;
			}
			else
			{
				int numPort = 0;
				try {
					numPort = System.Int32.Parse(tmpPort);
				}
				catch (System.Exception nfe) {
					throw new System.UriFormatException("Invalid numeric port number: " +
						m_authorityPort, nfe);
				} 
				if (2 >= numPort || numPort > 65536)
				{
					throw new System.UriFormatException("Invalid numeric port number: " +
						m_authorityPort);
				}
			}
			return tmpPort;
		}
		/// <summary>
		/// Returns true when the scheme, ignoring case, is AppServerDC, http, https or
		/// AppServerDCS, and false for the other two names and for any unlisted scheme.
		/// </summary>
		public bool isDirectConnect()
		{
			if (!((String.Compare(this.m_scheme, m_validSchemes[1], true) != 0)
				&& (String.Compare(this.m_scheme, m_validSchemes[2], true) != 0)
				&& (String.Compare(this.m_scheme, m_validSchemes[3], true) != 0))
				|| (String.Compare(this.m_scheme, m_validSchemes[5], true) == 0))
			{
				return true;
			}
			else
			{
				return false;
			}
		} // end method

		/// <summary>
		/// Same as ToString except that user name and password are never written.
		/// </summary>
		public String getURLString()
		{
			StringBuilder tmpStrBld = new StringBuilder(512);
			tmpStrBld.Append(m_scheme);
			tmpStrBld.Append("://");
			if (m_authorityHost != null)
			{
				tmpStrBld.Append(m_authorityHost);
				if (m_authorityPort != null)
				{
					tmpStrBld.Append(":");
					tmpStrBld.Append(m_authorityPort);
				}
				else if ((m_scheme.ToUpper().Equals(m_validSchemes[0].ToUpper())) || 
						(m_scheme.ToUpper().Equals(m_validSchemes[1].ToUpper())))
				{
					tmpStrBld.Append(":");
					tmpStrBld.Append(getDefaultPort(m_scheme));
				}
			}
			tmpStrBld.Append(m_path);
			if (m_query != null)
			{
				tmpStrBld.Append("?");
				tmpStrBld.Append(m_query);
				if (m_fragment != null)
				{
					tmpStrBld.Append("#");
					tmpStrBld.Append(m_fragment);
				}
			}
			return new System.String(tmpStrBld.ToString().ToCharArray());
		} // end method

		// valid AppServer scheme names
		private static String[] m_validSchemes = new String[]{"AppServer", "AppServerDC", "http", "https", "AppServerS", "AppServerDCS" };
		// port values for secure and unsecure urls
		public static String[] m_defPorts = new String[]{"5162", "3090", "80", "443", "5162", "3090" };
	}
}
