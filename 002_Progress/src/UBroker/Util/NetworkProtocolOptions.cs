using System;
using System.Collections;
using System.Configuration;
using System.Collections.Specialized;
using System.Security;

namespace Progress.UBroker.Util
{
	/// <summary>
	/// Collection of network protocol options, read from the application settings.
	/// </summary>
	public class NetworkProtocolOptions
	{
		

		/// <summary>
		/// Number of seconds to wait for a connection attempt
		/// to succeed, typical default is 30 seconds.
		/// </summary>
		public const System.String TCP_SOTIMEOUT					    = "valrivia.tcp.sotimeout";

		public const System.String TCP_NAMESERVER					    = "valrivia.tcp.nameserver";

		/// <summary>
		/// proxy address for http, format is http://<proxyAddr>[:proxyport]
		/// port=80 if proxyPort is not present
		/// </summary>
		public const System.String HTTP_PROXY_HOST_OPTION		      = "valrivia.http.proxy";
		
		/// <summary>
		/// username:password for http proxy authentication
		/// </summary>
		public const System.String HTTP_PROXY_AUTH_OPTION		    = "valrivia.http.proxy.auth";
		
		/// <summary>
		/// Number of seconds to wait for a reply to arrive from a webspeed
		/// service, typical default is 60 seconds.
		/// </summary>
		public const System.String HTTP_TIMEOUT_OPTION		        = "valrivia.http.timeout";
		
		/// <summary>
        /// username:password for webspeed authentication
		/// </summary>
		public const System.String HTTP_AUTH_OPTION		            = "valrivia.http.auth";

		/// <summary>
		/// Path from where aia application can retrieve a certificate file.
		/// The file name should end with zip
		/// </summary>
		public const System.String HTTPS_CERT_PATH                  = "valrivia.https.certpath";

		/// <summary>
		/// Name of the standard certificate file for the java applications
		/// </summary>
		public const System.String HTTPS_DEFAULT_JAVA_CERT_PATH     = "psccerts.jar";
		
		/// <summary>
		/// Name of the standard certificate file for the windows applications
		/// </summary>
		public const System.String HTTPS_DEFAULT_WINDOWS_CERT_PATH  = "psccerts.zip";

		/// <summary>
		/// Name of the standard certificate file for the applets
		/// </summary>
		public const System.String HTTPS_DEFAULT_APPLET_CERT_PATH   = "psccerts.dcl";
		
		/// <summary>
		/// Verify CN from certificate with domain provided in the url
		/// </summary>
		public const System.String HTTPS_SERVER_DOMAIN_AUTH         = "valrivia.https.auth.serverdomain";
        
        public const System.String HTTPS_SERVER_DOMAIN              = "valrivia.https.auth.domain";

		public const System.String HTTPS_CERT_LOADER_DEBUG          = "valrivia.certloader.debug";

		/// <summary>
		/// Shared reader, created once by init(); every get*Property call that passes a null reader
		/// falls back to it.
		/// </summary>
		static private AppSettingsReader m_protocolOptions    = null;

		static private bool m_initDone                        = false;

		/// <summary>static initializer.</summary>
		static NetworkProtocolOptions()
		{
			// The static constructor fills m_protocolOptions before the first member runs. The
			// m_initDone checks elsewhere then find init already done and return at once.
			init();
		}

		/// <summary> Returns the current list of protocol options. </summary>
		public static AppSettingsReader Options
		{
			get 
			{
				if (m_initDone == false) 
					init();

				return m_protocolOptions;
			}
		}

		/// <summary>
		/// Sets the specified protcol option.
		/// <br>
		/// This method has no effect if the option parameter is invalid.
		/// </summary>
		/// <param name="optionName">Name of the option to set.</param>
		/// <param name="optionValue">string Value of the option to set.</param>
		/// <returns>the previous String value of the specified option or null if no previous value has been set.</returns>
		public static System.Object setProperty(System.String optionName, System.String optionValue)
		{
			if (m_initDone == false) 
				init();
			
			return null;
		}
		
		/// <summary>
		/// Gets the specified protcol option value.
		/// <br>
		/// This method has no effect if the optionName parameter is invalid.
		/// </summary>
		/// <param name="optionName">Name of the option to get.</param>
		/// <returns>the string value of the specified option or null if no value has been set.</returns>
		public static System.String getProperty(System.String optionName)
		{
			if (m_initDone == false) 
				init(); 
 
			return null;
		}
		
		/// <summary>Gets the propties names set so far.</summary>
		public static System.Collections.IEnumerator propertyNames()
		{
			if (m_initDone == false) 
                init();
            
            // This enumerates ConfigurationSettings.AppSettings directly, not m_protocolOptions. A
            // NameValueCollection enumerator yields the setting keys, not their values.
            NameValueCollection appSettings = System.Configuration.ConfigurationSettings.AppSettings;
            return appSettings.GetEnumerator();
		}

        
        /** Returns the property, or null where the settings have no such key. */
		private static Object getValue(AppSettingsReader properties, System.String propName)
		{
			// AppSettingsReader.GetValue throws InvalidOperationException when the key is absent.
			// Mapping that to null lets every caller fall back to its default. Any other exception
			// still reaches the caller.
			try { return properties.GetValue(propName,typeof(string)); }
			catch (InvalidOperationException) { return null; }
		}

