using System;

namespace Progress.UBroker.Util
{
	using Exceptions = Progress.Open4GL.Exceptions;
	using Message = Progress.Message;
	
	/// <summary> INetworkProtocol_Fields: Defines some common const fields</summary>
	public struct INetworkProtocol_Fields
	{
		// END POINT TYPE values/ranges
		/// <summary>START Protocol End Point Type - valid values </summary>
		public const int END_POINT_MIN = 0;
		/// <summary>Begin valid - Client Protocol End Point Type </summary>
		public const int END_POINT_CLIENT = 0;
		/// <summary>Server Protocol End Point Type </summary>
		public const int END_POINT_SERVER = 1;
		/// <summary>Listener Protocol End Point Type </summary>
		public const int END_POINT_LISTENER = 2;
		/// <summary>Unsupported Protocol End Point Type (no corresponding messages)</summary>
		public const int END_POINT_UNSUPPORTED = 3;
		/// <summary>END Protocol End Point Type - valid values </summary>
		public const int END_POINT_MAX = 2;
		/// <summary>Begin ProgresServerName - Uses same valid value Range as Protocol End Point Type </summary>
		public const int PROGRESS_SERVER_BROKER = 0;
		/// <summary>Used for Granite and old UBroker Servers </summary>
		public const int PROGRESS_SERVER_SERVER = 1;
		/// <summary>Used for AIA clients </summary>
		public const int PROGRESS_SERVER_AIA = 2;
		
		// Protocol values/ranges
		/// <summary>Begin valid - protocol type values/ranges </summary>
		public const int PROTOCOL_MIN = 0;
		/// <summary>Protocol Type:  TCP/IP</summary>
		public const int PROTOCOL_TCP = 0;
		/// <summary>Protocol Type: Appserver </summary>
		public const int PROTOCOL_APPSERVER = 1;
		/// <summary>Protocol Type:  Tunneled HTTP </summary>
		public const int PROTOCOL_HTTP_TUNNEL = 2;
		/// <summary>Protocol Type:  Tunneled HTTPS </summary>
		public const int PROTOCOL_HTTPS_TUNNEL = 3;
		/// <summary>Protocol Type:  Datacode appserver </summary>
		public const int PROTOCOL_APPSERVERDC = 4;
		/// <summary>Protocol Type:  Appserver - SSL </summary>
		public const int PROTOCOL_APPSERVER_SSL = 5;
		/// <summary>Protocol Type:  Datacode appserver - SSL </summary>
		public const int PROTOCOL_APPSERVERDC_SSL = 6;
		/// <summary>Unsupported portocol </summary>
		public const int PROTOCOL_UNSUPPORTED = 7;
		/// <summary>END Valid - protocol type values/ranges </summary>
		public const int PROTOCOL_MAX = 6;
		// Message Level Stream values
		/// <summary>Begin Message Level Stream values/ranges </summary>
		public const int MSG_STREAM_MIN = 0;
		/// <summary>Only 1 valid value - UBroker Binary </summary>
		public const int MSG_STREAM_UB_BINARY = 0;
		/// <summary>End Message Level Stream values/ranges </summary>
		public const int MSG_STREAM_MAX = 0;
		
		/// <summary>
		/// These public arrays are filled by the static constructor and have no entry for values
		/// beyond their matching *_UNSUPPORTED or *_MAX constant.
		/// </summary>
		public static string[] m_streamTypeNames = null;
		public static string[] m_progressServerNames = null;
		public static string[] m_protocolTypeNames = null;
		public static string[] m_endPointTypeNames = null;
		
		// Initialize the string arrays from types and names
		static INetworkProtocol_Fields()
		{
			// Indexed by END_POINT_* values. Index 3 gives END_POINT_UNSUPPORTED a name even
			// though it lies above END_POINT_MAX.
			m_endPointTypeNames = new string[]{"client", "server", "listener", "unsupported"};
			// Indexed by PROGRESS_SERVER_* values, which share the 0..2 range of the valid end
			// point types.
			m_progressServerNames = new string[]{"uBroker", "Server", "AIA"};
			// Indexed by PROTOCOL_* values 0..7. The last entry names PROTOCOL_UNSUPPORTED, which
			// lies above PROTOCOL_MAX.
			m_protocolTypeNames = new string[]{"tcp", "appserver", "http", "https", "appserverDC", "appserverS", "appserverDCS", "unsupported"};
			m_streamTypeNames = new string[]{"binary UBroker"};
		}
	}
	
