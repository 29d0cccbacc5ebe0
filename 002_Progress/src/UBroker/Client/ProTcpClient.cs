/*
 * Defines a TcpClient that can cap its connect time, turn the time left into a receive timeout and
 * switch on TCP keep-alive with given timings. The six-argument constructor resolves the host,
 * connects asynchronously to every address, then applies the timeout and keep-alive settings; the
 * five-argument form fixes the address family to IPv4. Dispose closes the stream and the client
 * once, guarded by a flag.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Progress.UBroker.Client
{
    public class ProTcpClient : TcpClient
    {
        public new Socket Client => base.Client;
        private bool disposed = false;

        public ProTcpClient() : base()
        {
        }

        public ProTcpClient(String hostname, int port) : base(hostname, port)
        {
        }

        public ProTcpClient(String hostname, int port, int conTimeOut, int keepaliveTime, int keepaliveInterval)
            : this(hostname, port, conTimeOut, keepaliveTime, keepaliveInterval, AddressFamily.InterNetwork)
        {
        }

        /// <summary>
        /// Example: with conTimeOut 3000 and an 800 ms connect, ReceiveTimeout becomes 2200 ms. If
        /// the connect takes longer than conTimeOut, a TimeoutException is thrown before
        /// EndConnect.
        /// </summary>
        public ProTcpClient(String hostname, int port, int conTimeOut, int keepaliveTime, int keepaliveInterval,
            AddressFamily addressFamily) : base(addressFamily)
        {
            System.Net.IPAddress[] ipList = Dns.GetHostAddresses(hostname);
            IAsyncResult result = this.BeginConnect(ipList, port, null, null);
            DateTime connectStartTime = DateTime.Now;
            if ((conTimeOut > 0) && !result.AsyncWaitHandle.WaitOne(conTimeOut, false))
            {
                throw new TimeoutException("Socket Connection TimeOut Exception");
            }

            TimeSpan ts = DateTime.Now - connectStartTime; //Socket Connection Time
            EndConnect(result);
            if (conTimeOut > 0)
            {
                conTimeOut = conTimeOut - (int) ts.TotalMilliseconds;
                if (conTimeOut > 0) base.ReceiveTimeout = conTimeOut;
            }

            // Keep-alive is configured only when both values are positive; SetKeepAlive passes
            // them on as milliseconds for the keep-alive control code.
            if ((keepaliveTime > 0) && (keepaliveInterval > 0))
            {
                SetKeepAlive(base.Client, keepaliveTime, keepaliveInterval);
            }
        }

        public void SetKeepAlive(Socket sock, Int32 time, Int32 interval)
        {
            // A SocketException from IOControl is swallowed, leaving the socket's keep-alive
            // setting as it was.
            try
            {
                // Array to hold input values
                var input = new byte[3 * 4];

                // Pack input into byte structure
                int[] int_array = new int[3];

                // An on/off flag of 0 turns keep-alive off when either timing is zero.
                if (time == 0 || interval == 0)
                    int_array[0] = 0;
                else
                    int_array[0] = 1;

                int_array[1] = time;
                int_array[2] = interval;

                // Packs the on/off flag, time and interval as three little-endian 32-bit integers,
                // the layout KeepAliveValues reads. For example, a time of 60000 is written as
                // bytes 60 EA 00 00.
                for (int i = 0; i < int_array.Length; i++)
                {
                    input[i * 4 + 3] = (byte) (int_array[i] >> 24);
                    input[i * 4 + 2] = (byte) (int_array[i] >> 16);
                    input[i * 4 + 1] = (byte) (int_array[i] >> 8);
                    input[i * 4 + 0] = (byte) (int_array[i] >> 0);
                }

                // Create bytestructure for result
                byte[] Out = BitConverter.GetBytes(0);


                // Write SIO_VALS to Socket IOControl
                sock.IOControl(IOControlCode.KeepAliveValues, input, Out);
            }
            catch (SocketException)
            {
            }
        }

        ~ProTcpClient()
        {
            Dispose(false);
        }

        public new void Dispose(bool disposing)
        {
            if (!disposed)
            {
                try
                {
                    if (disposing)
                    {
                        // The NetworkStream is closed before the client, and disposed is still set
                        // in finally if either call throws.
                        GetStream().Close();
                        this.Close();
                    }
                    // If disposing equals false, the method has been called by the
                    // runtime from inside the finalizer and you should not reference
                    // other objects. Only unmanaged resources can be disposed.
                }
                finally
                {
                    // Note disposing has been done.
                    disposed = true;
                    base.Dispose(disposing);
                }
            }
        }
    }
}
