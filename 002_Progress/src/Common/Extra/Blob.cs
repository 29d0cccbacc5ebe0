namespace Progress.Common.Extra
{
    /// <summary>Binary large object (Java Blob): the type of TableDataTable.getBlob, which the .NET client does not support.</summary>
    public class Blob
    {
    }
}