	// end of INetworkProtocol_Fields
	
	class CompressionException : System.Exception
	{
		/// <summary> Constructor</summary>
		public CompressionException(string msg) :base(msg)
		{
		}
		/// <summary> Constructor that also takes the exception
		/// that caused this one.
		/// </summary>
		public CompressionException(string msg, System.Exception e):base(msg, e)
		{
		}
	}
	/// <summary> NetworkProtocolException - defines Network Protocol errors
	/// 
	/// </summary>
	public class NetworkProtocolException:Exceptions.ProException, Message.jcMsg
	{
		// The next set of lines are included to support translatable l18n messages
		/// <summary> This message file is the base for substituting all NetworkProtocol errors.</summary>
		public const int BASE_MSG = 0;
		/// <summary> Problem creating ProtocolHandle for a network protocol.</summary>
		public const int UNSUPPORTED_PROTOCOL = 1;
		/// <summary> Bad/missing property value for a protocol type .</summary>
		public const int INVALID_PROTOCOL_CONFIGURATION = 2;
		/// <summary> Could not locate a library file for protocol</summary>
		public const int CANNOT_FIND_PROTOCOL_LIBRARY = 3;
		/// <summary> General network connection error.</summary>
		public const int PROTOCOL_CONNECTION_FAILED = 4;
		/// <summary> Sever authentication failed.</summary>
		public const int SERVER_AUTHENTICATION_FAILED = 5;
		/// <summary> Client authentication failed.</summary>
		public const int CLIENT_AUTHENTICATION_FAILED = 6;
		/// <summary> A network request or connection timed out.</summary>
		public const int NETWORK_PROTOCOL_TIMEOUT = 7;
		/// <summary> Either end of a network connection aborted.</summary>
		public const int NETWORK_CONNECTION_ABORTED = 8;
		/// <summary> Server or client rejected an authentication request.</summary>
		public const int AUTHENTICATION_REJECTED = 9;
		/// <summary> A genaric network error occured,</summary>
		public const int NETWORK_PROTOCOL_ERROR = 10;
		/// <summary> A protocol option parameter call failed.</summary>
		public const int PROTOCOL_OPTION_ERROR = 11;
		/// <summary> AIA attempt failed (ABL clients or server could not resolve AIA.</summary>
		public const int AIA_REPORTED_ERROR = 12;
		/// <summary> Proxy server authentication failed (set Proxy user/pwd in connection profile and pass filter.</summary>
		public const int PROXY_AUTHENTICATION_FAILED = 13;
		/// <summary>
		/// One past the highest id (PROXY_AUTHENTICATION_FAILED = 13), and equal to the length of
		/// m_jcMsgTable.
		/// </summary>
		private const long MAX_ID = 14L;
		private int m_exceptionId = default(int);
		/// <summary>
		/// Indexed by exception id 0..13, in the same order as the id constants. The extra empty
		/// entry at index 14 is the fallback format for ids at or above MAX_ID.
		/// </summary>
		private static System.String[] m_idMsgs = new System.String[]{"An unexpected %s protocol error occured: %s", "The %s %s network functionality is not supported.", "Invalid %s protocol configuration: %s", "Cannot find the support library for the %s protocol.", "The %s protocol connection failed: %s", "%s server authentication failed: %s", "%s client authentication failed: %s", "The %s network protocol connection to %s timed out.", "The %s connection to %s was aborted: %s", "The %s %s authenticaiton was rejected: %s", "A %s network protocol error occured: %s", "A %s option parameter failed: %s", "An AIA error was returned thru %s: %s", "%s proxy authentication failed: %s", ""};
		/// <summary>
		/// Exactly MAX_ID entries, one per id constant in order, so an id can index this table
		/// directly. Adding an id means adding an entry here and in m_idMsgs, and raising MAX_ID
		/// and the 14L literals.
		/// </summary>
		protected internal static System.String[] m_jcMsgTable = new System.String[]{Progress.Message.JCMsg.jcMSG158, Progress.Message.JCMsg.jcMSG159, Progress.Message.JCMsg.jcMSG160, Progress.Message.JCMsg.jcMSG161, Progress.Message.JCMsg.jcMSG162, Progress.Message.JCMsg.jcMSG163, Progress.Message.JCMsg.jcMSG164, Progress.Message.JCMsg.jcMSG165, Progress.Message.JCMsg.jcMSG166, Progress.Message.JCMsg.jcMSG167, Progress.Message.JCMsg.jcMSG168, Progress.Message.JCMsg.jcMSG169, Progress.Message.JCMsg.jcMSG170, Progress.Message.JCMsg.jcMSG171};
		private System.String m_jcMsgId = null;
		private System.Object[] m_tokens = null;
		
