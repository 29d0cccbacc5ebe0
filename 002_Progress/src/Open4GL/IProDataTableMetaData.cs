/*
 * Adds field metadata to IDataTable: a field count, a type code and .NET type name per field or
 * per column, and a field's extent, name and type name.
 */
namespace Progress.Open4GL;

using Progress.Open4GL.DynamicAPI;

public interface IProDataTableMetaData : IDataTable
{
    int FieldCount { get; }

    int getFieldProType(int field);
    int getColumnProType(int column);
    string getFieldDotNETTypeName(int field);
    string getColumnDotNETTypeName(int column);
    int getFieldExtent(int field);
    string getFieldName(int field);
    string getFieldTypeName(int field);
}