        /**
         * Tries to convert a properties to a String it it exists, returns the
         * default otherwise.
         */
		public static System.String getStringProperty(AppSettingsReader properties,System.String propName,System.String defaultValue)
		{
			System.String result = defaultValue;
			// A null reader means the shared one from init(); pass a reader only to read from a
			// different source.
			AppSettingsReader properties_ = properties == null ? m_protocolOptions : properties;

			// A null or empty name returns the default without looking anything up.
			if (propName != null && propName.Length>0)
			{
                Object val;
                Object obj = getValue(properties_, propName);
				if (obj != null)
				{
					val = obj.ToString();
					result = (val != null) ? (System.String) val : defaultValue;
				}
			}

            return result;
		}
		
		/** Tries to convert a properties to a long it it exists, returns the
		* default otherwise.
		*/
		public static long getLongProperty(AppSettingsReader properties,System.String propName,long defaultValue)
		{
			long result = defaultValue;
			AppSettingsReader properties_ = properties == null ? m_protocolOptions : properties;

			if (propName != null && propName.Length>0)
			{
                Object val;
                Object obj = getValue(properties_, propName);
				if (obj != null)
				{
					val = obj.ToString();
                    // A key that is present but not a valid number also yields the default,
                    // because longFromString swallows parse errors.
                    result = longFromString((string)val, defaultValue);
				}
			}

            return result;
		}
		
		/** Tries to convert a properties to a int it it exists, returns the
		* default otherwise.
		*/
		public static int getIntProperty(AppSettingsReader properties,System.String propName, int defaultValue)
		{
			int result = defaultValue;
			AppSettingsReader properties_ = properties == null ? m_protocolOptions : properties;

			if (propName != null && propName.Length>0)
			{
                Object val;
                Object obj = getValue(properties_, propName);
				if (obj != null)
				{
					val = obj.ToString();
                    result = intFromString((string)val, defaultValue);
				}
			}

            return result;
		}
		
		/** Tries to convert a properties to a bool it it exists, returns the
		* default otherwise.
		*/
		public static bool getBooleanProperty(AppSettingsReader properties, System.String propName, bool defaultValue)
		{
			bool result = defaultValue;
            AppSettingsReader properties_ = properties == null ? m_protocolOptions : properties;

			if (propName != null && propName.Length>0)
			{
                Object val;
                Object obj = getValue(properties_, propName);
				if (obj != null)
				{
					val = obj;
                    // GetValue was asked for typeof(string), so the cast holds. Boolean.Parse
                    // accepts "true" or "false" in any case, with surrounding spaces. Values such
                    // as "1" or "yes" give the default.
                    result = booleanFromString((string)val, defaultValue);
				}
			}

            return result;
		}

        /// <summary>
        /// Tries to convert a string to a long
        /// </summary>
        public static long longFromString(System.String in_Renamed, long defaultValue)
        {
            long result = defaultValue;
            try
            {
                if ((in_Renamed != null) && (0 < in_Renamed.Length))
                {
                    // Parsing uses the current culture. Surrounding spaces and a sign are allowed,
                    // so " 30 " gives 30. A value like "30s", or one outside the long range,
                    // leaves the default.
                    result = Int64.Parse(in_Renamed);
                }
            }
            catch (Exception) 
            {
            }
            return result;
        }

        /// <summary>
        /// Tries to convert a string to an integer
        /// </summary>
        public static int intFromString(System.String in_Renamed, int defaultValue)
        {
            int result = defaultValue;
            try
            {
                if ((in_Renamed != null) && (0 < in_Renamed.Length))
                {
                    // Any format or overflow failure keeps the default. For example "3000000000"
                    // exceeds Int32 and returns defaultValue.
                    result = Int32.Parse(in_Renamed);
                }
            }
            catch (Exception) 
            {
            }
            return result;
        }
        
        /// <summary>
        /// Tries to convert a string to a boolean
        /// </summary>
        public static bool booleanFromString(System.String in_Renamed, bool defaultValue)
        {
            bool result = defaultValue;
            try
            {
                if ((in_Renamed != null) && (0 < in_Renamed.Length))
                {
                    bool booleanValue = Boolean.Parse(in_Renamed);
                    result = booleanValue;
                }
            }
            catch (Exception) 
            {
            }
            return result;
        }

		private static void init()
		{
			if (m_initDone == false)
			{
				if (m_protocolOptions == null)
				{
                    // The reader is built at most once. If the first construction throws
                    // SecurityException, one more attempt is made. The finally block tries again
                    // if no reader exists when an exception leaves.
                    try
                    {
                        try
                        {
                            m_protocolOptions = new AppSettingsReader();
                        }
                        catch (System.Security.SecurityException)
                        {
                            m_protocolOptions = new AppSettingsReader();
                        }
                    }
                    finally
                    {
                        if (m_protocolOptions == null)
                        {
                            m_protocolOptions = new AppSettingsReader();
                        }
                    }
				}

				// The flag is set only after a reader exists. If construction throws past this
				// point, it stays false, so the next Options call retries.
				m_initDone = true;
			}
		}

	} // end of class NetworkProtocolOptions
}
