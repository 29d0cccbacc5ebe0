using System;
namespace Progress.Open4GL.DynamicAPI
{
	/// <summary>
	/// Adds no state or behaviour; only its type sets it apart from ClientException.
	/// </summary>
	public class FGLErrorException : ClientException
	{

		/// <summary>
		/// Default constructor for FGLErrorException
		/// </summary>
		public FGLErrorException()
		{
		}

	}
}
