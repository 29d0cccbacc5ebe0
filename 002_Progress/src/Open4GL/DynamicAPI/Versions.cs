/*
 * Holds version numbers for the stream protocol, the dynamic API and the local release. A proxy
 * version of 0 counts as V9, a positive one as V10, and a negative one as neither.
 */
using System;
namespace Progress.Open4GL.DynamicAPI
{
	public class Versions
	{
		public const int STREAM_PROTOCOL_VERSION = 82;
		public const int DYNAMIC_API_VERSION = 5;
		
		public static int LOCAL_MAJOR_VERSION = 11;
		public static int LOCAL_MINOR_VERSION = 7;
		public static int LOCAL_MAINT_VERSION = 0;
		
		public static bool isV9Proxy(int proxyGenVersion)
		{
			if (proxyGenVersion == 0)
				return true;
			else
				return false;
		}
		
		public static bool isV10Proxy(int proxyGenVersion)
		{
			if (proxyGenVersion > 0)
				return true;
			else
				return false;
		}
	}
}
