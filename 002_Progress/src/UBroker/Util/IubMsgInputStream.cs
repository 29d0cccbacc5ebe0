namespace Progress.UBroker.Util
{
    /// <summary>Reads UBroker messages from a protocol connection.</summary>
    public interface IubMsgInputStream
    {
        /// <summary>The next message, or null at a clean end of the connection.</summary>
        ubMsg readMsg();

        /// <summary>Greater than 0 when a message can be read without waiting.</summary>
        int available();

        void close();
    }
}
