namespace Progress.Open4GL;

/// <summary>
/// ParmNum counts from 1, unlike zero-based table and field positions.
/// </summary>
public interface IProDataSetMetaData
{
    /* The number of tables serialized in this DataSet
     */
    int TableCount { get; }

    /* Code page for the DataSet. */
    string CodePage { get; }

    /* Name of the DataSet */
    string DataSetName { get; }

    /* Defines the ParmNum (1....n) in the  parm list that this DataSet object represents */
    int ParmNum { get; }

    /* Defines the parm direction */
    int InOut { get; }

    /* Number of the  DataRelations in this DataSet */
    int NumRelations { get; }
    int Flags { get; }

    /* XSD Namespace property for ProDataSet */
    string XMLNamespace { get; }

    /* XSD Prefix property for ProDataSet */
    string XMLPrefix { get; }

    /* XSD Extended properties for ProDataSet */
    string ExtendedProperties { get; }
  
}
