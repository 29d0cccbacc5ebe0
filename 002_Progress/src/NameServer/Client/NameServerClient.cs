using System;
using Progress.Open4GL;
using System.Net;
using System.Net.Sockets;
using System.IO;
using Progress.NameServer.Util;
using Progress.Open4GL.Exceptions;
using Progress.Common.Extra;
using Progress.UBroker.Util;

namespace Progress.NameServer.Client
{
    /// <summary>
    /// UDP client for Name Server broker queries. Each instance reuses one socket and one pair of
    /// packet buffers, so calls on the same instance must not overlap.
    /// </summary>
    public class NameServerClient
    {
        internal SupportClass.UdpClientSupport ds;
        internal string clientType;
        /// <summary>
        /// Static, so request numbers are unique across all clients in the process, not per
        /// instance.
        /// </summary>
        internal static int requestNumber; // Shared by all instances

        internal SupportClass.PacketSupport dgIn;
        internal SupportClass.PacketSupport dgOut;

        internal System.IO.MemoryStream dataIn;
        internal ProBinaryReader dataStreamIn;

        internal System.IO.MemoryStream dataOut;
        internal ProBinaryWriter dataStreamOut;

        internal RTTimer rtt;
        /// <summary>
        /// Number of full timeout rounds before NameServerInterruptException reaches the caller.
        /// </summary>
        private const int MAX_RETRANS = 5;

        /// <summary>
        /// Increments the shared counter and returns the new value, so the first request is
        /// numbered 1. getResponse ignores replies carrying any other number.
        /// </summary>
        private int RequestNumber
        {
            get
            {
                lock (this)
                {
                    return requestNumber = requestNumber + 1;
                }
            }
        }

        /*
		* Constructs a new NameServerClient using a random port (no minimum or
		* maximum) with no port retry parameters (no retries). Equivalent to
		* calling NameServerClient(nameServerAddress, nameServerPort, type, 0, 0, 0, 0).
		*/

        public NameServerClient(string nameServerAddress, int nameServerPort, string clientType) : this(nameServerAddress, nameServerPort, clientType, 0, 0, 0, 0)
        {
        }

        /*
        * Constructs a new NameServerClient using a specified port for the local
        * end of the NameServer communication; equivalent to calling NameServerClient(
        * nameServerAddress, nameServerPort, type, sendOnPort, sendOnPort, 0, 0).
        *
        *        nameServerAddress  - The TCP/IP address of the Name Server host
        *        nameServerPort - The port on which the Name Server listens
        *        type           - The type of this client, either "AS" or "AIA"
        *        sendOnPort     - UDP port to send on. 0 for random
        *
        */

        public NameServerClient(string nameServerAddress, int nameServerPort, string type, int sendOnPort) : this(nameServerAddress, nameServerPort, type, sendOnPort, sendOnPort, 0, 0)
        {
        }

        /// <summary>
        /// Incremented on every getBrokerList call, including those with num 0 that send nothing.
        /// </summary>
        internal int count = 0;

        /*
        * Constructs a new Open4GL NameServerClient.
        *
        * Constructor parameters are:
        *
        *        nameServerAddress - The TCP/IP address of the Name Server host
        *        nameServerPort - the port on which the Name Server listens
        *        type           - The type of this client, either "AS" or "AIA"
        *        minClientPort  - Minimum UDP port to send on. 0 for random.
        *        maxClientPort  - Maximum UDP port to send on. < minClientPort for random.
        *        retryCount     - The number of times to retry when trying to open
        *                         the sender socket.
        *        retryDelay     - The number of milliseconds to wait between retries
        *                         when opening the sender socket
        *
        * @exception NameServerCommunicationsException
        *        If the client is unable to communicate with the NameServer.
        * @param nameServerAddress
        * @param nameServerPort
        * @param type
        * @param minClientPort
        * @param maxClientPort
        * @param retryCount
        * @param retryDelay
        */

