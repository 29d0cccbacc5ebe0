using System;
using System.IO;

namespace Progress.Open4GL.DynamicAPI
{
/// <summary> 
/// This exception class is used internally to signal the end of a stream.
/// </summary>
internal class EndOfStreamException : System.IO.IOException
{
	/// <summary> 
	/// Takes a string containing a message.
	/// </summary>
	internal EndOfStreamException(System.String message) : base(message)
	{
	}
}
}
