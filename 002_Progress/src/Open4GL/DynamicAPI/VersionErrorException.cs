/*
 * An error exception that records the server version number it was constructed with and exposes it
 * through ServerVersion.
 */
using System;
namespace Progress.Open4GL.DynamicAPI
{
	class VersionErrorException : FGLErrorException
	{
		private int serverVersion;
		
		internal virtual int ServerVersion
		{
			get
			{
				return serverVersion;
			}
		}
		internal VersionErrorException(int v)
		{
			serverVersion = v;
		}
	}
}
