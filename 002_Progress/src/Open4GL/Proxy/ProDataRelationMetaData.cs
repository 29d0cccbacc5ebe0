using System;
using System.Data;
using Progress.Open4GL.DynamicAPI;

namespace Progress.Open4GL.Proxy
{
/// <summary>
/// This class stores metadata about a C# data relations. It is used by the
/// AppObject.AddDataset method, along with the relations Dataset and strongly typed class
/// it is associated with. The generated c# DataSet class will add an instance
/// of this class to the DataSetMetaData instance within the Dataset.
/// </summary>
public class ProDataRelationMetaData
{
    private DataRelationMetaData m_metaData = null;

    public DataRelationMetaData MetaData { get { return m_metaData; } }

	/// <summary>
	/// Constructor.
	/// </summary>
    public ProDataRelationMetaData(string dataRelationName, int parentIx, int childIx, int numPairs, string pairsList)
    {
        // The 0-based indices are stored 1-based, with child before parent. For example, parentIx
        // 0 and childIx 1 give child 2 and parent 1.
        m_metaData = new DataRelationMetaData(childIx+1, parentIx+1, 0, numPairs, pairsList, dataRelationName, null);
    }
}
}
