using System;
using System.IO;
using Progress.Open4GL.Exceptions;
using Progress.Message;
namespace Progress.Open4GL.DynamicAPI
{
/// <summary> Handles reading an ERROR/NOERROR response message and generating exception objects from
/// the returned error info.
/// </summary>
internal class ErrorMessageReader
{
	private System.IO.Stream stream;
	private O4GLDataTable errorSet;
	private int condition;
	private int errorNum;
	private int flags;
	private int unused;
	private System.String errorString;
	private System.String returnString;
	private bool noRet;

	// Create a Tracer instance so we don't have to test for null Tracer
	// before we use.
	private Tracer tracer = RunTimeProperties.tracer;
	private Session session;

	/// <summary>
	/// Create an ErrorMessageReader with the given stream
	/// </summary>
	/// <param name="s">
	/// The stream that the error response is in
	/// </param>
	/// <param name="curSession">
	/// The current Session object
	/// </param>

	internal ErrorMessageReader(System.IO.Stream s, Session curSession)
	{
		stream = s;
		session = curSession;
		// The error table reads from the same stream, so it must be created while the stream sits
		// at the error result set.
		errorSet = new O4GLDataTable(ErrorMetaData.metaData, new StreamReader(stream), session);
	}
		
	/// <summary> 
	/// Create an exception from data read from the response stream.
	/// </summary>
	/// <returns>
	/// The Open4GLException exception
	///  </returns>
	internal virtual Open4GLException get4GLError()
	{
		try
		{
			// The response must hold exactly one row. Both zero rows and a second row raise a
			// ClientException, which the catch below returns as a SystemErrorException.
			if (!errorSet.Read())
				throw new ClientException(2, 
					JCMsg.jcMSG019, (Object[]) null); // No rows in error set
			// Columns are 1-based and follow the order fixed in ErrorMetaData.
			condition = errorSet.GetInt32(1);
			errorNum = errorSet.GetInt32(2);
			flags = errorSet.GetInt32(3);
			unused = errorSet.GetInt32(4);
			errorString = errorSet.GetString(5);
			returnString = errorSet.GetString(6);
						
			noRet = errorSet.noReturnValue();
			if (errorSet.Read())
				throw new ClientException(2, 
					JCMsg.jcMSG020, (Object[]) null); // More than one row in error set
			return RunTime4GLException.createException(
				condition, errorNum, errorString, returnString, noRet);
			
		}
		catch (ProDataException pde)
		{
			return pde.ProException;
		}
		catch (ClientException e)
		{
			 return ExceptionConverter.convertToSystemErrorException(e);
		}
		catch (System.Exception ex)
		{
			tracer.print(ex, 0);
			return new Open4GLException(ex);
		}
	}
}
}
