namespace Progress.Java.IO
{
    using Progress.Common.Extra;

    /// <summary>An object that writes and reads its own external form (Java Externalizable).</summary>
    public interface Externalizable
    {
        void writeExternal(ProBinaryWriter outStream);
        void readExternal(ProBinaryReader inStream);
    }
}