        public NameServerClient(string nameServerAddress, int nameServerPort, string type, int minClientPort, int maxClientPort, int retryCount, int retryDelay)
        {
            IPAddress inetAddress;
            if (nameServerAddress != null)
            {
                try
                {
                    IPHostEntry hp;
                    // An IP literal is used as is. Otherwise the first address from a DNS lookup
                    // is taken, which may be IPv6.
                    if (!IPAddress.TryParse(nameServerAddress, out inetAddress))
                    {
                        hp = Dns.GetHostEntry(nameServerAddress);
                        inetAddress = hp.AddressList[0];
                    }
                }
                catch (Exception )
                {
                    // Not resolvable as a host name or an IP address. Try another way.
                    try
                    {
                        // Second resolution attempt. If it also fails, the caller gets
                        // HostUnknownException naming the address given.
                        IPHostEntry hp = Dns.GetHostByAddress(nameServerAddress);
                        inetAddress = hp.AddressList[0];
                    }
                    catch (Exception )
                    {
                        throw new NetSocket.HostUnknownException(nameServerAddress);
                    }
                }
            }
            else
            {
                inetAddress = null;
            }

            try
            {
                // Only both ports 0 selects a random local port. Any other pair must pass the
                // range check below.
                if (minClientPort == 0 && maxClientPort == 0)
                {
                    ds = NetSocket.create_netSocket(inetAddress, minClientPort);
                }
                else
                {
                    int i = 0;
                    bool gotIt = false;
                    // Requires 1024 <= minClientPort <= maxClientPort <= 65535. For example, (0,
                    // 5000) or (5000, 4000) throws NameServerClientPortRangeException.
                    if (!(minClientPort > 0 && maxClientPort > 0 && minClientPort >= 1024 && maxClientPort <= 65535) || (minClientPort > maxClientPort))
                    {
                        throw new NameServerClientPortRangeException();
                    }
                    // retryCount must be 0..500 and retryDelay 0..10000, else
                    // NameServerClientPortRetryException.
                    if (!(retryCount >= 0 && retryCount <= 500 && retryDelay >= 0) || (retryDelay > 10000))
                    {
                        throw new NameServerClientPortRetryException();
                    }
                    // Makes retryCount + 1 scans of the whole range and sleeps only between scans.
                    // For example, retryCount 2 means 3 scans and 2 sleeps.
                    for (i = 0; i <= retryCount; i++)
                    {
                        for (int port = minClientPort; port <= maxClientPort; ++port)
                        {
                            try
                            {
                                ds = NetSocket.create_netSocket(inetAddress, port);
                            }
                            catch (SocketException)
                            {
                                // Only SocketException moves on to the next port. Any other
                                // exception escapes to the outer catch and becomes
                                // NameServerCommunicationsException.
                                continue;
                            }
                            gotIt = true;
                            break;
                        }
                        if (gotIt)
                            break;
                        if (( i + 1 ) <= retryCount)
                        {
                            // A TimeSpan tick is 100 ns, so 10000 ticks make a millisecond.
                            // retryDelay 250 gives 2,500,000 ticks, or 250 ms.
                            System.Threading.Thread.Sleep(new TimeSpan(10000 * retryDelay));
                        }
                    }
                    if (!gotIt)
                        throw new NameServerClientPortException();
                }
                clientType = type;

                // dataIn reads straight from dgIn's 1000-byte array, so each received datagram is
                // parsed without copying. receiveResponse rewinds it before every receive.
                dgIn = new SupportClass.PacketSupport(new System.Byte[1000], 1000);
                dataIn = new MemoryStream(dgIn.Data);
                dataStreamIn = new ProBinaryReader(dataIn);

                // Expandable stream reused for every request. writeRequestStream rewrites it from
                // offset 0.
                dataOut = new MemoryStream();
                dataStreamOut = new ProBinaryWriter(dataOut);
            }
            catch (IOException e)
            {
                throw new NameServerCommunicationsException(e);
            }
            catch (Exception e)
            {
                throw new NameServerCommunicationsException(e);
            }

            try
            {
                int np;
                // dataOut is still empty here, so dgOut starts with no payload. writeRequestStream
                // sets its data and length before each send. The endpoint fixed here is the
                // destination for every request.
                np = System.Convert.ToInt32(dataOut.Length);
                dgOut = new SupportClass.PacketSupport(dataOut.ToArray(), np, new IPEndPoint(inetAddress, nameServerPort));
            }
            catch (System.ArgumentException)
            {
                throw new InvalidNameServerPortException(nameServerPort);
            }
            catch (Exception e)
            {
                throw new NameServerCommunicationsException(e);
            }

            rtt = new RTTimer();
        }


