/*
 * Describes table columns by column number: count, name, table, type code and name, and case,
 * search and currency flags.
 */
namespace Progress.Java.SQL;

public interface IDataTableMetaData
{
    int getColumnCount();
    bool isCaseSensitive(int column);
    bool isSearchable(int column);
    bool isCurrency(int column);
    string getColumnName(int column);
    string getTableName(int column);
    int getColumnType(int column);
    string getColumnTypeName(int column);
}
