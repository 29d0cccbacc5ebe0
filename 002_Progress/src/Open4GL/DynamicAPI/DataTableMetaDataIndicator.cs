/*
 * Wraps a DataTableMetaData as the schema indicator for one table parameter, and traces that
 * schema when one is present.
 */
namespace Progress.Open4GL.DynamicAPI
{
    
    public class DataTableMetaDataIndicator : MetaDataIndicator
    {        
        /// <summary>
        /// Write-only. It replaces the metadata held by the base indicator after construction.
        /// </summary>
        internal DataTableMetaData SetMetaData {
			set { this.m_metaData = value; }
        }
        
        public DataTableMetaDataIndicator(DataTableMetaData meta, int paramNum, int inOutMode, string strongTypeName) : 
                base(meta, paramNum, inOutMode, 0, strongTypeName)
        {
        }
        
        /// <summary>
        /// Does nothing when no metadata is set. Otherwise the held metadata is cast to
        /// DataTableMetaData before its fields are printed.
        /// </summary>
        public override void print(Tracer tracer)
        {
            if ((this.m_metaData != null))
            {
                tracer.print(("\n    Schema of " 
                                + (ParameterSet.inOutString(this.InOut) + (" DataTable,   Parameter " + this.ParamNum.ToString()))));
                DataTableMetaData dataTableMetaData;
                dataTableMetaData = ((DataTableMetaData)(this.m_metaData));
                dataTableMetaData.print(tracer);
            }
        }
    }
}