		/// <summary>
		/// The id stays 0 (BASE_MSG), while jcMsgId() and messageTokens() return null.
		/// </summary>
		public NetworkProtocolException():base()
		{
		}
		
		/// <summary>
		/// Always reports BASE_MSG, with the protocol name and details as the two tokens.
		/// </summary>
		public NetworkProtocolException(System.String protocolName, System.String details):base(Progress.Message.JCMsg.jcMSG158, new System.Object[]{protocolName, details}, true)
		{
			m_exceptionId = BASE_MSG;
			m_jcMsgId = Progress.Message.JCMsg.jcMSG158;
			m_tokens = new System.Object[]{protocolName, details};
		}
		
		/// <summary>
		/// 14L has the same value as MAX_ID. An id of 14 or more selects the BASE_MSG message, but
		/// the raw id is still stored below. For example, id 20 formats with jcMSG158 while
		/// exceptionId() returns 20.
		/// </summary>
		public NetworkProtocolException(long exceptionId, System.String protocolName, System.String details):base(m_jcMsgTable[(14L > exceptionId?(int) exceptionId:BASE_MSG)], new System.Object[]{protocolName, details})
		{
			
			// Stores the caller's id even when the message fell back to BASE_MSG, so exceptionId()
			// and jcMsgId() can disagree for out-of-table ids.
			m_exceptionId = (int) exceptionId;
			
			// get the message from translatable messages.
			m_jcMsgId = m_jcMsgTable[(MAX_ID > exceptionId?(int) exceptionId:BASE_MSG)];
			
			// get the tokens/object array from adapted convention
			m_tokens = new System.Object[]{protocolName, details};
		}

		/// <summary>
		/// Same id lookup and fallback as the constructor above, and also passes the causing
		/// exception to the base class.
		/// </summary>
		public NetworkProtocolException(long exceptionId, System.String protocolName, System.String details, System.Exception previous) : base(m_jcMsgTable[(14L > exceptionId ? (int) exceptionId : BASE_MSG)], new System.Object[] { protocolName, details }, previous)
		{
			m_exceptionId = (int)exceptionId;
			// get the message from translatable messages.
			m_jcMsgId = m_jcMsgTable[(MAX_ID > exceptionId ? (int)exceptionId : BASE_MSG)];
			// get the tokens/object array from adapted convention
			m_tokens = new System.Object[] { protocolName, details };
		}

		/// <summary>
		/// The caller's array becomes the tokens without a copy, so later changes to it show
		/// through messageTokens().
		/// </summary>
		public NetworkProtocolException(long exceptionId, System.Object[] details):base(m_jcMsgTable[(14L > exceptionId?(int) exceptionId:BASE_MSG)], details)
		{
			m_exceptionId = (int) exceptionId;
			
			// get the message from translatable messages.
			m_jcMsgId = m_jcMsgTable[(MAX_ID > exceptionId?(int) exceptionId:BASE_MSG)];
			
			// get the tokens/object array from adapted convention
			m_tokens = details;
		}
		
		/// <summary> Return the Progress Exception Id value.</summary>
		public virtual int exceptionId()
		{
			return m_exceptionId;
		}
		
		/// <summary> Return the Progress Message identifer (jcMSG###).</summary>
		public virtual System.String jcMsgId()
		{
			return m_jcMsgId;
		}
		
		/// <summary> Return the Message attributes.</summary>
		public virtual System.Object[] messageTokens()
		{
			return m_tokens;
		}
		
		/// <summary> Return the Progress message format.</summary>
		public virtual System.String exceptionMessageFormat(long exceptionId)
		{
			// Unlike the constructors, which fall back to BASE_MSG, an out-of-table id here
			// returns the empty format at index 14.
			return m_idMsgs[(MAX_ID > exceptionId?(int) exceptionId:14)];
		}
	}
}
