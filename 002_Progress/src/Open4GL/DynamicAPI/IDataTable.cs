namespace Progress.Open4GL.DynamicAPI;

/// <summary>
/// Marks the row and meta data sources of the Open4GL data tables.
/// </summary>
public interface IDataTable
{
}