        /*
  * Queries the Name Server for the URL of a Broker on which to start a new
  * AppServer.
  *
  * @param appservice the Host name in the URL for the Broker; maybe NULL
  *
  * @return the list (1) of Brokers
  *
  * @exception NameServerTimeoutException
  *    If the Name Server takes too long to respond to the query.
  *
  * @exception NameServerCommunicationsException
  *    If the query cannot be executed.  There was a problem communicating
  *    with the Name Server.
  *
  * @exception NoSuchAppServiceException
  *    If the application service requested is not registered with the Name
  *    Server.  The URL that identifies the AppServer will be returned as
  *    part of the exception.
  */

        public virtual Broker getBroker(string applicationService)
        {
            // getResponse returns only once at least one broker arrived and throws otherwise, so
            // index 0 exists.
            Broker[] brokers = getBrokerList(applicationService, 1);
            return brokers[0];
        }

        /*
        * Queries the Name Server for the URL of a Broker on which to start a new
        * AppServer.
        *
        * @param appservice the Host name in the URL for the Broker; maybe NULL
        *
        * @return the list (1) of Brokers
        *
        * @exception NameServerTimeoutException
        *    If the Name Server takes too long to respond to the query.
        *
        * @exception NameServerCommunicationsException
        *    If the query cannot be executed.  There was a problem communicating
        *    with the Name Server.
        *
        * @exception NoSuchAppServiceException
        *    If the application service requested is not registered with the Name
        *    Server.  The URL that identifies the AppServer will be returned as
        *    part of the exception.
        */

        public virtual Broker getBroker(short initialVer, string applicationService)
        {
            // Same as getBroker(string) but starts the version fallback at initialVer.
            Broker[] brokers = getBrokerList(initialVer, applicationService, 1);
            return brokers[0];
        }

        /// <summary> Queries the Name Server for the URL of a Broker on which to start a new
        /// AppServer, returning a list containing some number of potential Brokers.
        /// 
        /// </summary>
        /// <param name="appService">the Host name in the URL for the Broker
        /// 
        /// </param>
        /// <param name="num">the number of Broker URLs to return
        /// 
        /// </param>
        /// <returns>the list of Brokers
        /// 
        /// </returns>
        /// <exception cref=" NameServerTimeoutException">
        /// thrown when the Name Server takes too long to respond to the query
        /// 
        /// </exception>
        /// <exception cref=" NameServerCommunicationsException">
        /// thrown when the query cannot be executed.  There
        /// was a problem communicating with the Name Server.
        /// 
        /// </exception>
        /// <exception cref=" NoSuchAppServiceException">
        /// thrown when the application service requested is
        /// not registered with the Name Server.  The URL that identifies the
        /// AppServer will be returned as part of the exception.
        /// 
        /// </exception>

        public virtual Broker[] getBrokerList(string applicationService, int num)
        {
            // Starting at MIN_UBVER leaves no lower version to fall back to, so every timeout
            // counts toward MAX_RETRANS.
            return getBrokerList(ubMsg.MIN_UBVER, applicationService, num);
        }

