/* SchemaFiller
 * This object reads in and sets the meta data for the output params in the
 * array of params
 */

using System;
using System.IO;
using System.Collections;

namespace Progress.Open4GL.DynamicAPI
{

    using Open4GLException = Progress.Open4GL.Exceptions.Open4GLException;
    using ProDataException = Progress.Open4GL.Exceptions.ProDataException;
    using OutputSetException = Progress.Open4GL.Exceptions.OutputSetException;
    using JCMsg = Progress.Message.JCMsg;

    /// <summary>
    /// Reads output-parameter schemas off the response stream while it is being constructed. It
    /// fills the matching entries of the MetaSchema list passed in, and ReadDataSetMetaData reuses
    /// ReadDataTableMetaData for each table in a dataset.
    /// </summary>
    public class SchemaFiller
    {
        /// <summary>
        /// Passed to the validate calls so that mismatches can name the procedure.
        /// </summary>
        private string procedureName = "";

        private Tracer trace;
        private Stream stream;
        private Session session;

        /// <summary>
        /// Walks parameters 1 to NumParams. dataTableIndex advances for every table or dataset
        /// parameter, output or not, so RSSchema.Schemas must hold one entry per such parameter in
        /// order. For example, with an input table, an output table and an output dataset, the
        /// indices are 0, 1 and 2, and entry 0 is left untouched.
        /// </summary>
        public SchemaFiller(Stream s, ParameterSet parms, MetaSchema RSSchema,
            Session curSession, bool hasSchemaHeader, int marshalLevel, string procName)
        {
            session = curSession;
            trace = RunTimeProperties.tracer;
            stream = s;
            procedureName = procName;

            // With no stream, only the fields are set and no schema is read.
            if (s == null)
                return;

            int numParms = parms.NumParams;
            ArrayList schemas = RSSchema.Schemas;
            bool schemaHeader = true;
            bool moreData;
            // Holds the full major version, not a flag; a version 10 server satisfies every "> 9"
            // test below.
            int V9flag = session.serverMajorVersion;
            // For servers above 9, a caller that passes hasSchemaHeader true skips the header
            // read. For version 9 the header is always attempted.
            if ((V9flag > 9) && hasSchemaHeader)
                schemaHeader = false;

            int dataTableIndex = 0;
            for (int i = 1; i <= numParms; i++)
            {
                moreData = false;

                if (parms.isDataTable(i))
                {
                    // An output table is read when its type is 17 or the server is above 9. On a
                    // version 9 server, other output tables are not read but still advance the
                    // index.
                    if (parms.isOutput(i) && ((parms.getProType(i) == 17) || (V9flag > 9)))
                    {
                        // The header is read at most once per constructor call and is shared by
                        // table and dataset parameters. The flag is cleared before the read, so a
                        // failed read is not retried.
                        if (schemaHeader)
                        {
                            schemaHeader = false;

                            try
                            {
                                int tag;
                                // Read off the Schema header if there is one
                                tag = stream.ReadByte();
                                if (trace.TraceLevel >= 7)
                                    traceTag(tag);
                                // After tag 82, three more bytes are read and the last one becomes
                                // the tag that is checked against 1.
                                if (tag == 82)
                                {
                                    tag = stream.ReadByte(); tag = stream.ReadByte(); tag = stream.ReadByte();
                                    if (trace.TraceLevel >= 7)
                                        traceTag(tag);
                                }
                                // After tag 1, one byte is discarded and the next becomes
                                // marshalLevel. A value of 4 on a type 17 parameter throws
                                // OutputSetException.
                                if (tag == 1)
                                {
                                    tag = stream.ReadByte();
                                    marshalLevel = (int)stream.ReadByte();
                                    if ((marshalLevel == 4) && (parms.getProType(i) == 17))
                                        throw new OutputSetException(JCMsg.jcMSG073, new object[] { "No schema sent for TABLE-HANDLE parameter" });
                                }
                            }
                            catch (System.IO.IOException e)
                            {
                                // Stream I/O errors are handed to
                                // ExceptionConverter.convertIOException.
                                ExceptionConverter.convertIOException(e);
                            }
                        }
                        MetaDataIndicator ind = (MetaDataIndicator)schemas[dataTableIndex];
                        // marshalLevel is passed by ref, so the level left by this table's read
                        // carries into the next parameter's read.
                        if (!moreData)
                            ReadDataTableMetaData(stream, ind, V9flag, ref marshalLevel);
                        else
                            ind.SetMetaData(null);
                        parms.ReadHdr = false;
                    }
                    // Advances for every table parameter so the index stays aligned with the
                    // schema list.
                    dataTableIndex++;
                }
                if (parms.isDataSet(i))
                {
                    if (parms.isOutput(i))
                    {
                        if (schemaHeader)
                        {
                            schemaHeader = false;

                            try
                            {
                                int tag;
                                // Read off the Schema header if there is one
                                tag = stream.ReadByte();
                                if (trace.TraceLevel >= 7)
                                    traceTag(tag);
                                if (tag == 82)
                                {
                                    tag = stream.ReadByte(); tag = stream.ReadByte(); tag = stream.ReadByte();
                                    if (trace.TraceLevel >= 7)
                                        traceTag(tag);
                                }
                                // The dataset header differs from the table one: the byte after
                                // the discarded one is only compared and is not stored into
                                // marshalLevel. A value of 4 on a type 37 parameter throws.
                                if (tag == 1)
                                {
                                    tag = stream.ReadByte();
                                    tag = stream.ReadByte();
                                    if ((tag == 4) && (parms.getProType(i) == 37))
                                        throw new OutputSetException(JCMsg.jcMSG073, new object[] { "No schema sent for DATASET-HANDLE parameter" });
                                }
                            }
                            catch (System.IO.IOException e)
                            {
                                ExceptionConverter.convertIOException(e);
                            }
                        }
                        // The existing entry is replaced by a DataSetMetaDataIndicator that wraps
                        // the old metadata, the parameter number, the mode and the strong type
                        // name, so the result lands in the shared list.
                        MetaDataIndicator ind = (MetaDataIndicator)schemas[dataTableIndex];

                        DataSetMetaData old = (DataSetMetaData)ind.GetMetaData();
                        DataSetMetaDataIndicator newIndicator = new DataSetMetaDataIndicator(old, i, parms.getMode(i), parms.getStrongTypeName(i));
                        schemas[dataTableIndex] = newIndicator;
                        ReadDataSetMetaData(stream, newIndicator, V9flag, ref marshalLevel);
                        parms.ReadHdr = false;
                    }
                    dataTableIndex++;
                }
            }
        }

