namespace Progress.Open4GL;

/**
 *  Metadata for a DataRelation
 */
public interface IProDataRelationMetaData
{
    /* Index number of the child data table of the relation
    Note: IX numbering starts with index 1 */
    int ChildIx { get; }

    /* Index number of the parent data table of the relation
    Note: IX numbering starts with index 1 */
    int ParentIx { get; }

    /* Flags of the DataRelation */
    int Flag { get; }

    /* Total number of the fieldpairs used to define the relation 
    between child and parent data tables */
    int NumPairs { get; }

    /* The list of fieldpairs the defines the relationship between
    child and parent data tables */
    string PairsList { get; }

    /* .Data relation name  */
    string Linkname { get; }

    /* XSDExtendendProperties */
    string ExtendedProperties { get; }


}
