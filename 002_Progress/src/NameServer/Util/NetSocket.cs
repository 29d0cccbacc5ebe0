/*
 * Creates UDP clients. create_netSocket chooses a constructor from the port and the address
 * family. A port of zero or less gives an unbound client, and a positive port binds it. An IPv6
 * address selects the IPv6 family, while a null or any other address uses the default constructor.
 * The address is used only for that choice, not for binding or joining a group.
 */
namespace Progress.NameServer.Util
{
	using System;
	using System.Net;
	using System.Net.Sockets;

	public class NetSocket
	{
		/// <summary>
		/// A UDP client that joins the given multicast group when it is constructed. Its Close
		/// leaves the group again, ignoring any error from leaving, and then closes the client.
		/// </summary>
		private class NetMulticastSocket : UdpClient
		{
			internal IPAddress address;

			internal NetMulticastSocket(IPAddress ia, int port)
				: base(port)
			{
				JoinMulticastGroup(ia);
				address = ia;
			}

			internal NetMulticastSocket(IPAddress ia)
			{
				JoinMulticastGroup(ia);
				address = ia;
			}

			private void Close()
			{
				try
				{
					DropMulticastGroup(address);
				}
				catch (Exception)
				{ }
				base.Close();
			}
		}

      internal class HostUnknownException : Exception
      {
         internal string host;

         internal virtual string Host
         {
            get
            {
               return host;
            }
         }

         public HostUnknownException(string h) : base("Host " + h + "unknown.")
         {
            host = h;
         }
      }

		public static SupportClass.UdpClientSupport create_netSocket(IPAddress ia)
		{
			return create_netSocket(ia, 0);
		}
		
		public static SupportClass.UdpClientSupport create_netSocket(int port)
		{
			return create_netSocket(null, port);
		}
		
		public static SupportClass.UdpClientSupport create_netSocket(IPAddress ia, int port)
		{
			SupportClass.UdpClientSupport s;
			if (port <= 0)
			{
				if (ia != null && ia.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
					s = new SupportClass.UdpClientSupport(ia.AddressFamily);
				else
					s = new SupportClass.UdpClientSupport();			
			}
			else
			{
				if (ia != null && ia.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
					s = new SupportClass.UdpClientSupport(port, ia.AddressFamily);
				else
					s = new SupportClass.UdpClientSupport(port);			
			}
			return s;
		}
	}
}
