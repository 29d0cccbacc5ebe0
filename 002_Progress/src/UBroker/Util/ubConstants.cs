namespace Progress.UBroker.Util
{
    /// <summary>Java constant interface of the UBroker; the constants are in ubConstants_Fields.</summary>
    public interface ubConstants
    {
    }
}
