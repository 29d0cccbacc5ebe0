namespace Progress.Common.Extra
{
    /// <summary>Character large object (Java Clob): the type of TableDataTable.getClob, which the .NET client does not support.</summary>
    public class Clob
    {
    }
}
