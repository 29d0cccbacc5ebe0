using System;
namespace Progress.UBroker.Util
{
	/// <summary>Holds constants for these classes.</summary>
	public struct ubConstants_Fields
	{
		/// <summary>set true to see debug messages.</summary>
		public const bool DEBUG = true;

		/// <summary> Higher than normal priority.</summary>
		public static int SERVICE_PRIORITY = 3;
		
		/// <summary>High priority for handling of IO.</summary>
		public static int CLIENT_THREAD_PRIORITY = 2;

		/// <summary>Priority for work that must be done in background.</summary>
		public static int SERVER_THREAD_PRIORITY = 2;
		
		///<summary>Server mode.</summary>
		public const int SERVERMODE_STATELESS = 0;
		public const int SERVERMODE_STATE_AWARE = 1;
		public const int SERVERMODE_STATE_RESET = 2;
		public const int SERVERMODE_STATE_FREE = 3;

		
		///<summary>Server type.</summary>
		public const int SERVERTYPE_APPSERVER = 0;
		public const int SERVERTYPE_WEBSPEED = 1;
		public const int SERVERTYPE_DATASERVER_OD = 2;
		public const int SERVERTYPE_DATASERVER_OR = 3;
		public const int SERVERTYPE_ADAPTER = 4;
		public const int SERVERTYPE_DATASERVER_MSS = 5;

		///<summary>Server registration mode - used in ubroker properties</summary>
		public const int REGMODE_IP = 0;
		public const int REGMODE_LOCALHOST = 1;
		public const int REGMODE_HOSTNAME = 2;

		/// <summary>
		/// Parallel arrays: each mode constant equals its index, and STRING_SERVER_MODES holds the
		/// name at that index.
		/// </summary>
		public static int[] INT_SERVER_MODES = new int[]{SERVERMODE_STATELESS, SERVERMODE_STATE_AWARE, SERVERMODE_STATE_RESET, SERVERMODE_STATE_FREE};
		public static String[] STRING_SERVER_MODES = new String[]{"Stateless", "State-aware", "State-reset", "State-free"};
		/// <summary>
		/// Parallel with STRING_SERVER_TYPES by index. Both cover types 0 to 4 only, so
		/// SERVERTYPE_DATASERVER_MSS has no name here.
		/// </summary>
		public static int[] INT_SERVER_TYPES = new int[]{SERVERTYPE_APPSERVER, SERVERTYPE_WEBSPEED, SERVERTYPE_DATASERVER_OD, SERVERTYPE_DATASERVER_OR, SERVERTYPE_ADAPTER};
		public static String[] STRING_SERVER_TYPES = new String[]{"AS", "WS", "OD", "OR", "AD"};

		/// <summary>
		/// Paired with APPSRVCAPINFO_VALUE by index, nine entries each. Adding or reordering one
		/// array requires the same change in the other.
		/// </summary>
		public static short[] APPSRVCAPINFO_TYPE = new short[]{ 
			    3001,  // KW_CLIENT_LIM  - Number of simultaneous clients
				2001,  // KW_LOGFILE     - AppServer(WebSpeed) Log File. 
				2002,  // KW_LOG_ENTRY_TYPES - Log Entry Type Codes.
				2003,  // KW_SRVR_MODE   - Server Operation Mode.
				2004,  // KW_MSG_PORT    - Server Message Port
				2005,  // KW_UBROKER_CNX - UBroker Connection Mode.
				2006,  // KW_TARGET_PROC - Target Procedure.
				2007,  // KW_ST_PROC     - Startup Procedure.
				2008   // KW_NUM_INITIAL - Number of Workers
				};
		
		public static String[] APPSRVCAPINFO_VALUE = new String[]{			
				"2", // KW_CLIENT_LIM  - Number of simultaneous clients
				"109", // KW_LOGFILE     - AppServer(WebSpeed) Log File. 
				"102", // KW_LOG_ENTRY_TYPES - Log Entry Type Codes.
				"102", // KW_SRVR_MODE   - Server Operation Mode.
				"11", // KW_MSG_PORT    - Server Message Port
				"7", // KW_UBROKER_CNX - UBroker Connection Mode.
				"0", // KW_TARGET_PROC - Target Procedure.
				"82", // KW_ST_PROC     - Startup Procedure.
				"4" // KW_NUM_INITIAL - Number of Workers
		};

		/// <summary>
		/// The input buffer is 10 KiB, 2048 bytes above MSG_MAX_BUFSIZE.
		/// </summary>
		public const int MSG_INPUT_STREAM_BUFSIZE = 10240;
		public const int MSG_OUTPUT_STREAM_BUFSIZE = 8448;
		/// <summary>
		/// 8192 bytes. The output buffer above is 256 bytes larger than this.
		/// </summary>
		public const int MSG_MAX_BUFSIZE = 8192;
		
		/// <summary>Request closed OK.</summary>
		public const int RQ_CLOSE_OK = 1;
		/// <summary>Request aborted.</summary>
		public const int RQ_CLOSE_ABEND = 2;
		/// <summary>Request stopped.</summary>
		public const int RQ_CLOSE_STOP = 3;

		/// <summary>
		/// Both constants name UTF-8 in different spellings. Code that compares the names as plain
		/// strings sees them as different.
		/// </summary>
		public const String WIRECODEPAGE = "UTF8";
		public const String PROGRESS_WIRECODEPAGE = "utf-8";
		public const String LOCALHOST = "localhost";
		public const long INVALID_TIMESTAMP = -1;
	}
}
