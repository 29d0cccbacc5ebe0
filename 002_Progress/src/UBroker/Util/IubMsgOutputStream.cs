namespace Progress.UBroker.Util
{
    /// <summary>Writes UBroker messages to a protocol connection.</summary>
    public interface IubMsgOutputStream
    {
        /// <summary>Client context id sent with the messages.</summary>
        string CCID { get; set; }

        void writeMsg(ubMsg msg);

        void flushMsg();

        void close();
    }
}
