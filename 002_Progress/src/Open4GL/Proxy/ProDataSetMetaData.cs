using System;
using Progress.Open4GL.Exceptions;
using Progress.Open4GL.DynamicAPI;
using Progress.Message;

namespace Progress.Open4GL.Proxy
{
/// <summary>
/// This class stores metadata about a dataset. It is used by the
/// AppObject.AddDataset method, along with the ADO.NET Dataset and strongly typed class
/// it is associated with.
/// </summary>
public class ProDataSetMetaData : MetaDataBase
{
	public DataSetMetaData MetaData
	{
		get
		{
			return m_metaData;
		}
	}

    private DataSetMetaData m_metaData = null;

	/// <summary>
	/// Constructor
	/// </summary>
    public ProDataSetMetaData(string dataSetName, string strongTypeName): base(1)
    {
        // ParmNum and InOut start at 0. The ParamArray dataset methods and AddParameter set them
        // when the dataset is added as a parameter.
        m_metaData = new DataSetMetaData(0, dataSetName, 0, 0, strongTypeName);
    }

    /// <summary>
    /// These properties read and write the wrapped DataSetMetaData, so any change shows through
    /// MetaData.
    /// </summary>
    public string StrongTypeName
    {
        get {return m_metaData.StrongTypeName;}
        set {m_metaData.StrongTypeName = value;}
    }

    public int ParmNum
    {
        get {return m_metaData.ParmNum;}
        set {m_metaData.ParmNum = value;}
    }

    public int InOut
    {
        get {return m_metaData.InOut;}
        set {m_metaData.InOut = value;}
    }

	/// <summary>
	/// Add a dataset-to-table metadata 
	/// </summary>
    public void AddDataTable(TempTableMetaData metadata)
    {
        m_metaData.addDataTable(metadata.MetaData);
    }

	/// <summary>
	/// Add a dataset-to-table relation metadata 
	/// </summary>
    public void AddDataRelation(ProDataRelationMetaData metadata)
    {
        m_metaData.addDataRelation(metadata.MetaData);
    }
}
}
