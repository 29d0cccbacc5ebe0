using System;
using Progress.Open4GL.DynamicAPI;

namespace Progress.Open4GL.Proxy
{
/// <summary>
/// This class stores metadata about a temp-table. It is used by the
/// ParamArray.AddTable and AddTableHandle methods, and by ProDataSetMetaData,
/// along with the ADO.NET DataTable and strongly typed class it is associated with.
/// </summary>
public class TempTableMetaData : MetaDataBase
{
    private DataTableMetaData m_metaData = null;

    public DataTableMetaData MetaData { get { return m_metaData; } }

	/// <summary>
	/// Constructor. The fields are described through MetaData.setFieldDesc.
	/// </summary>
    public TempTableMetaData(string tableName, string strongTypeName, int numFields, bool bimageFlag,
                             int numIndexes, string multiIxCols, string xmlNamespace, string xmlPrefix) : base(0)
    {
        m_metaData = new DataTableMetaData(0, tableName, numFields, bimageFlag, numIndexes,
                                           multiIxCols, xmlNamespace, xmlPrefix, strongTypeName);
    }

    public string StrongTypeName
    {
        get {return m_metaData.StrongTypeName;}
        set {m_metaData.StrongTypeName = value;}
    }
}
}
