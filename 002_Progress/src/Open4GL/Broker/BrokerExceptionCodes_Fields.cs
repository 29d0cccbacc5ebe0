/*
 * Holds the broker error format strings, filled once by the static constructor; each %s takes one
 * message token.
 */
namespace Progress.Open4GL.Broker
{
	using System;

	struct BrokerExceptionCodes_Fields
	{
		public static System.String[] bsMSG = null;
		static BrokerExceptionCodes_Fields()
		{
			bsMSG = new System.String[]{"General Error: %s", "Bad URL format: %s", "Invalid state for %s: Current state=%s", "%s", "Connect Failure: %s", "Client requested STOP", "Server requested STOP", "Protocol Error: %s"};
		}
	}
}
