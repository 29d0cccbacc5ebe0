/*
 * Pairs a numeric broker error code with a ProException message. Constructors that take only text
 * format it through the first bsMSG entry and set the code to SYSTEM_ERROR (-4). The other
 * constructors take the code explicitly and pass message IDs or strings through to ProException.
 */
namespace Progress.Open4GL.Broker
{
   using System;
   using Progress.Open4GL.Exceptions;

	/// <summary> This exception is thrown when the 4GL Broker returns an error.</summary>
	public class BrokerException : ProException
	{
	   private int errorNum;
		
		/// <summary>
		/// These are negative error numbers. SYSTEM_ERROR is the code that the text-only
		/// constructors assign.
		/// </summary>
		public const int ABNORMAL_EOF = - 2;
		public const int SERVER_STOP = - 5;
		public const int COMM_ERROR = - 3;
		public const int SYSTEM_ERROR = - 4;
		public const int NO_AVAILABLE_SERVERS = - 7;
		
      /// <summary>
      /// Each CODE_ value is the index of the matching format in BrokerExceptionCodes_Fields.bsMSG.
      /// For example, CODE_PROTOCOL_ERROR 7 selects "Protocol Error: %s".
      /// </summary>
      public const int CODE_GENERAL_ERROR = 0;
      public const int CODE_BAD_URL = 1;
      public const int CODE_INVALID_STATE = 2;
      public const int CODE_ERROR_STRING = 3;
      public const int CODE_CONNECT_FAILURE = 4;
      public const int CODE_CLIENT_STOP = 5;
      public const int CODE_SERVER_STOP = 6;
      public const int CODE_PROTOCOL_ERROR = 7;

		/// <summary>  An error number. </summary>
	    /// <returns>      error number
	    /// </returns>
	    public virtual int ErrorNum
	    {
	        get
	        {
	            return errorNum;
	        }
	    }

        public virtual String ErrorMessage
        {
            get
            {
                return Message;
            }
        }

	    /// <summary>
	    /// Leaves errorNum at 0 and fills the general-error format with a null token.
	    /// </summary>
	    public BrokerException()
            : this(0, (String) null)
        {
    	 }
		
	    public BrokerException(int e, long msgID, Object[] parms)
            : base(msgID, parms)
        {
			errorNum = e;
		}
	    public BrokerException(int e, long msgID, Object[] parms, System.Exception previous)
            : base(msgID, parms, previous)
        {
			errorNum = e;
		}
	    /// <summary>
	    /// The message fills the %s of the general-error format at bsMSG[0], whatever code e holds.
	    /// </summary>
	    public BrokerException(int e, System.String errorMessage)
            : base(BrokerExceptionCodes_Fields.bsMSG[0], new Object[1]{errorMessage})
        {
			errorNum = e;
		}
	    public BrokerException(int e, System.String errorMessage, System.Exception innerException)
            : base(BrokerExceptionCodes_Fields.bsMSG[0], new Object[1]{errorMessage}, innerException)
        {
			errorNum = e;
		}
	    public BrokerException(System.String errorMessage)
            : base(BrokerExceptionCodes_Fields.bsMSG[0], new Object[1]{errorMessage})
        {
			errorNum = SYSTEM_ERROR;
		}
	    public BrokerException(System.String errorMessage, System.Exception innerException)
            : base(BrokerExceptionCodes_Fields.bsMSG[0], new Object[1]{errorMessage}, innerException)
        {
			errorNum = SYSTEM_ERROR;
		}
        public BrokerException(int e, System.String s, Object[] parms, bool bIsStringId)
            : base(s, parms, bIsStringId)
        {
            errorNum = e;
        }

        public BrokerException(int e, System.String s, Object[] parms, System.Exception previous, bool bIsStringId)
            : base(s, parms, previous, bIsStringId)
        {
            errorNum = e;
        }
	}
}
