namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// The schema entry of a ProDataSet parameter in a MetaSchema.
    /// </summary>
    public class DataSetMetaDataIndicator : MetaDataIndicator
    {
        internal DataSetMetaData SetMetaData {
            set { this.m_metaData = value; }
        }

        public DataSetMetaData MetaData
        {
            get { return (DataSetMetaData)this.m_metaData; }
        }

        public DataSetMetaDataIndicator(DataSetMetaData meta, int paramNum, int inOutMode, string strongTypeName) :
                base(meta, paramNum, inOutMode, 1, strongTypeName)
        {
        }
    }
}