        /// <summary>
        /// Single-version variant: resends one fixed request, using rtt.RTO as the socket timeout.
        /// It doubles RTO after each timeout and resets the timer before giving up.
        /// </summary>
        public virtual Broker[] getBrokerList_save(short initialVer, string applicationService, int num)
        {
            Broker[] list = null;
            int myRequestNumber;
            short protocolVersion = initialVer;
            count++;

            if (num == 0)
            {
                return list;
            }

            // One request number serves every retransmission, so a late reply to an earlier send
            // still matches.
            myRequestNumber = RequestNumber;
            writeRequestStream(protocolVersion, applicationService, num, myRequestNumber);
            int numTries = 0;
            while (list == null)
            {
                try
                {
                    SupportClass.UdpClientSupport.Send(ds, dgOut);
                    ds.setSoTimeout(rtt.RTO);
                }
                catch (SocketException e)
                {
                    throw new NameServerCommunicationsException(e);
                }
                catch (IOException e)
                {
                    throw new NameServerCommunicationsException(e);
                }
                try
                {
                    list = getResponse(applicationService, myRequestNumber);
                }
                catch (NameServerInterruptException e)
                {
                    if (++numTries == MAX_RETRANS)
                    {
                        rtt.reinit();
                        throw e;
                    }
                    else
                    {
                        rtt.timeout();
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Sends at protocol version initialVer and steps down to MIN_UBVER on timeouts. Returns
        /// null for num 0, else at least one broker or an exception.
        /// </summary>
        public virtual Broker[] getBrokerList(short initialVer, string applicationService, int num)
        {
            Broker[] list = null;
            int myRequestNumber;
            count++;

            if (num == 0)
            {
                return list;
            }

            myRequestNumber = RequestNumber;
            int numTries = 0;
            short protocolVersion = initialVer;
            while (list == null)
            {
                try
                {
                    list = getList(protocolVersion, myRequestNumber, applicationService, num);
                }
                catch (NameServerInterruptException e)
                {
                    // Each timeout lowers the version by one until MIN_UBVER. Only a timeout at
                    // MIN_UBVER counts as a try, and it restarts at initialVer. For example,
                    // initialVer = MIN_UBVER + 2 allows up to 3 sends per round and 15 in all.
                    if (protocolVersion > ubMsg.MIN_UBVER)
                      protocolVersion--;
                    else
                    {
                        protocolVersion = initialVer;
                        if (++numTries == MAX_RETRANS)
                        {
                            // Resets the timer so the next call starts from the initial timeout,
                            // not the doubled one.
                            rtt.reinit();
                            throw (e);
                        }
                        else
                        {
                            rtt.timeout();
                        }
                    }
                }
            }
            return list;
        }

        private Broker[] getList(short ubver, int myRequestNumber, string applicationService, int num)
        {
            Broker[] list = null;
            // Rewritten on every attempt because the version may have changed since the last send.
            writeRequestStream(ubver, applicationService, num, myRequestNumber);
            try
            {
                SupportClass.UdpClientSupport.Send(ds, dgOut);
                // Fixed receive wait of 6000, independent of rtt.RTO.
                ds.setRecvTimeout(6000);
            }
            catch (SocketException e)
            {
                throw new NameServerCommunicationsException(e);
            }
            catch (IOException e)
            {
                throw new NameServerCommunicationsException(e);
            }
            list = getResponse(applicationService, myRequestNumber);
            return list;
        }

        /// <summary>
        /// Request layout: header (version, message type 3), request number, client type,
        /// application service, num, and a false flag. A null service is sent as an empty string.
        /// </summary>
        private void writeRequestStream(short ubMsgVersion, string applicationService, int num, int myRequestNumber)
        {
            dataOut.Flush();
            // Writing restarts at offset 0, so each request overwrites the previous one in the
            // same stream.
            dataOut.Position = 0;

            try
            {
                MsgUtil.writeHeader(dataStreamOut, ubMsgVersion, 3);
                dataStreamOut.Write(myRequestNumber);
                dataStreamOut.writeUTF(clientType);
                if (applicationService == null)
                {
                    applicationService = "";
                }
                dataStreamOut.writeUTF(applicationService);
                dataStreamOut.Write(num);
                dataStreamOut.Write(false);
            }
            catch (IOException e)
            {
                throw new NameServerMessageFormatException(e);
            }
            catch (Exception e)
            {
                throw new NameServerMessageFormatException(e);
            }

            // GetBuffer returns the internal array, which can be longer than the data. Length
            // limits what is sent.
            dgOut.Data = dataOut.GetBuffer();
            dgOut.Length = System.Convert.ToInt32(dataOut.Length);
        }

        /// <summary>
        /// Reads replies until one carries myRequestNumber and at least one broker. Replies to
        /// other request numbers are dropped without being counted.
        /// </summary>
        private Broker[] getResponse(string applicationService, int myRequestNumber)
        {
            int responseCount = 0;   // count consecutive responses to invalid requests
            Broker[] broker = null;  // list of brokers
            int replyNumber = 0, brokersReturned = 0;  // offset, count in response

            bool ready = false;
            while (!ready)
            {
                receiveResponse(responseCount, applicationService);
                try
                {
                    MsgUtil.Header header = MsgUtil.readHeader(dataStreamIn);
                    // Only the version check done inside readHeader matters here. The parsed
                    // header itself is discarded.
                    header = null;
                    replyNumber = dataStreamIn.ReadInt32();
                    brokersReturned = dataStreamIn.ReadInt32();
                }
                catch (MsgUtil.InvalidMsgVersionException e)
                {
                    throw new MsgVersionInvalidException(e.gotVersion(), e.expectedVersion(), e);
                }
                catch (IOException e)
                {
                    throw new NameServerMessageFormatException(e);
                }
                if (replyNumber == myRequestNumber)
                {   // ignore response if for old request
                    if (brokersReturned > 0)
                    {
                        ready = true;
                        broker = getBrokerListFromMsg(brokersReturned);
                    }
                    else
                    {
                        // Empty matching replies are tolerated up to 21 times. The 22nd, seen when
                        // responseCount is 21, throws NoSuchAppServiceException.
                        if (responseCount > 20)
                        {
                            throw new NoSuchAppServiceException(applicationService, Dns.GetHostName(), dgOut.Port);
                        }
                        if (responseCount == 0)
                        {
                            // First invalid response. Expect that the client request is 
                            // to a plugin name service on WebSpeed AppServer that will 
                            // respond with an HTML text page. The plugin name service 
                            // will be responsible for retrying requests to the NameServer.
                            try
                            {
                                // After the first empty reply the wait shrinks to 4000. From then
                                // on a receive failure ends the request, not a retry.
                                ds.setSoTimeout(4000);
                            }
                            catch (SocketException e)
                            {
                                throw new NameServerCommunicationsException(e);
                            }
                        }
                        responseCount++;
                    }

                }
            }
            return broker;
        }

        private void receiveResponse(int responseCount, string applicationService)
        {
            // Rewinds so parsing starts at the first byte of the next datagram. Length is restored
            // to the full 1000-byte capacity.
            dataIn.Seek(0, System.IO.SeekOrigin.Begin);
            dgIn.Length = 1000;
            try
            {
                SupportClass.UdpClientSupport.Receive(ds, dgIn);
            }
            catch (Exception ex)
            {
                // Only before any empty matching reply does a SocketException become
                // NameServerInterruptException, which callers retry. Other exceptions are
                // communication failures.
                if (responseCount == 0)
                {
                    if (ex is SocketException)
                    {
                        throw new NameServerInterruptException(ex);
                    }
                    else
                    {
                        throw new NameServerCommunicationsException(ex);
                    }
                }
                else
                {
                    try
                    {
                        // Names the server by reverse lookup when possible. If that lookup throws
                        // SocketException, the local host name is used instead.
                        throw new NoSuchAppServiceException(applicationService, Dns.GetHostByAddress(dgOut.IPEndPoint.Address).HostName, dgOut.Port, ex);
                    }
                    catch (SocketException)
                    {
                        throw new NoSuchAppServiceException(applicationService, Dns.GetHostName(), dgOut.Port, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Each entry is read as UUID, host, port and weight, in that order. A truncated reply
        /// raises NameServerMessageFormatException.
        /// </summary>
        private Broker[] getBrokerListFromMsg(int count)
        {
            string uuid, host;
            int port, weight;
            System.Collections.Generic.List<Broker> brokers = new System.Collections.Generic.List<Broker>();

            for (int i = 0; i < count; i++)
            {
                try
                {
                    uuid = dataStreamIn.readUTF();   // Broker UUID
                    host = dataStreamIn.readUTF();   // Broker host (IP address)
                    port = dataStreamIn.ReadInt32();     // Broker port
                    weight = dataStreamIn.ReadInt32();   // Broker weight
                }
                catch (IOException e)
                {
                    throw new NameServerMessageFormatException(e);
                }
                brokers.Add(new Broker(uuid, host, port, weight));
            }
            return brokers.ToArray();
        }

        /// <summary> The 
        /// <code>Broker</code> class creates an object that contains information about
        /// a Broker used to start an AppServer in response to a call to
        /// <code>getBrokerList()</code>.  This includes the host name of the Broker,
        /// the port on which the Broker is listening, the UUID (or name of the
        /// Broker, and its weight.
        /// 
        /// 
        /// </summary>
        public class Broker
        {
            virtual public string UUID
            {
                get
                {
                    return uuid;
                }

            }
            virtual public string Host
            {
                get
                {
                    return host;
                }

            }
            virtual public int Port
            {
                get
                {
                    return port;
                }

            }
            virtual public int Weight
            {
                get
                {
                    return weight;
                }

            }
            private string uuid;
            private string host;
            private int port;
            private int weight;

            internal Broker(string u, string h, int p, int w)
            {
                uuid = u;
                host = h;
                port = p;
                weight = w;
            }

            public override string ToString()
            {
                return "\n\t\tUUID = " + uuid + "\n\t\t\tHost = " + host + "\n\t\t\tPort = " + port + "\n\t\t\tWeight = " + weight + "\n";
            }
        }


        /// <summary> Main method to test the NameServerClient.   Creates a Name
        /// Server client and calls getBrokerList() 1000 times to verify
        /// that it works.
        /// </summary>
        /// <param name="args">first argument is the local client port (0 for
        /// a random port), second is the host name or IP address on which the
        /// Name Server(NS) is running, third is the NS port (e.g. "4000"),
        /// optional fourth is the application service name
        /// </param>

        [STAThread]
        public static void Main(string[] args)
        {
            Broker[] list = null;
            string appService = null;
            NameServerClient client = null;
            int cliPort = 0;
            Progress.Common.Exception.ExceptionMessageAdapter.MessageSubsystem = new Progress.Common.Util.PromsgsBundle();

            if (args.Length > 3)
            {
                appService = args[3];
            }

            try
            {
                System.Console.Out.WriteLine("\nCreating NameServer Client on Port " + args[0] + "with " + args[1] + " " + args[2]);
                cliPort = System.Int32.Parse(args[0]);
                // A positive port fixes the local port through the four-argument constructor.
                // Otherwise a random port is used.
                if (cliPort > 0)
                {
                    client = new NameServerClient(args[1], System.Int32.Parse(args[2]), "AS", cliPort);
                }
                else
                {
                    client = new NameServerClient(args[1], System.Int32.Parse(args[2]), "AS");
                }
            }
            catch (ConnectException e)
            {
                System.Console.Out.WriteLine("\nNameServerClient Failure: " + e);
                return;
            }
            int count = 0;

            if (args.Length > 3)
            {
                System.Console.Out.WriteLine(" AppService = " + args[3]);
            }
            else
            {
                System.Console.Out.WriteLine(" AppService = [DEFAULT]");
            }
            for (int i = 0; i < 1000; i++)
            {
                System.Console.Out.WriteLine("Attempt number " + i);
                try
                {
                    list = null;
                    list = client.getBrokerList(appService, 1);
                }
                catch (ConnectException e)
                {
                    System.Console.Out.WriteLine("\nGetBrokerList Failure: " + e);
                }
                // Counts attempts, including ones whose call failed.
                System.Console.Out.WriteLine("\nGot them count = " + ++count);
                if (list != null)
                {
                    for (int j = 0; j < list.Length; j++)
                    {
                        System.Console.Out.WriteLine("Broker " + (j + 1) + ":\n" + list[j]);
                    }
                }
            }
        }
    }
}
