/*
 * Builds a Broker, and BrokerSystem is the only implementation it returns. The internal overload
 * throws a BrokerException with code 0 for any impl other than SOCKETS, including RMI.
 */
namespace Progress.Open4GL.Broker
{
   using System;
   using IAppLogger = Progress.Common.EhnLog.IAppLogger;
   using IPoolProps = Progress.Open4GL.DynamicAPI.IPoolProps;
   using BrokerSystem = Progress.UBroker.Client.BrokerSystem;

	public class BrokerFactory
	{
		internal const int RMI = 1;
		internal const int SOCKETS = 2;

      public static Broker create(IAppLogger log, IPoolProps sessionProps)
      {
         return new BrokerSystem(log, sessionProps);
      }

		internal static Broker create(int impl, IAppLogger log, IPoolProps sessionProps)
		{
			switch (impl)
			{
				case SOCKETS :
					return new BrokerSystem(log, sessionProps);

				default :
					throw new BrokerException();
				
			}
		}
	}
}
