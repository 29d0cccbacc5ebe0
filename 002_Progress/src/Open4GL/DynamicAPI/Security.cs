/*
 * Exposes proxy and HTTPS settings as static properties that read and write string entries in
 * NetworkProtocolOptions. Host and port share one entry, stored as colon-separated fields. User id
 * and password share another entry, also colon-separated. Each getter splits its entry on ":" and
 * picks a field by the token count. Each setter first reads the companion value through its
 * property, then rewrites the whole combined string, so call order matters: setting the port
 * before a host exists stores nothing, and setting the host reuses whatever port is current.
 */
using System;
using System.Net;
using Progress.Open4GL.Exceptions;
using Progress.UBroker.Util;

namespace Progress.Open4GL.DynamicAPI
{
	public class Security
	{
		/// <summary>
		/// Reads the host field of the shared proxy entry, and writes the host together with the
		/// current ProxyPort.
		/// </summary>
		public static string ProxyHost
    {
      get { return getProxyHost(); }
      set { setProxyHost(value); }
    }

		/// <summary>
		/// Falls back to 80 when the entry is missing or its port field does not parse.
		/// </summary>
		public static int ProxyPort
    {
      get { return getProxyPort(); }
      set { setProxyPort(value); }
    }

		public static string CertificateStore
    {
      get { return getCertificateStore(); }
      set { setCertificateStore(value); }
    }

		public static bool NoHostVerify
    {
      get { return getNoHostVerify(); }
      set { setNoHostVerify(value); }
    }

		public static string ProxyUserId
    {
      get { return getProxyUserId(); }
      set { setProxyUserId(value); }
    }

		public static string ProxyPassword
    {
      get { return getProxyPassword(); }
      set { setProxyPassword(value); }
    }

    private static string getProxyHost()
    {
      string proxyHost = null;
      String proxyProp = NetworkProtocolOptions.getProperty("valrivia.http.proxy");
      if (null != proxyProp)
      {
        // Two tokens are read as host and port; three as protocol, host and port. For "h:8080" the
        // host is "h". Any other token count yields null.
        SupportClass.Tokenizer proxyPropTok = new SupportClass.Tokenizer(proxyProp, ":");
        int nToks = proxyPropTok.Count;
        if (2 == nToks)
        {
          proxyHost = proxyPropTok.NextToken();
        }
        else if (3 == nToks)
        {
          String proxyProto = proxyPropTok.NextToken();
          proxyHost = proxyPropTok.NextToken();
        }
      }
      return proxyHost;
    }

    /**
		 * @param Proxy host name. This argument is required. The form of 
		 *        this string should be "proxy.host.name".
		 */
    private static void setProxyHost(String hostName)
    {
      String hostIPAddress;
      if (null == hostName || 0 == hostName.Length)
      {
        throw new Open4GLException("Proxy host name argument is required");
      }
      /** check for valid ip address */
      try
      {
        // Resolving the name only validates it. The entry stores the name as given, not the
        // resolved address.
        IPHostEntry hostEntry = Dns.GetHostByName(hostName);
        hostIPAddress = hostEntry.AddressList[0].ToString();
      }
      catch (Exception ex)
      {
        throw new Open4GLException("Proxy host name argument is invalid.", ex);
      }
      // If no port has been set yet, the default of 80 is written alongside the new host.
      int port = ProxyPort;
      NetworkProtocolOptions.setProperty("valrivia.http.proxy",
        new String((hostName + ":" + Convert.ToString(port)).ToCharArray()));
    }/* setProxyHost */
    
    private static int getProxyPort()
    {
      int proxyPort = 80; /* default */
      String proxyProp = NetworkProtocolOptions.getProperty("valrivia.http.proxy");
      if (null != proxyProp)
      {
        String proxyStr = null;
        SupportClass.Tokenizer proxyPropTok = new SupportClass.Tokenizer(proxyProp, ":");
        int nToks = proxyPropTok.Count;
        // The port is always the last token: the second of two, or the third of three. For
        // "h:8080", proxyStr is "8080" and the result is 8080.
        if (2 == nToks)
        {
          String proto = proxyPropTok.NextToken();
          proxyStr = proxyPropTok.NextToken();
        }
        else if (3 == nToks)
        {
          String proto = proxyPropTok.NextToken();
          String host = proxyPropTok.NextToken();
          proxyStr = proxyPropTok.NextToken();
        }
        if (null != proxyStr)
        {
          try
          {
            proxyPort = Int32.Parse(proxyStr);
          }
          catch (Exception)
          {
            /* accept the default */
          }
        }
      }
      return proxyPort;
    }

    /**
		 * Set default proxy port
		 */
		private static void setProxyPort(int port)
    {
      // Accepts 3 through 65536 inclusive, so 65536 passes this check.
      if (3 > port || 65536 < port)
      {
        throw new Open4GLException("The Proxy IP port number is out of range");
      }
      String hostName = ProxyHost;
      // With no host stored, the port is not written anywhere, so a later ProxyPort read still
      // returns 80.
      if (null != hostName && 0 < hostName.Length)
      {
        NetworkProtocolOptions.setProperty("valrivia.http.proxy",
          new String((hostName + ":" + Convert.ToString(port)).ToCharArray()));
      }
    }

