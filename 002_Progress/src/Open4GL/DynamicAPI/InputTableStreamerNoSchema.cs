using System.IO;

namespace Progress.Open4GL.DynamicAPI
{
    /// <summary>
    /// Streams the input tables of a request that came without a MetaSchema:
    /// the schema of each table is taken from the DataTable or DataSet itself.
    /// </summary>
    internal class InputTableStreamerNoSchema : InputTableStreamer
    {
        internal InputTableStreamerNoSchema(Stream s) : base(s)
        {
        }

        internal void streamOut(ParameterSet parms)
        {
            MetaSchema schema = MetaSchema.getMetaSchema(parms);
            if (schema != null)
                streamOut(parms, schema.Schemas, 0);
        }
    }
}