        /// <summary>
        /// Only called at trace level 7 or above. The tag byte has already been consumed, so the
        /// offset is Position - 1; a tag read at offset 0x10 leaves Position at 0x11 and prints
        /// 0x0010.
        /// </summary>
        private void traceTag(int tag)
        {
            long Pos = stream.Position - 1;
            String tagS = "TAG [0x" + Pos.ToString("X4") + "] 0x" + tag.ToString("X2") + ": " + Tag.TagString(tag);
            trace.print(tagS, 7);
        }

        /// <summary>
        /// Reads metaschema for one DataTable.  Returns NULL if no
        /// metaschema is found.  Since RSSchema has already been
        /// initialized to have enough space for all params, this method
        /// only sets the proper element in the array for this datatable
        /// and doesn't deal with the whole MetaSchema object.
        /// </summary>

        internal void ReadDataTableMetaData(Stream stream, MetaDataIndicator ind, int serverMajorVersion, ref int marshalLevel)
        {
            try
            {
                O4GLDataTable dtmetdt = null;
                // Servers above 9 use the V2 layout, whose record carries columns 5 to 14. Version
                // 9 records supply only the first four.
                if (serverMajorVersion > 9)
                {
                    dtmetdt = new O4GLDataTable(TableParamMetaSchema.metaDataV2, new StreamReader(stream), session);
                }
                else
                {
                    dtmetdt = new O4GLDataTable(TableParamMetaSchema.metaData, new StreamReader(stream), session);
                }
                // With no table record, the indicator's metadata is cleared to null and
                // marshalLevel is left as it was.
                bool next = dtmetdt.Read();
                if (!next)
                {
                    ind.SetMetaData(null);
                    return;
                }
                int ext_flag = dtmetdt.GetInt32(1);
                int l_mode = dtmetdt.GetInt32(2);
                int l_hdl_ind = dtmetdt.GetInt32(3);
                int numFields = dtmetdt.GetInt32(4);
                String xmlName = null;
                String internalName = null;
                int availCols = 0;
                int dataTableFlags = 0;
                String validInfo = null;
                int validExprLength = 0;
                String validRule = null;
                String validMessage = null;
                String xml_node_name = null;
                String serializeName = null;
                if (serverMajorVersion > 9)
                {
                    xmlName = dtmetdt.GetString(5);
                    internalName = dtmetdt.GetString(6);
                    availCols = dtmetdt.GetInt32(7);
                    dataTableFlags = dtmetdt.GetInt32(8);
                    validInfo = dtmetdt.GetString(9);
                    validExprLength = dtmetdt.GetInt32(10);
                    // At marshal level 4, columns 11 to 14 are not read and stay null.
                    if (marshalLevel != 4)
                    {
                        validRule = dtmetdt.GetString(11);
                        validMessage = dtmetdt.GetString(12);
                        xml_node_name = dtmetdt.GetString(13);
                        serializeName = dtmetdt.GetString(14);
                    }
                }

                // Exactly one table record is expected; a second one raises ClientException.
                next = dtmetdt.Read();
                if (next) // Should have only read 1 dtmetdt
                    throw new ClientException(2, JCMsg.jcMSG017, null);

                // At marshal level 4, only the table record is consumed. marshalLevel is refreshed
                // from the reader, and no field records are read and the indicator is not changed.
                if (marshalLevel == 4)
                {
                    marshalLevel = dtmetdt.MarshalLevel;
                    return;
                }
                // Bit 2 of dataTableFlags becomes the boolean argument. For example, flags 6 gives
                // true and 5 gives false. On version 9, flags stay 0 and the argument is false.
                DataTableMetaData metaData = new DataTableMetaData(
                    ext_flag, numFields, ind.StrongTypeName,
                    ((dataTableFlags & 2) == 2),
                    xmlName,
                    internalName,
                    availCols,
                    dataTableFlags,
                    validInfo,
                    validExprLength,
                    validRule,
                    validMessage,
                    xml_node_name,
                    serializeName
                );

                O4GLDataTable fieldInfo = null;

                if (serverMajorVersion > 9)
                {
                    fieldInfo = new O4GLDataTable(FieldParamMetaSchema.metaDataV2, new StreamReader(stream), session);
                    // Reads exactly numFields records and numbers the fields from 1. The result of
                    // Read is not checked, so the count must match what follows in the stream.
                    for (int j = 1; j <= numFields; j++)
                    {
                        //This should not throw EOF since the server is expected to send the correct number of records
                        fieldInfo.Read();

                        int ext_field_flag = fieldInfo.GetInt32(1);
                        int FieldType = fieldInfo.GetInt32(2);
                        String colName = fieldInfo.GetString(3);
                        int colExtent = fieldInfo.GetInt32(4);
                        int internalSize = fieldInfo.GetInt32(5);
                        int decimals = fieldInfo.GetInt32(6);
                        String fieldLabel = fieldInfo.GetString(7);
                        String fieldDesc = fieldInfo.GetString(8);
                        // JDBC expects xml node types to be in the range of 0 to 3
                        int xmlNodeType = fieldInfo.GetInt32(9);
                        // Node types outside 0 to 3, such as -1 or 4, are rejected with
                        // Open4GLException.
                        if (xmlNodeType < 0 || xmlNodeType > 3)
                        {
                            throw new Open4GLException("Received invalid XMLMapping for output param. Must be between 0-3");
                        }
                        String xmlNodeName = fieldInfo.GetString(10);
                        String beforeTableName = fieldInfo.GetString(11);
                        metaData.setFieldDesc(j, colName, FieldType, ext_field_flag,
                         internalSize, decimals,
                         colExtent, fieldLabel, fieldDesc, xmlNodeType, xmlNodeName, beforeTableName);
                    }
                }
                else
                {
                    // Version 9 field records carry only the flag, the type and the name.
                    fieldInfo = new O4GLDataTable(FieldParamMetaSchema.metaData, new StreamReader(stream), session);
                    for (int j = 1; j <= numFields; j++)
                    {
                        //This should not throw EOF since the server is expected to send the correct number of records
                        fieldInfo.Read();

                        int ext_field_flag = fieldInfo.GetInt32(1);
                        int FieldType = fieldInfo.GetInt32(2);
                        String colName = fieldInfo.GetString(3);
                        metaData.setFieldDesc(j, colName, FieldType, ext_field_flag);
                    }
                }

                // Metadata already on the indicator is checked against the new schema before being
                // replaced.
                if (ind.GetMetaData() != null)
                    DataTableMetaData.validate(ind.ParamNum, (DataTableMetaData)ind.GetMetaData(), metaData, procedureName);

                ind.SetMetaData(metaData);

                // Read off the last record which contains marshal-level
                fieldInfo.Read();
                // One further Read reaches the record that carries the marshal level, which is
                // passed back through the ref parameter.
                marshalLevel = fieldInfo.MarshalLevel;
            }
            catch (ProDataException e)
            {
                // ProDataException is converted and rethrown.
                throw ExceptionConverter.convertFromProDataException(e);
            }
        }