    private static string getCertificateStore()
    {
      // Returns the raw entry, which is null when it was never set.
      return NetworkProtocolOptions.getProperty("valrivia.https.certpath");
    }
    
    /**
		 * Specify the full pathname of the trusted certificates store
		 * @param pathName is the full path to the certificates.
		 */
		private static void setCertificateStore(String pathName)
    {
      NetworkProtocolOptions.setProperty("valrivia.https.certpath", pathName);
    }

    private static bool getNoHostVerify()
    {
      bool noHostVerify = false;
      String hostVerify =
        NetworkProtocolOptions.getProperty("valrivia.https.auth.serverdomain");
      try
      {
        // Both sides are upper-cased, so "TRUE" or "True" also yield true. Any other value, or a
        // missing entry, yields false.
        if (null != hostVerify
           && "true".ToUpper().Equals(hostVerify.ToUpper()))
        {
          noHostVerify = true;
        }
      }
      catch (Exception) { }
      return noHostVerify;
    }
    
    /**
		 * Specify if verification that the common name in the cert is the fqdn of the server
		 * to avoid man in the middle attack.
		 */
		private static void setNoHostVerify(bool bHostVerify)
    {
      NetworkProtocolOptions.setProperty("valrivia.https.auth.serverdomain",
        bHostVerify ? "true" : "false");
    }

    private static string getProxyUserId()
    {
      String trimmedUserId = null;
      String proxyAuthProp =
        NetworkProtocolOptions.getProperty("valrivia.http.proxy.auth");
      if (null != proxyAuthProp)
      {
        SupportClass.Tokenizer proxyUserPass = new SupportClass.Tokenizer(proxyAuthProp, ":");
        int nTokens = proxyUserPass.Count;
        // With one or two tokens the user id is the first token; with three it is the second.
        if (1 == nTokens || 2 == nTokens)
        {
          trimmedUserId = proxyUserPass.NextToken();
        }
        else if (3 == nTokens)
        {
          String unusedProxyBindType = proxyUserPass.NextToken();
          trimmedUserId = proxyUserPass.NextToken();
        }
      }
      if (null != trimmedUserId)
      {
        // A user id of exactly "x" is reported as no user id (null).
        if (1 == trimmedUserId.Length && (char) 'x' == trimmedUserId[0])
        {
          trimmedUserId = null;
        }
      }
      return trimmedUserId;
    }

    /**
		 * @param Proxy username argument. This argument is required.
		 */
		private static void setProxyUserId(String username)
    {
      if (null == username || 0 == username.Length)
      {
        throw new Open4GLException("Proxy user-id argument is required");
      }
      // ProxyPassword returns "" when nothing is stored, so a new user id with no password is
      // written as "user:".
      String passwd = ProxyPassword;
      NetworkProtocolOptions.setProperty("valrivia.http.proxy.auth",
        new String((username + ":" + passwd).ToCharArray()));
    }

    private static string getProxyPassword()
    {
      String proxyAuth = NetworkProtocolOptions.getProperty("valrivia.http.proxy.auth");
      // Starts as "" rather than null, so callers always get a non-null string.
      String trimmedPasswd = "";
      if (null != proxyAuth && 0 < proxyAuth.Length)
      {
        SupportClass.Tokenizer proxyUserPass = new SupportClass.Tokenizer(proxyAuth, ":");
        int nTokens = proxyUserPass.Count;
        // With a single token, the whole entry is taken as the password. getProxyUserId reads the
        // same token as the user id, so for "abc" both getters return "abc".
        if (1 == nTokens)
        {
          // account for the special case where the userid is empty
          // and the separating colon was not specified.
          trimmedPasswd = proxyUserPass.NextToken();
        }
        // With two tokens the password is the second; with three it is the third.
        if (2 == nTokens)
        {
          /* bind type: unused */
          String unusedBindType = proxyUserPass.NextToken();
          trimmedPasswd = proxyUserPass.NextToken();
        }
        else if (3 == nTokens)
        {
          /* proxy host: unused */
          String unusedProxyHost = proxyUserPass.NextToken();
          /* proxy auth bind type: unused */
          String unusedProxyBindType = proxyUserPass.NextToken();
          trimmedPasswd = proxyUserPass.NextToken();
        }
      }
      return trimmedPasswd;
    }
    
    /**
		 * @param Proxy user password argument. An empty string value is
		 *        acceptable.
		 */
		private static void setProxyPassword(String passwd)
    {
      /* validate the passwd */
      String passwdToUse = "";
      // Null and empty passwords are both stored as an empty field.
      if (null != passwd && 0 < passwd.Length)
      {
        passwdToUse = passwd;
      }
      /* get user id */
      String username = ProxyUserId;
      // When no user id is stored, the entry is written as ":" followed by the password.
      if (null == username || 0 == username.Length)
      {
        username = ""; /* make the user id non-null */
      }
      NetworkProtocolOptions.setProperty("valrivia.http.proxy.auth",
        new String((username + ":" + passwdToUse).ToCharArray()));
    }
  }
}
