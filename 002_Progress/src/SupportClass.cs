using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Helpers of the Java-to-C# conversion (JLCA): Java threads, datagrams, string
/// tokenizers, mark/reset of buffered streams, calendar fields and a few statics.
/// </summary>
public class SupportClass
{
    /// <summary>Shared random numbers (Java Math.random()).</summary>
    public static Random Random = new Random();

    /// <summary>Reads up to count bytes into target at start; -1 at end of stream (Java InputStream.read).</summary>
    public static int ReadInput(Stream sourceStream, ref byte[] target, int start, int count)
    {
        if (target.Length == 0 || count == 0)
            return 0;
        int bytesRead = sourceStream.Read(target, start, count);
        return bytesRead == 0 ? -1 : bytesRead;
    }

    /// <summary>Decodes network (UTF-8) bytes to characters.</summary>
    public static char[] ToCharArray(byte[] byteArray, int index, int count)
    {
        return System.Text.Encoding.UTF8.GetChars(byteArray, index, count);
    }

    public static void WriteStackTrace(Exception throwable, TextWriter stream)
    {
        stream.WriteLine(throwable.ToString());
        stream.Flush();
    }

    /// <summary>Java Hashtable.put: stores the value and returns the one it replaced.</summary>
    public static object PutElement(Hashtable collection, object key, object newValue)
    {
        object element = collection[key];
        collection[key] = newValue;
        return element;
    }

    /// <summary>Two strong type names match when equal, an absent name matching only an absent one.</summary>
    public static bool validateStrongName(string name1, string name2)
    {
        return string.Equals(name1 ?? "", name2 ?? "", StringComparison.Ordinal);
    }

    /// <summary>A thread run by overriding Run (Java Thread).</summary>
    public class ThreadClass
    {
        private readonly Thread m_thread;

        public ThreadClass()
        {
            m_thread = new Thread(new ThreadStart(Run));
        }

        public virtual void Run()
        {
        }

        public virtual void Start()
        {
            m_thread.Start();
        }

        public virtual void Interrupt()
        {
            m_thread.Interrupt();
        }

        public string Name
        {
            get { return m_thread.Name; }
            set { if (m_thread.Name == null) m_thread.Name = value; }
        }

        public bool IsBackground
        {
            get { return m_thread.IsBackground; }
            set { m_thread.IsBackground = value; }
        }
    }

    /// <summary>A UDP socket (Java DatagramSocket).</summary>
    public class UdpClientSupport : UdpClient
    {
        public UdpClientSupport()
        {
        }

        public UdpClientSupport(int port) : base(port)
        {
        }

        public UdpClientSupport(AddressFamily family) : base(family)
        {
        }

        public UdpClientSupport(int port, AddressFamily family) : base(port, family)
        {
        }

        /// <summary>Sends the packet's data to its end point.</summary>
        public static void Send(UdpClientSupport socket, PacketSupport packet)
        {
            socket.Send(packet.Data, packet.Length, packet.IPEndPoint);
        }

        /// <summary>Receives a datagram into the packet's own buffer (as Java does), truncated to it.</summary>
        public static void Receive(UdpClientSupport socket, PacketSupport packet)
        {
            IPEndPoint remote = null;
            byte[] data = socket.Receive(ref remote);
            int n = Math.Min(data.Length, packet.Data.Length);
            Array.Copy(data, packet.Data, n);
            packet.Length = n;
            packet.IPEndPoint = remote;
        }

        /// <summary>Receive timeout in milliseconds, 0 for none (Java setSoTimeout).</summary>
        public void setSoTimeout(int timeout)
        {
            Client.ReceiveTimeout = timeout;
        }

        public void setRecvTimeout(int timeout)
        {
            Client.ReceiveTimeout = timeout;
        }
    }

    /// <summary>A datagram: data, its length and the remote end point (Java DatagramPacket).</summary>
    public class PacketSupport
    {
        public PacketSupport(byte[] data, int length) : this(data, length, null)
        {
        }

        public PacketSupport(byte[] data, int length, IPEndPoint endPoint)
        {
            Data = data;
            Length = length;
            IPEndPoint = endPoint;
        }

        public byte[] Data { get; set; }

        public int Length { get; set; }

        public IPEndPoint IPEndPoint { get; set; }

        public int Port
        {
            get { return IPEndPoint == null ? -1 : IPEndPoint.Port; }
        }
    }

    /// <summary>Splits a string at any of the delimiter characters, skipping empty tokens (Java StringTokenizer).</summary>
    public class Tokenizer
    {
        private readonly string[] m_tokens;
        private int m_next;

        public Tokenizer(string source, string delimiters)
        {
            m_tokens = source.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Tokens not yet returned.</summary>
        public int Count
        {
            get { return m_tokens.Length - m_next; }
        }

        public bool HasMoreTokens()
        {
            return m_next < m_tokens.Length;
        }

        public string NextToken()
        {
            if (m_next >= m_tokens.Length)
                throw new InvalidOperationException("No more tokens");
            return m_tokens[m_next++];
        }
    }

    /// <summary>Java mark/reset for streams: the marked position of each stream.</summary>
    public class BufferedStreamManager : Hashtable
    {
        public static BufferedStreamManager manager = new BufferedStreamManager();

        /// <summary>Marks the stream's current position, keeping readLimit bytes readable again.</summary>
        public void MarkPosition(int readLimit, Stream stream)
        {
            Progress.Common.Extra.BufferedInputStream bis = stream as Progress.Common.Extra.BufferedInputStream;
            if (bis != null)
                bis.mark(readLimit);
            this[stream] = stream.Position;
        }

        /// <summary>The position marked for the stream.</summary>
        public long ResetMark(Stream stream)
        {
            object mark = this[stream];
            if (mark == null)
                throw new IOException("Resetting to invalid mark");
            return (long)mark;
        }
    }

    /// <summary>The date and time each Java-style calendar object holds.</summary>
    public class CalendarManager : Hashtable
    {
        public static CalendarManager manager = new CalendarManager();

        public const int HOUR = 3;
        public const int MINUTE = 4;
        public const int SECOND = 5;
        public const int MILLISECOND = 6;

        /// <summary>The calendar's date and time; a calendar not yet seen holds the current time.</summary>
        public DateTime GetDateTime(System.Globalization.Calendar calendar)
        {
            object value = this[calendar];
            if (value == null)
            {
                value = DateTime.Now;
                this[calendar] = value;
            }
            return (DateTime)value;
        }

        /// <summary>Sets one time field (HOUR, MINUTE, SECOND, MILLISECOND) of the calendar to zero.</summary>
        public void Clear(System.Globalization.Calendar calendar, int field)
        {
            DateTime t = GetDateTime(calendar);
            switch (field)
            {
                case HOUR: t = t.AddHours(-t.Hour); break;
                case MINUTE: t = t.AddMinutes(-t.Minute); break;
                case SECOND: t = t.AddSeconds(-t.Second); break;
                case MILLISECOND: t = t.AddMilliseconds(-t.Millisecond); break;
            }
            this[calendar] = t;
        }
    }
}