        /// <summary>
        /// Consumes, in order: one dataset record, the relation records when NumRelations &gt; 0,
        /// then TableCount table schemas through ReadDataTableMetaData. All of them share and
        /// update marshalLevel.
        /// </summary>
        internal void ReadDataSetMetaData(Stream stream, MetaDataIndicator ind, int serverMajorVersion, ref int marshalLevel)
        {

            try
            {
                DataSetMetaData oldMeta = (DataSetMetaData)ind.GetMetaData();
                O4GLDataTable metaInfo = null;
                // Always use v2 to read inital metadata
                metaInfo = new O4GLDataTable(TableParamMetaSchema.dsMetaData, new StreamReader(stream), session);
                bool next = metaInfo.Read();
                if (!next)
                {
                    ind.SetMetaData(null);
                    return;
                }
                DataSetMetaData datasetMeta = new DataSetMetaData(1);
                datasetMeta.CodePage = metaInfo.GetString(1);
                datasetMeta.DataSetName = metaInfo.GetString(2);
                datasetMeta.ParmNum = metaInfo.GetInt32(3);
                datasetMeta.InOut = metaInfo.GetInt32(4);
                // An InOut of 0 falls back to the value of the previous metadata, when there is
                // one.
                if ((datasetMeta.InOut == 0) && (oldMeta != null))
                    datasetMeta.InOut = oldMeta.InOut;
                datasetMeta.TableCount = metaInfo.GetInt32(5);
                datasetMeta.NumRelations = metaInfo.GetInt32(6);
                datasetMeta.Flags = metaInfo.GetInt32(7);
                datasetMeta.XMLNamespace = metaInfo.GetString(8);
                datasetMeta.XMLPrefix = metaInfo.GetString(9);
                datasetMeta.ExtendedProperties = metaInfo.GetString(10);
                datasetMeta.StrongTypeName = ind.StrongTypeName;

                next = metaInfo.Read();

                // A second dataset record raises ClientException.
                if (next) // Should have only read 1 dstmetdt
                    throw new ClientException(2, JCMsg.jcMSG017, null);

                // Last record contains marshalLevel
                marshalLevel = metaInfo.MarshalLevel;

                if (datasetMeta.NumRelations > 0)
                {
                    datasetMeta.drmd = new DataRelationMetaData[datasetMeta.NumRelations];
                    O4GLDataTable relationInfo = null;
                    // Always use v2 to read relationInfo
                    relationInfo = new O4GLDataTable(TableParamMetaSchema.dsRelationData, new StreamReader(stream), session);

                    // One Read happens before the loop and one after each relation. For
                    // NumRelations 2 that is Read, fill 0, Read, fill 1, Read, after which the
                    // marshal level is taken.
                    next = relationInfo.Read();

                    for (int i = 0; i < datasetMeta.NumRelations; i++)
                    {
                        DataRelationMetaData relationMeta = new DataRelationMetaData();

                        relationMeta.ChildIx = relationInfo.GetInt32(1);
                        relationMeta.ParentIx = relationInfo.GetInt32(2);
                        relationMeta.Flag = relationInfo.GetInt32(3);
                        relationMeta.NumPairs = relationInfo.GetInt32(4);
                        relationMeta.PairsList = relationInfo.GetString(5);
                        relationMeta.Linkname = relationInfo.GetString(6);
                        relationMeta.ExtendedProperties = relationInfo.GetString(7);

                        datasetMeta.drmd[i] = relationMeta;

                        next = relationInfo.Read();

                        // Last record contains marshalLevel
                        if (i == (datasetMeta.NumRelations - 1))
                            marshalLevel = relationInfo.MarshalLevel;

                    }
                }

                // Each table reuses, by position, the old strong type name and metadata when the
                // old dataset has at least i + 1 tables; otherwise both are null. The parameter
                // number and InOut come from the dataset indicator.
                datasetMeta.dtmdi = new DataTableMetaDataIndicator[datasetMeta.TableCount];
                for (int i = 0; i < datasetMeta.TableCount; i++)
                {
                    String typeName = null;
                    DataTableMetaData oldTableMetaData = null;
                    if (oldMeta != null)
                    {
                        if (oldMeta.dtmdi.Length > i)
                        {
                            DataTableMetaDataIndicator oldTableMeta = oldMeta.dtmdi[i];
                            typeName = oldTableMeta.StrongTypeName;
                            oldTableMetaData = (DataTableMetaData)oldTableMeta.GetMetaData();
                        }
                    }
                    datasetMeta.dtmdi[i] = new DataTableMetaDataIndicator(oldTableMetaData, ind.ParamNum, ind.InOut, typeName);
                    // Tables are read one after another from the same stream, each picking up the
                    // marshalLevel left by the previous read.
                    ReadDataTableMetaData(stream, datasetMeta.dtmdi[i], serverMajorVersion, ref marshalLevel);
                }
                // A dataset with no tables is stored as null, and validate then compares any old
                // metadata against null.
                if (datasetMeta.TableCount == 0)
                    datasetMeta = null;

                if (oldMeta != null)
                    DataSetMetaData.validate(ind.ParamNum, oldMeta, datasetMeta, procedureName);
                ind.SetMetaData(datasetMeta);
            }
            catch (ProDataException e)
            {
                // ProDataException is converted and rethrown, as for tables.
                throw ExceptionConverter.convertFromProDataException(e);
            }
        }
    }
}
