/*
 * Static helpers that turn I/O, OLE DB, broker, ProException and client exceptions into the
 * client's own exception types. Every conversion method first hands the source exception to the
 * shared runtime tracer at level 1. Some conversions throw the new exception themselves (I/O,
 * data, generic and ProDataException), while the others return it for the caller to throw. The
 * message arguments are one-element arrays holding either the source message or a string composed
 * from it, and the source exception is passed on as the inner cause.
 */
using System;
using System.IO;
using System.Data.OleDb;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.Broker;
using Progress.Message;

namespace Progress.Open4GL.DynamicAPI
{
/// <summary> Converts .NET exceptions, ProDataException and ClientException instances into 
/// instances of the appropriate exception class to be thrown by each method.
/// The methods convertException*() will print a trace message prior to throwing the exception,
/// given a non-null tracer.
/// </summary>

internal class ExceptionConverter
{
	internal static IOException convertBrokerException(Exception e)
	{
		printTrace(e);
	    return new IOException(e.Message, e);		
	}

	internal static void convertIOException(IOException e)
	{
		printTrace(e);
		Object[] args = new Object[1];
		args[0] = e.Message;
		// EndOfStreamException derives from IOException, so it has to be tested here to get reason
		// 6 instead of reason 1. Both branches use message jcMSG002 with the I/O message as its
		// argument.
		if (e is EndOfStreamException)
		{
			throw new ClientException(6, JCMsg.jcMSG002, args, e);
		}
		else
		{
			throw new ClientException(1, JCMsg.jcMSG002, args, e);
		}
	}

	internal static void convertDataException(OleDbException e)
	{
		printTrace(e);
		String message = e.Message;
		// Only the first entry in the OLE DB error collection supplies the SQL state. For example,
		// message "Login failed", state "28000" and ErrorCode 0 give "Login failed State: 28000".
		String sqlState = e.Errors[0].SQLState;
		int nativeError = e.ErrorCode;
				
		String msg = message;
		if ( sqlState != null ) msg += " State: " + sqlState; 
		if ( nativeError != 0 ) msg += ". Vendor code: " + nativeError;
		Object[] args = new Object[1] ;
		args[0] = msg;
		ClientException ce = new ClientException(3, 
			JCMsg.jcMSG003, 
			args, e);
		throw ce;
	}

	internal static void convertException(Exception e)
	{
		convertException0(e, null);
	}
	internal static void convertException(Exception e, Open4GLException eo)
	{
		convertException0(e, eo);
	}
	private static void convertException0(Exception e, Open4GLException eo)
	{
		printTrace(e);
		String message = e.Message;
		String name = e.GetType().FullName;
		// The composed text is a leading space, the type name and the message. For example, an
		// IOException saying "pipe closed" gives " System.IO.IOException: pipe closed". When eo is
		// given, its message follows after one more space.
		String msg = " " + name + ": " + message ;
		if (eo != null)
			msg += " " + eo.Message;
		Object[] args = new Object[1] ;
		args[0] = msg;
		ClientException ce = new ClientException(3, 
			JCMsg.jcMSG003, 
			args, 
			e);
		throw ce;
	}

	internal static void convertToProDataException(ClientException e)
	{
		printTrace(e);
		int reason = e.Reason;
		int msgId = e.MessageId;
		String strMsgId = e.MessageStringId;
		Object[] args = e.Args;
		
		OutputSetException mainExc;
		String sqlState = null;
		// Reason 1 maps to SQL state "08S01", and every other reason maps to "S1000".
		switch (reason)
		{
			case 1:
				sqlState = "08S01";
				break;
			default:
				sqlState = "S1000";
				break;
		}
		// A string message id takes precedence over the numeric one. The Open4GLException and
		// SystemErrorException conversions below follow the same rule.
		if (strMsgId != null)
			mainExc = new OutputSetException(strMsgId, args, e);
		else
			mainExc = new OutputSetException(msgId, args, e);
		throw new ProDataException(mainExc, sqlState);
	}

	internal static ClientException convertFromProDataException(ProDataException e)
	{
		printTrace(e);		
		return new ClientException(JCMsg.jcMSG018, new Object[] {e.Message}, e);
	}

	internal static Open4GLException convertToOpen4GLException(ClientException e)
	{
		printTrace(e);
		if (e == null)
			return new Open4GLException(e);
		else if (e.MessageStringId != null)
			return new Open4GLException(
				e.MessageStringId, e.Args, e, true);
		else
			return new Open4GLException(e.MessageId, e.Args, e);
	}
	
	internal static SystemErrorException convertToSystemErrorException(ClientException e)
	{
		printTrace(e);
		if (e.MessageStringId != null)
			return new SystemErrorException(e.MessageStringId, e.Args, e);
		else
			return new SystemErrorException(e.MessageId, e.Args, e);
	}
    
	internal static ConnectException convertToConnectException(BrokerException e)
	{
		printTrace(e);

		return new ConnectException(30L,
			new Object[] { e.Message }, e);
	}
	
	internal static SystemErrorException convertToSystemErrorException(BrokerException e)
	{
		printTrace(e);
		return new SystemErrorException(36L,
			new Object[] { e.Message }, e);
	}

	// Prints debugging information.
	private static void printTrace(Exception e)
	{
		RunTimeProperties.tracer.print(e, 1);
	}

	internal static String getProgressMessage(int id) 
	{
		// The exception is built only to read the message text for the id. Nothing is thrown.
		Open4GLException oe = new Open4GLException(id);
		return oe.Message;
	}

	internal static Open4GLException convertProExceptionToOpen4GLException(ProException e)
	{
	    printTrace(e);
	    String name = e.GetType().FullName;
	    // This uses the same text layout as convertException0 but keeps the source's numeric
	    // MessageId.
	    String msg = " " + name + ": " + e.Message ;    
	    Object[] args = new Object[1] ;
	    args[0] = msg;
	    return new Open4GLException(e.MessageId, args, e);	
	}
}
}
