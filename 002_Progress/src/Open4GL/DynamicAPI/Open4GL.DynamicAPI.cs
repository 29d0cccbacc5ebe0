/*
 * Moves OpenEdge parameter data between .NET objects and the request and response streams.
 * LongChar values go out as raw UTF-8 bytes, and Memptr values go out and back as raw byte arrays,
 * with no length prefix, so the reader must already know how many bytes to take. MetaDataIndicator
 * pairs each table or DataSet schema with its parameter number, mode, type code and strong type
 * name. MetaSchema keeps these indicators in the order they were added, builds them from a
 * ParameterSet, checks them against a reference, and fills in missing input schemas. The
 * positional methods assume one indicator for each table or DataSet parameter, in parameter order.
 * O4GLDataSet wraps an output DataSet: it reads rows through a StreamReader, fills its tables from
 * per-table O4GLDataTable objects, and closes itself once the rows run out.
 */
namespace Progress.Open4GL.DynamicAPI
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Reflection;
    using System.Text;
    using Progress.Message;
    using Progress.Open4GL;
    using Progress.Open4GL.Exceptions;

    /// <summary>
    /// Utility class for sending and receiving LongChar
    /// parameters as streams. 
    /// </summary>
    public class LongCharParamStream
    {
        /// <summary>
        /// Sends each non-null string as UTF-8 bytes: every element of an extent array, or the
        /// single value. Null strings and null arrays write nothing, so no placeholder bytes reach
        /// the stream for them. After sending in mode 4, the parameter value is cleared. Whenever
        /// it returns, the result is 1.
        /// </summary>
        public static int sendLongCharParam(ParameterSet parms, int iP, System.IO.Stream inputParmStream)
        {
            string myLongChar;
            string[] myLongCharArray;
            int mode = parms.getMode(iP);
            int numSent = 1;

            try
            {
                // Stays 0 when the array is null, so the loop below runs no times and nothing is
                // written.
                int extent = 0;

                // Extent parameters hold a string array and plain parameters hold a single string;
                // a value of any other shape fails the cast with InvalidCastException, which the
                // IOException handler does not catch.
                if (parms.getIsExtent(iP))
                {
                    myLongCharArray = (String[])parms.getValue(iP);
                    if (myLongCharArray != null)
                        extent = myLongCharArray.Length;
                    for (int i = 0; i < extent; i++)
                    {
                        myLongChar = myLongCharArray[i];
                        if (myLongChar != null)
                            sendLongChar(myLongChar, inputParmStream);
                    }
                }
                else
                {
                    myLongChar = (String)parms.getValue(iP);
                    if (myLongChar != null)
                        sendLongChar(myLongChar, inputParmStream);
                }

                // The clear happens only after all bytes are written; for an extent parameter the
                // whole array reference is replaced by null, not just its elements.
                if (mode == 4)
                    parms.setValue(iP, null);
            }
            catch (System.IO.IOException e)
            {
                // If the converter returns instead of throwing, the method still returns 1.
                ExceptionConverter.convertIOException(e);
            }

            return numSent;
        }

        /// <summary>
        /// Encodes the whole string and writes it one byte at a time, with no length or terminator.
        /// For example, "aé" becomes the three bytes 0x61, 0xC3, 0xA9. Encoding failures are
        /// wrapped in an Open4GLError with code 66.
        /// </summary>
        public static void sendLongChar(string myLongChar, System.IO.Stream inputParmStream)
        {
            byte[] bytes;

            try
            {
                // Callers in this file pass only non-null strings; GetBytes throws
                // ArgumentNullException for null, which the catch would wrap into the
                // Open4GLError.
                bytes = System.Text.Encoding.UTF8.GetBytes(myLongChar);
            }
            catch (Exception e)
            {
                throw new Progress.Open4GL.Exceptions.Open4GLError(
                    66L, null, e);
            }
            if (bytes == null)
                return;

            // Each byte is a separate WriteByte call, so a buffered stream is cheaper here than a
            // raw one.
            for (int i = 0; i < bytes.Length; i++)
                inputParmStream.WriteByte(bytes[i]);
        }

        /// <summary>
        /// Method to handle receiving LongChar parameters
        /// </summary>
        /// <param name="parms">ParameterSet for the procedure</param>
        /// <param name="iP">Index of the parameter to receive</param>
        /// <param name="outputParmStream">Stream that we received
        /// output parameter data from</param>
        /// <returns>int value indicating the number of 
        /// parameters received</returns>
        public static int recvLongCharParam(ParameterSet parms,
                int iP, System.IO.Stream outputParmStream)
        {
            // The value already in the parameter is a sample: its character count decides how many
            // bytes recvLongChar reads, and the decoded result then replaces it.
            string myLongChar;
            string[] myLongCharArray;
            int numSent = 1;

            try
            {
                if (parms.getIsExtent(iP))
                {
                    myLongCharArray = (String[])parms.getValue(iP);
                    // Decoded strings are assigned into the array that getValue returned, and no
                    // setValue follows; a null array or null element consumes no bytes from the
                    // stream.
                    if (myLongCharArray != null)
                        for (int i = 0, extent = myLongCharArray.Length; i < extent; i++)
                        {
                            myLongChar = myLongCharArray[i];
                            if (myLongChar != null)
                                myLongCharArray[i] =
                                    recvLongChar(myLongChar, outputParmStream);
                        }
                }
                else
                {
                    myLongChar = (String)parms.getValue(iP);
                    if (myLongChar != null)
                    {
                        String value =
                            recvLongChar(myLongChar, outputParmStream);
                        // A single value is written back through setValue, because the string
                        // itself cannot be changed in place.
                        parms.setValue(iP, value);
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // As with sending, if the converter returns instead of throwing, 1 is still
                // returned.
                ExceptionConverter.convertIOException(e);
            }

            return numSent;
        }

        /// <summary>
        /// Receives a single LongChar parmeter
        /// </summary>
        /// <param name="myLongChar">Sample LongChar that was passed in to
        /// indicate the length of data to read</param>
        /// <param name="outputParmStream">Stream from which to receive
        /// LongChar data</param>
        private static string recvLongChar(string myLongChar,
                System.IO.Stream outputParmStream)
        {
            byte[] bytes;
            // Remains null only on the empty-sample path; otherwise the decoder's result is
            // returned.
            string retString = null;

            // An empty sample reads no bytes and yields null, not an empty string.
            if (myLongChar.Length == 0)
                return null;

            // The sample's character count is used directly as the byte count. For example, sample
            // "abcd" reads 4 bytes; if these are 0x61 0x62 0xC3 0xA9, the decoded result is "abé",
            // which is 3 characters.
            bytes = new byte[myLongChar.Length];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)outputParmStream.ReadByte();

            try
            {
                // Encoding.UTF8 replaces malformed sequences with U+FFFD instead of throwing, so
                // the catch only sees other failures, such as bad arguments.
                retString =
                    new string(System.Text.Encoding.UTF8.GetChars(bytes, 0,
                                  myLongChar.Length));

            }
            catch (Exception e)
            {
                throw new Progress.Open4GL.Exceptions.Open4GLError(
                    66L, null, e);
            }
            return retString;
        }
    }

    /// <summary>
    /// Utility class for sending and receiving Memptr
    /// parameters as streams.
    /// </summary>
    public class MemptrParamStream
    {
        /// <summary>
        /// Method to handle sending Memptr parameters
        /// </summary>
        /// <param name="parms">Array of Memptr parameters to send</param>
        /// <param name="iP">Index into parms for Memptr to be sent</param>
        /// <param name="inputParmStream">Stream to which we will
        /// send input parameter values</param>
        /// <returns>int value indicating the number of 
        /// parameters sent</returns>
        public static int sendMemptrParam(ParameterSet parms, int iP,
                                          System.IO.Stream inputParmStream)
        {
            // Same walk as sendLongCharParam, except that the mode is passed down, so each Memptr
            // releases its own buffer after it is written.
            Memptr myMemptr;
            Memptr[] myMemptrArray;
            int mode = parms.getMode(iP);
            int numSent = 1;

            try
            {
                if (parms.getIsExtent(iP))
                {
                    // Stays 0 for a null array, so a null extent sends nothing.
                    int extent = 0;
                    myMemptrArray = (Memptr[])parms.getValue(iP);
                    if (myMemptrArray != null)
                        extent = myMemptrArray.Length;
                    for (int i = 0; i < extent; i++)
                    {
                        myMemptr = myMemptrArray[i];
                        if (myMemptr != null)
                            sendMemptr(myMemptr, inputParmStream, mode);
                    }
                }
                else
                {
                    myMemptr = (Memptr)parms.getValue(iP);
                    if (myMemptr != null)
                        sendMemptr(myMemptr, inputParmStream, mode);
                }
            }
            catch (System.IO.IOException e)
            {
                ExceptionConverter.convertIOException(e);
            }
            // Returns 1 whenever it returns, whatever the extent.
            return numSent;
        }

        /// <summary>
        /// Writes the bytes exactly as held, one WriteByte per byte. When the buffer is null,
        /// nothing is written and the mode 4 release below is skipped as well.
        /// </summary>
        public static void sendMemptr(Memptr myMemptr,
                                      System.IO.Stream inputParmStream, int iomode)
        {
            byte[] bytes = myMemptr.Bytes;
            if (bytes == null)
                return;

            for (int i = 0; i < bytes.Length; i++)
                inputParmStream.WriteByte(bytes[i]);

            // In mode 4 the Memptr's content is dropped through putBytes(null) only after every
            // byte has gone to the stream.
            if (iomode == 4)
            {
                myMemptr.putBytes(null);
                bytes = null;
            }
        }

        /// <summary>
        /// Method to handle receiving Memptr parameters
        /// </summary>
        /// <param name="parms">ParameterSet for the procedure</param>
        /// <param name="iP">Index of the parameter to receive</param>
        /// <param name="outputParmStream">Stream that we received
        /// output parameter data from</param>
        /// <returns>int value indicating the number of 
        /// parameters received</returns>
        public static int recvMemptrParam(ParameterSet parms,
                int iP, System.IO.Stream outputParmStream)
        {
            // Reading reuses each existing Memptr: the size of its current buffer decides how many
            // bytes are taken from the stream.
            Memptr myMemptr;
            Memptr[] myMemptrArray;
            int numSent = 1;

            try
            {
                if (parms.getIsExtent(iP))
                {
                    myMemptrArray = (Memptr[])parms.getValue(iP);
                    // Null arrays and null elements are skipped and consume no stream bytes, so
                    // the sender and receiver must agree on which elements are null.
                    if (myMemptrArray != null)
                        for (int i = 0, extent = myMemptrArray.Length; i < extent; i++)
                        {
                            myMemptr = myMemptrArray[i];
                            if (myMemptr != null)
                                recvMemptr(myMemptr, outputParmStream);
                        }
                }
                else
                {
                    myMemptr = (Memptr)parms.getValue(iP);
                    if (myMemptr != null)
                        recvMemptr(myMemptr, outputParmStream);
                }
            }
            catch (System.IO.IOException e)
            {
                ExceptionConverter.convertIOException(e);
            }

            return numSent;
        }

        /// <summary>
        /// Overwrites the array returned by Bytes with exactly its own length in bytes. For
        /// example, a 16-byte buffer consumes 16 stream bytes. A null buffer reads nothing.
        /// </summary>
        public static void recvMemptr(Memptr myMemptr, System.IO.Stream outputParmStream)
        {
            byte[] bytes = myMemptr.Bytes;
            if (bytes == null)
                return;

            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)outputParmStream.ReadByte();
        }
    }

    /// <summary>
    ///  Used to pass a table to a 4GL stored procedure as an input or
    ///  input-output parameter.  This is the base class for
    ///  DataTableMetaData and DataSetMetaData.
    /// </summary>
    public class MetaDataBase : DataTableBase
    {
        /// <summary>
        /// Holds the type code fixed at construction; TypeCode exposes it read-only.
        /// </summary>
        protected int m_type;

        public int TypeCode
        {
            get { return m_type; }
        }

        public MetaDataBase(int type)
        {
            m_type = type;
        }
    }

    /// <summary>
    ///  Base class for work in tracking DataTables or DataSets.
    /// </summary>
    public class MetaDataIndicator
    {
        public virtual int ParamNum
        {
            get { return m_paramNum; }
            set { m_paramNum = value; }
        }

        public virtual int InOut
        {
            get { return m_inOut; }
            set { m_inOut = value; }
        }

        public virtual int TypeCode
        {
            get { return m_typeCode; }
        }

        public virtual string StrongTypeName
        {
            get { return m_strongTypeName; }
        }

        public void SetMetaData(MetaDataBase md)
        {
            m_metaData = md;
        }

        public MetaDataBase GetMetaData()
        {
            return m_metaData;
        }

        /// <summary>
        /// Mode 3 is normalized to 4 before it is stored, the same mapping that MetaSchema applies
        /// before it compares modes, so either value matches an indicator built from the other.
        /// </summary>
        public MetaDataIndicator(MetaDataBase metaData, int paramNum,
                                 int inOut, int typeCode, string strongTypeName)
        {
            if (inOut == 3)
                inOut = 4;
            m_metaData = metaData;
            m_paramNum = paramNum;
            m_inOut = inOut;
            m_typeCode = typeCode;
            m_strongTypeName = strongTypeName;
        }

        /// <summary>
        /// Prints one header line with the mode text and parameter number; indicators without
        /// metadata print nothing.
        /// </summary>
        public virtual void print(Tracer tracer)
        {
            if (m_metaData != null)
            {
                tracer.print("\n    Schema of " + ParameterSet.inOutString(InOut) +
                             " DataTable,   Parameter " + ParamNum);
            }
        }

        /// <summary>
        /// Replaceable through SetMetaData; MetaSchema.ensureMetaData relies on this to fill in or
        /// clear schemas after the indicator is built.
        /// </summary>
        protected MetaDataBase m_metaData;
        protected int m_paramNum;
        protected int m_inOut;
        protected int m_typeCode;
        protected string m_strongTypeName;
    }

    /// <summary>
    /// Contains all of the schemas for a particular request.  Supports all
    /// operations required for sending a request and retrieving
    /// a response.
    /// </summary>
    public class MetaSchema
    {
        /// <summary>
        /// Holds MetaDataIndicator objects in the order they were added; the positional methods
        /// below index it by how many table or DataSet parameters they have passed so far.
        /// </summary>
        private ArrayList schemas;
        /// <summary>
        /// Incremented by every add method, so it always equals schemas.Count.
        /// </summary>
        private int numElements;

        internal ArrayList Schemas
        {
            get { return schemas; }
        }

        internal int SchemaCount
        {
            get { return numElements; }
        }

        public MetaSchema()
        {
            schemas = new ArrayList();
            numElements = 0;
        }

        /// <summary>
        /// Adds a table schema to the list of meta data for this 
        /// request packet.
        /// </summary>
        /// <param name="schema">The table schema we're adding</param>
        /// <param name="paramNum">The parameter number associated with 
        /// this schema</param>
        /// <param name="inOut">IO_PROHANDLE if handle is getting
        /// passed as a handle; otherwise the mode of the DataTable</param>
        public virtual void addDataTableSchema(DataTableMetaData schema,
                                               int paramNum, int inOut)
        {
            // A null schema still gets an indicator, with null metadata and no strong name, so the
            // positions in the list stay aligned with the parameters.
            string strongTypeName = null;

            if (schema != null)
            {
                strongTypeName = schema.StrongTypeName;
            }

            // The raw mode is passed through; the indicator constructor maps 3 to 4.
            schemas.Add(new DataTableMetaDataIndicator(schema, paramNum,
                                                       inOut, strongTypeName));
            numElements++;
        }

        public virtual void addDataSetSchema(DataSetMetaData schema,
                                             int numParam, int inOut)
        {
            string strongTypeName = null;

            if (schema != null)
            {
                strongTypeName = schema.StrongTypeName;
            }
            schemas.Add(new DataSetMetaDataIndicator(schema, numParam, inOut,
                                                     strongTypeName));
            numElements++;
        }

        /// <summary>
        /// Does a linear search by parameter number and returns the first match. It returns null
        /// when there is no match or when an entry is not a MetaDataIndicator, because the cast
        /// failure is caught.
        /// </summary>
        internal MetaDataIndicator getSchemaIndicator(int numParam)
        {
            if (schemas == null)
                return null;
            try
            {
                for (int i = 0; i < schemas.Count; i++)
                {
                    MetaDataIndicator dti = (MetaDataIndicator)schemas[i];
                    if (numParam == dti.ParamNum)
                        return dti;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Builds a schema for every parameter whose type code is one of the two DataSet codes or
        /// the two DataTable codes, numbering parameters from 1. When the value is null but a
        /// strong type name is given, it instantiates that type to derive the schema. It returns
        /// null when no such parameter exists.
        /// </summary>
        public static MetaSchema getMetaSchema(ParameterSet paramSet)
        {
            if (paramSet == null)
                return null;

            MetaSchema result = null;
            for (int i = 1; i <= paramSet.NumParams; i++)
            {
                object parameterObject = paramSet.getParameter(i);
                int pType = paramSet.getProType(i);
                int parameterInOut = paramSet.getParameterInOut(i);
                // The normalized mode goes into the metadata builders; the raw mode goes to the
                // add methods, where the indicator constructor normalizes it again.
                int searchinout = parameterInOut;
                if (searchinout == 3)
                    searchinout = 4;
                if (pType == 36 ||
                        pType == 37)
                {
                    // A null value with no strong type name reaches getDataSetMetaData as null;
                    // what that yields depends on that method.
                    DataSet dataSet = (DataSet)parameterObject;
                    string strongTypeName = paramSet.getStrongTypeName(i);
                    if (dataSet == null)
                    {
                        if (strongTypeName != null && strongTypeName.Length > 0)
                        {
                            //  Get the type of the strongly typed DataSet and create one from it.
                            Type type = null;
                            // Every assembly loaded in the domain is searched, and the first one
                            // that knows the full name wins. Assembly.GetType(string) returns null
                            // rather than throwing when the type is absent.
                            Assembly[] assemblys =
                                AppDomain.CurrentDomain.GetAssemblies();
                            foreach (Assembly assembly in assemblys)
                            {
                                type = assembly.GetType(strongTypeName);
                                if (type != null)
                                {
                                    break;
                                }
                            }
                            if (type == null)
                            {
                                String msg =
                                    "Can not find type: " + strongTypeName;
                                throw new Open4GLException(
                                    JCMsg.jcMSG038, new object[] { msg }, true);
                            }
                            else
                            {
                                // Requires a public parameterless constructor; otherwise Activator
                                // throws MissingMethodException.
                                dataSet = (DataSet)Activator.CreateInstance(type);
                            }
                        }
                    }

                    DataSetMetaData dsmd =
                        DataSetMetaData.getDataSetMetaData(dataSet, i,
                                                           searchinout,
                                                           strongTypeName);
                    // Created lazily so that a parameter set without tables or DataSets yields
                    // null rather than an empty schema.
                    if (result == null)
                        result = new MetaSchema();
                    result.addDataSetSchema(dsmd, i, parameterInOut);
                }
                else if (pType == 15 ||
                             pType == 17)
                {
                    // Mirrors the DataSet branch: a strongly typed table is instantiated from its
                    // name when no value is supplied.
                    DataTable dataTable = (DataTable)parameterObject;
                    string strongTypeName =
                        paramSet.getStrongTypeName(i);
                    if (dataTable == null)
                    {
                        if (strongTypeName != null && strongTypeName.Length > 0)
                        {
                            //  Get the type of the strongly typed DataTable and create one from it.
                            Type type = null;
                            Assembly[] assemblys =
                                AppDomain.CurrentDomain.GetAssemblies();
                            foreach (Assembly assembly in assemblys)
                            {
                                type = assembly.GetType(strongTypeName);
                                if (type != null)
                                {
                                    break;
                                }
                            }
                            if (type == null)
                            {
                                String msg =
                                    "Can not find type: " + strongTypeName;
                                throw new Open4GLException(
                                    JCMsg.jcMSG038, new object[] { msg }, true);
                            }
                            else
                            {
                                dataTable =
                                    (DataTable)Activator.CreateInstance(type);
                            }
                        }
                    }

                    DataTableMetaData dtmd =
                        DataTableMetaData.getDataTableMetaData
                            (dataTable, i, searchinout, strongTypeName);
                    if (result == null)
                        result = new MetaSchema();
                    result.addDataTableSchema(dtmd, i, parameterInOut);
                }
            }
            return result;
        }

        /// <summary>
        /// Compares the schema of each value supplied for type code 36 (DataSet) or 15 (DataTable)
        /// against the reference indicator with the same parameter number, and throws on the first
        /// difference. A missing parameter set or reference passes at once. A null parameter value
        /// ends the whole check with true.
        /// </summary>
        public static bool validate(ParameterSet paramSet,
                                    MetaSchema referenceMetaSchema,
                                    string procedureName)
        {
            if (paramSet == null)
                return true;
            if (referenceMetaSchema == null)
                return true;

            for (int i = 1; i <= paramSet.NumParams; i++)
            {
                object parameterObject = paramSet.getParameter(i);
                int pType = paramSet.getProType(i);
                int parameterInOut = paramSet.getParameterInOut(i);
                string strongTypeName =
                    paramSet.getStrongTypeName(i);
                // Normalized so that modes 3 and 4 compare equal to the indicator's stored mode,
                // which was normalized the same way.
                int searchinout = parameterInOut;
                if (searchinout == 3)
                    searchinout = 4;

                if (pType == 36)
                {
                    DataSet dataSet = (DataSet)parameterObject;
                    if (dataSet == null)
                        return true;

                    DataSetMetaData dsmd =
                        DataSetMetaData.getDataSetMetaData
                            (dataSet, i, searchinout, strongTypeName);

                    MetaDataIndicator mdi =
                        referenceMetaSchema.getSchemaIndicator(i);
                    // Requires an indicator with type code 1 whose runtime class is exactly
                    // DataSetMetaDataIndicator; a subclass fails this exact type comparison.
                    if (!(mdi != null
                          && mdi.TypeCode == 1
                          && mdi.GetType() == typeof(DataSetMetaDataIndicator)))
                    {
                        string msg =
                            "Invalid MetaData for parameter number " + i;
                        throw new MetaDataException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    if (mdi.ParamNum != i)
                    {
                        string msg = "Mismatch parameter number. ParameterSet="
                                     + i + " MetaData=" + mdi.ParamNum;
                        throw new MetaDataException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    if (mdi.InOut != searchinout)
                    {
                        string msg =
                            "Mismatch In/Out mode for parameter number "
                            + i + ". ParameterSet=" + searchinout + " MetaData="
                            + mdi.InOut;
                        throw new MetaDataException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    // A strong name mismatch raises SchemaValidationException, whereas the
                    // structural checks above raise MetaDataException, so callers can tell the two
                    // apart.
                    if (!SupportClass.validateStrongName(
                            paramSet.getStrongTypeName(i), mdi.StrongTypeName))
                    {
                        string msg =
                            "Strong type name mismatch for parameter " + i;
                        throw new SchemaValidationException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    // The cast is safe because the exact-type check above has already passed.
                    DataSetMetaDataIndicator
                        dsmdi = (DataSetMetaDataIndicator)mdi;
                    DataSetMetaData
                        referenceDsmd = (DataSetMetaData)dsmdi.GetMetaData();

                    // Throws an exception if these two do not match up
                    DataSetMetaData.validate
                        (i, dsmd, referenceDsmd, procedureName);
                }
                else if (pType == 15)
                {
                    DataTable dataTable = (DataTable)parameterObject;
                    if (dataTable == null)
                        return true;

                    DataTableMetaData
                        dtmd =
                            DataTableMetaData.getDataTableMetaData(dataTable,
                                 i, searchinout, strongTypeName);

                    MetaDataIndicator mdi =
                        referenceMetaSchema.getSchemaIndicator(i);

                    // For tables the indicator must carry type code 0 and be exactly
                    // DataTableMetaDataIndicator.
                    if (!(mdi != null
                          && mdi.TypeCode == 0
                          && mdi.GetType() == typeof(DataTableMetaDataIndicator)))
                    {
                        string msg =
                            "Invalid MetaData for parameter number " + i;
                        throw new MetaDataException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    if (mdi.ParamNum != i)
                    {
                        string msg = "Mismatch parameter number. ParameterSet="
                                     + i + " MetaData=" + mdi.ParamNum;
                        throw new MetaDataException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    if (mdi.InOut != searchinout)
                    {
                        string msg =
                            "Mismatch In/Out mode for parameter number "
                            + i + ". ParameterSet=" + searchinout + " MetaData="
                            + mdi.InOut;
                        throw new MetaDataException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    if (!SupportClass.validateStrongName(
                            paramSet.getStrongTypeName(i), mdi.StrongTypeName))
                    {
                        string msg =
                            "Strong type name mismatch for parameter " + i;
                        throw new SchemaValidationException(
                            JCMsg.jcMSG038, new object[] { msg });
                    }
                    DataTableMetaDataIndicator
                        dtmdi = (DataTableMetaDataIndicator)mdi;
                    DataTableMetaData
                        referenceDtmd = (DataTableMetaData)dtmdi.GetMetaData();

                    // Throws an exception if these two do not match up
                    DataTableMetaData.validate(i, dtmd, referenceDtmd,
                                               procedureName);
                }
            }

            return true;
        }

        /// <summary>
        /// Requires an indicator for numParam whose metadata is a DataTableMetaData; otherwise the
        /// dereference or the cast throws.
        /// </summary>
        public virtual DataTableMetaData getSchema(int numParam)
        {
            return (DataTableMetaData)getSchemaIndicator(numParam).GetMetaData();
        }

        /// <summary>
        /// Appends without building an indicator, keeping numElements in step with the list.
        /// </summary>
        internal void addDataTableSchema(DataTableMetaDataIndicator i)
        {
            schemas.Add(i);
            numElements++;
        }

        /// <summary>
        /// Verifies that there are enough schemas available for the
        /// number of parameters, and that the in-out mode of each is
        /// properly set.
        /// </summary>
        internal bool validateParameters(ParameterSet parms)
        {
            // Walks table and DataSet parameters in order and pairs each one with the next schema.
            // For example, with parameters 1 (integer), 2 (table) and 3 (DataSet), schemas[0] is
            // checked against 2 and schemas[1] against 3, and exactly two schemas must exist.
            int schemaIdx = 0;
            for (int i = 1, numParams = parms.NumParams; i <= numParams; i++)
            {
                if (parms.isDataTable(i) || parms.isDataSet(i))
                {
                    if (schemaIdx >= numElements)
                        return false;
                    MetaDataIndicator dti = (MetaDataIndicator)schemas[schemaIdx];

                    // Compares getMode directly with the indicator's normalized InOut, so a
                    // parameter reporting mode 3 fails here against an indicator built from mode
                    // 3.
                    if (parms.getMode(i) != dti.InOut)
                        return false;
                    schemaIdx++;
                }
            }

            // Leftover schemas mean the list does not match the parameters, so this check fails
            // too.
            if (numElements > schemaIdx)
                return false;

            return true;
        }

        internal void print(ParameterSet parms, Tracer tracer)
        {
            // Uses the same positional pairing as validateParameters; if the entry at a position
            // is not the indicator class matching the parameter's kind, the cast throws.
            int schemaIdx = 0;
            for (int i = 1, numParams = parms.NumParams; i <= numParams; i++)
            {
                if (parms.isDataSet(i))
                {
                    DataSetMetaDataIndicator dsmdi =
                        (DataSetMetaDataIndicator)schemas[schemaIdx];
                    dsmdi.print(tracer);
                    schemaIdx++;
                }
                else if (parms.isDataTable(i))
                {
                    DataTableMetaDataIndicator dtmdi =
                        (DataTableMetaDataIndicator)schemas[schemaIdx];
                    dtmdi.print(tracer);
                    schemaIdx++;
                }
            }
            tracer.print("");
        }

        /// <summary>
        /// This method ensures that we dynamically construct a
        /// schema object for input DataTables and DataSets.
        /// This is necessary in cases where
        /// the user fails to provide this required information.
        /// If they've provided what we need, we do nothing with it.
        /// </summary>
        /// <param name="parms">ParameterSet containing the parameters
        /// for the procedure.</param>
        internal void ensureMetaData(ParameterSet parms)
        {
            // Advanced exactly once for each table or DataSet parameter, matching the order used
            // by validateParameters and print.
            int schemaIdx = 0;
            DataTableMetaData dtmd;
            DataSetMetaData dsmd;
            for (int i = 1, numParams = parms.NumParams; i <= numParams; i++)
            {
                if (parms.isDataTable(i))
                {
                    // Only input parameters with type code 17 get a schema derived here;
                    // output-only ones have theirs cleared below, and other table codes keep
                    // whatever they carry.
                    if (parms.getProType(i) == 17
                            && parms.isInput(i))
                    {
                        DataTableMetaDataIndicator dtmdi =
                            (DataTableMetaDataIndicator)schemas[schemaIdx];
                        DataTableMetaData impdmd =
                            (DataTableMetaData)dtmdi.GetMetaData();
                        // A schema with at least one field is kept as given. Because the continue
                        // skips the shared increment at the bottom, the index is advanced here
                        // first.
                        if (impdmd != null && impdmd.FieldCount > 0)
                        {
                            schemaIdx++;
                            continue;
                        }

                        DataTable dt = (DataTable)parms.getValue(i);
                        // A null table leaves the indicator unchanged, so empty or missing
                        // metadata is still sent for it.
                        if (dt != null)
                        {
                            dtmd = DataTableMetaData.getDataTableMetaData(
                                dt, i,
                                parms.getParameterInOut(i),
                                null);

                            // Derivation yielding null is treated as fatal and raises jcMSG140.
                            if (dtmd == null)
                                throw new Open4GLException(JCMsg.jcMSG140,
                                                           null, true);
                            dtmdi.SetMetaData = dtmd;
                        }
                    }
                    else if (parms.getProType(i) == 17
                                 && parms.isOutputOnly(i))
                    {
                        DataTableMetaDataIndicator
                            dtmdi = (DataTableMetaDataIndicator)schemas[schemaIdx];
                        // Output-only tables carry no schema from this side, so any schema given
                        // for them is dropped.
                        dtmdi.SetMetaData = null;
                    }
                    schemaIdx++;
                }
                if (parms.isDataSet(i))
                {
                    if (parms.getProType(i) == 37
                            && parms.isInput(i))
                    {
                        DataSetMetaDataIndicator dsmdi =
                            (DataSetMetaDataIndicator)schemas[schemaIdx];
                        DataSetMetaData impdmd =
                            (DataSetMetaData)dsmdi.GetMetaData();
                        // For DataSets the keep test is having at least one table, instead of at
                        // least one field.
                        if (impdmd != null && impdmd.TableCount > 0)
                        {
                            schemaIdx++;
                            continue;
                        }

                        DataSet ds = (DataSet)parms.getValue(i);
                        if (ds != null)
                        {
                            dsmd = DataSetMetaData.getDataSetMetaData(
                                ds, i,
                                parms.getParameterInOut(i),
                                null);

                            if (dsmd == null)
                                throw new Open4GLException(JCMsg.jcMSG140,
                                                           null, true);
                            dsmdi.SetMetaData = dsmd;
                        }
                    }
                    else if (parms.getProType(i) == 37
                                 && parms.isOutputOnly(i))
                    {
                        DataSetMetaDataIndicator
                            dsmdi = (DataSetMetaDataIndicator)schemas[schemaIdx];
                        dsmdi.SetMetaData = null;
                    }
                    schemaIdx++;
                }
            }
        }
    }

    /// <summary>
    ///  Provides the details of a result set from a stored procedure that
    ///  defines a DataSet (or DataTable), or outputs one or more temp-tables, 
    ///  or both.  This type contains the metatdata to describe the schema
    ///  and provides the data organized by tables.
    /// </summary>
    public class O4GLDataSet
    {
        /// <summary>
        /// Target DataSet, chosen in the constructor: either the caller's or a new instance.
        /// </summary>
        private DataSet m_dataSet = null;
        /// <summary>
        /// Reset to 1 on each row read; currentRow counts rows read so far and is used only in
        /// trace output.
        /// </summary>
        private int currentCol = 0;
        /// <summary>
        /// Zero suppresses the per-row trace lines in Read and next.
        /// </summary>
        private int paramNum = 0;
        private int currentRow = 0;
        /// <summary>
        /// Once set by setAllInvalid, the next Read, next or close first closes the session's
        /// anchored result set and calls throwOutput.
        /// </summary>
        private bool allInvalid;
        private DataSetMetaData schema;
        /// <summary>
        /// Null means closed. Read and next throw S1010 once it is null, and close uses it to
        /// detect a repeated close.
        /// </summary>
        private StreamReader reader;
        private ProToDotNET toDotNET;
        /// <summary>
        /// Set only after every table fills without error, so a failed fill can be retried.
        /// </summary>
        private bool isFilled = false;
        private bool gotSchemaHeader = false;
        private bool _isJustDataTable = false;
        /// <summary>
        /// Wrapper tables looked up by index. FillSelf pairs index i here with DataSet.Tables[i],
        /// so wrappers must be added in the same order as the tables.
        /// </summary>
        private System.Collections.ArrayList m_O4GLDataTables = null;
        private bool noValue = false;
        private Session session;

        internal Session Session
        {
            set { session = value; }
        }

        /// <summary>
        /// Builds a new exception, message jcMSG009 with state S1000, on every access.
        /// </summary>
        internal static ProDataException ProDataException
        {
            get
            {
                return getProDataException(JCMsg.jcMSG009, "S1000");
            }
        }

        /// <summary>
        /// Row, Type and Concurrency always throw DataException.
        /// </summary>
        public virtual int Row
        {
            get
            {
                throw new DataException();
            }
        }

        public virtual int Type
        {
            get
            {
                throw new DataException();
            }
        }

        public virtual int Concurrency
        {
            get
            {
                throw new DataException();
            }
        }

        /// <summary>
        /// Returns null for an index out of range, or for an entry that is not an O4GLDataTable,
        /// because the exception is swallowed.
        /// </summary>
        public O4GLDataTable getO4GLDataTable(int index)
        {
            O4GLDataTable dt = null;
            try
            {
                dt = (O4GLDataTable)m_O4GLDataTables[index];
            }
            catch (Exception)
            {

            }
            return dt;
        }

        public void addO4GLDataTable(O4GLDataTable pdt)
        {
            m_O4GLDataTables.Add(pdt);
        }

        /// <summary>
        /// Goes through the DataSet property, so the table joins whichever DataSet the constructor
        /// chose.
        /// </summary>
        public void addDataTable(DataTable dt)
        {
            DataSet.Tables.Add(dt);
        }

        public DataSet DataSet
        {
            get { return m_dataSet; }
        }

        public bool isJustDataTable
        {
            set
            {
                _isJustDataTable = value;
            }
            get
            {
                return _isJustDataTable;
            }
        }

        public StreamReader getReader()
        {
            return reader;
        }

        /// <summary>
        /// Creates an O4GLDataSet with no parameter number and no
        /// target DataSet.
        /// </summary>
        public O4GLDataSet(DataSetMetaData s, StreamReader r)
            : this(s, r, 0, null)
        {

        }

        /// <summary>
        /// Picks the target DataSet, applies the schema's name, XML namespace, prefix and extended
        /// properties, and then binds the reader. A strongly typed schema requires its type to be
        /// loaded, and a supplied DataSet must be an instance of it, otherwise Open4GLException is
        /// thrown. Without a strong type name, the supplied DataSet is used as is, or a plain one
        /// named after the schema is created.
        /// </summary>
        public O4GLDataSet(DataSetMetaData s, StreamReader r, int pNum,
                           DataSet ds)
        {
            try
            {
                PropertyCollection EP;
                //  If the schema is strongly typed we will create it, if not we will use 
                //  whatever DataSet we were passed. 
                if (s.StrongTypeName != null && s.StrongTypeName.Length > 0)
                {
                    //  Get the type of the strongly typed DataSet
                    Type type = null;
                    Assembly[] assemblys = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (Assembly assembly in assemblys)
                    {
                        type = assembly.GetType(s.StrongTypeName);
                        if (type != null)
                        {
                            break;
                        }
                    }
                    if (type == null)
                    {
                        String msg = "Can not find type: " + s.StrongTypeName;
                        throw new Open4GLException(
                            JCMsg.jcMSG038, new Object[] { msg }, true);
                    }
                    if (ds != null)
                    {
                        // IsInstanceOfType also accepts subclasses of the strong type.
                        if (!type.IsInstanceOfType(ds))
                        {
                            String msg = "Output value not correct type. Type must be: " + s.StrongTypeName;
                            throw new Open4GLException(
                                JCMsg.jcMSG038, new Object[] { msg }, true);

                        }
                        else
                            m_dataSet = ds;
                    }
                    else
                        m_dataSet = (DataSet)Activator.CreateInstance(type);
                    // The schema's name overwrites the DataSet's name, even on a DataSet the
                    // caller passed in.
                    m_dataSet.DataSetName = s.DataSetName;
                }
                else
                {
                    // With no strong type, the caller's DataSet keeps its own name; only a newly
                    // created one takes the schema's name.
                    if (ds != null)
                        m_dataSet = ds;
                    else
                        m_dataSet = new DataSet(s.DataSetName);
                }
                m_dataSet.Namespace = s.XMLNamespace;
                m_dataSet.Prefix = s.XMLPrefix;

                // The PROGRESS extended attributes should all be present.

                EP = m_dataSet.ExtendedProperties;

                // bool.ToString stores "True" or "False", replacing any existing value for the
                // key.
                setExtendedProp(EP, "PROGRESS.bdata_source_mod", s.ProDataSourceModified.ToString());
                setExtendedProp(EP, "PROGRESS.brejected", s.ProRejected.ToString());

                paramNum = pNum;
                toDotNET = new ProToDotNET(r);
                reader = r;
                schema = s;
                allInvalid = false;
                _isJustDataTable = false;

                // Invariant culture keeps the DataSet's string comparison and sorting independent
                // of the machine's culture.
                DataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;

                m_O4GLDataTables = new System.Collections.ArrayList();
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                // A bare throw rethrows with the original stack trace intact; the captured message
                // is not used to change the exception.
                throw;
            }
        }


        public bool hasSchemaHeader()
        {
            return gotSchemaHeader;
        }

        /// <summary>
        /// In single-table mode the flag is forwarded to the first wrapper, so that table also
        /// closes before its next use.
        /// </summary>
        internal void setAllInvalid()
        {
            if (isJustDataTable)
            {
                O4GLDataTable pdt = getO4GLDataTable(0);
                if (pdt != null)
                    pdt.setAllInvalid();
            }

            allInvalid = true;
        }

        /// <summary>
        /// Reads the next row in the O4GLDataSet.  When no more rows
        /// can be read, records whether a schema header was received
        /// and closes the O4GLDataSet.
        /// </summary>
        /// <returns>True if the next row could be read.</returns>
        public bool Read()
        {
            if (allInvalid)
                this.closeAll();

            if (reader == null)
            {
                throw getProDataException(JCMsg.jcMSG005, "S1010");
            }

            try
            {
                // A ClientException from the reader first lets the session handle output errors,
                // then is converted to a ProDataException; false is returned only if the converter
                // does not throw.
                bool result = reader.GetNextRow();

                if (result == true)
                {
                    currentCol = 1;
                    currentRow++;
                    if (RunTimeProperties.EnableTracing && paramNum > 0)
                    {
                        Tracer tracer = RunTimeProperties.tracer;
                        tracer.print(
                            "\tOUTPUT table, parameter: " + paramNum
                            + ", row " + currentRow, 3);
                    }
                }
                else
                {
                    // Captured before close clears the reader, because hasSchemaHeader needs the
                    // reader.
                    gotSchemaHeader = reader.hasSchemaHeader();
                    close(false, false);
                }

                return result;
            }
            catch (ClientException ce)
            {
                if (session != null)
                    session.handleOutputErrors();
                ExceptionConverter.convertToProDataException(ce);
                return false;
            }
        }

        /// <summary>
        /// Reads the next row in the O4GLDataSet.
        /// </summary>
        /// <returns>True if another row could be read, 
        /// False if no more rows could be read.</returns>
        public bool next()
        {
            if (allInvalid)
                this.closeAll();

            if (reader == null)
            {
                throw getProDataException(JCMsg.jcMSG005, "S1010");
            }

            try
            {
                bool result = reader.GetNextRow();

                if (result == true)
                {
                    currentCol = 1;
                    currentRow++;
                    if (RunTimeProperties.EnableTracing && paramNum > 0)
                    {
                        Tracer tracer = RunTimeProperties.tracer;
                        tracer.print(
                            "\tOUTPUT table, parameter: " + paramNum
                            + ", row " + currentRow, 3);
                    }
                }
                else
                    close(false, false);

                return result;
            }
            catch (ClientException ce)
            {
                if (session != null)
                    session.handleOutputErrors();
                ExceptionConverter.convertToProDataException(ce);
                return false;
            }
        }

        public DataSetMetaData GetSchemaTable()
        {
            return schema;
        }

        public DataSetMetaData getMetaData()
        {
            return schema;
        }

        /// <summary>
        /// Closes the given anchor once with noEndStreaming set, ignores ProDataException because
        /// the data is no longer wanted, and then lets the session raise any pending output error.
        /// </summary>
        internal static void closeAll(Session session, O4GLDataSet anchor)
        {
            while (anchor != null)
            {
                try
                {
                    anchor.close(false, true);
                    anchor = null;
                }
                catch (ProDataException)
                {
                    anchor = null;
                    // ignore it - we're closing them to release state,
                    // not to use any data they have.
                }
            }
            if (session != null)
                session.throwOutput();
        }

        /// <summary>
        /// Instance form of closeAll, taking the anchor from the session; without a session it
        /// closes nothing and throws nothing.
        /// </summary>
        internal void closeAll()
        {
            O4GLDataSet anchor = null;
            if (session != null)
                anchor = session.Anchor;
            while (anchor != null)
            {
                try
                {
                    anchor.close(false, true);
                    anchor = null;
                }
                catch (ProDataException)
                {
                    anchor = null;
                    // ignore it - we're closing them to release state,
                    // not to use any data they have.
                }
            }
            if (session != null)
                session.throwOutput();
        }

        /// <summary>
        /// Flags the anchor so that its next Read, next or close shuts everything down first.
        /// </summary>
        internal static void markAllInvalid(O4GLDataSet anchor)
        {
            while (anchor != null)
            {
                anchor.setAllInvalid();
                anchor = null;
            }
        }

        /// <summary>
        /// Closes with readRemaining set, so unread rows are drained from the stream before the
        /// reader is released.
        /// </summary>
        public void close()
        {
            if (allInvalid)
                this.closeAll();

            close(true, false);

        }

        /// <summary>
        /// Holds the lock on this object. In single-table mode it forwards both flags to the first
        /// wrapper and drops the reader. Otherwise it returns if already closed, optionally reads
        /// the remaining rows, and releases the reader. noEndStreaming is used only in the
        /// single-table branch.
        /// </summary>
        public void close(bool readRemaining, bool noEndStreaming)
        {
            lock (this)
            {
                // if this is a O4GLDataTable, close it and set out of scope
                if (isJustDataTable)
                {
                    O4GLDataTable pdt = getO4GLDataTable(0);

                    if (pdt != null)
                        pdt.close(readRemaining, noEndStreaming);
                    reader = null;
                    toDotNET = null;
                    return;
                }

                if (reader == null)
                    return; //  Already closed
                if (readRemaining)
                {
                    // Each Read that finds no more rows calls close(false, false) itself; C# locks
                    // are re-entrant on the same thread, so the nested call does not deadlock and
                    // sets reader to null.
                    while (Read())
                    {
                    }
                }
                reader = null;
                toDotNET = null;
            }
        }

        /// <summary>
        /// Fills every table once, with constraint checking turned off so rows can arrive in any
        /// order across related tables, and restores the prior setting in finally. If restoring
        /// fails with a DataException, such as a foreign key row missing after the fill, the error
        /// is counted and stored in parms instead of thrown.
        /// </summary>
        public void FillSelf(ParameterSet parms)
        {
            bool enforceConstraints = false;

            if (isFilled == true)
                return;
            try
            {
                try
                {
                    // The setting is saved before it is turned off; if the fill fails,
                    // enforceConstraints keeps its initial false, so finally writes false back.
                    enforceConstraints = DataSet.EnforceConstraints;
                    DataSet.EnforceConstraints = false;
                    for (int i = 0; i < DataSet.Tables.Count; i++)
                    {
                        // A table without a wrapper at the same index is skipped and keeps its
                        // current rows.
                        O4GLDataTable pdt = getO4GLDataTable(i);

                        if (pdt != null)
                            pdt.FillSelf();
                    }
                    isFilled = true;
                }
                catch (DataException de)
                {
                    throw new ProDataException(de.Message, de);
                }
                catch (Exception e)
                {
                    throw new Open4GLException(e.Message, e);
                }
            }
            finally
            {
                try
                {
                    DataSet.EnforceConstraints = enforceConstraints;
                }
                catch (DataException de)
                {
                    parms.IncrementDataSetFillErrors();

                    parms.DataSetFillErrorString = de.Message;
                }
                catch (Exception e)
                {
                    throw new Open4GLException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Replaces the value when the key exists and adds it otherwise; a null collection is
        /// ignored.
        /// </summary>
        internal void setExtendedProp(PropertyCollection extendProp, String key, Object value)
        {
            if (extendProp == null)
                return;
            if (extendProp.ContainsKey(key))
            {
                extendProp[key] = value;
            }
            else
            {
                extendProp.Add(key, value);
            }
        }

        /// <summary>
        /// Wraps message 4, naming the source type and the target .NET type, in a ProDataException
        /// with state S1C00.
        /// </summary>
        internal static ProDataException getOutConvertException(int fromType,
                                                                String toType)
        {
            String prefix = Parameter.proToName(fromType);
            Object[] parms = new Object[] { prefix, toType };
            OutputSetException ocx =
                new OutputSetException(4L, parms);

            return new ProDataException(ocx, "S1C00");
        }

        /// <summary>
        /// Message without substitution parameters; the overload below supplies one value for the
        /// message text.
        /// </summary>
        internal static ProDataException getProDataException(String msgStringId,
                                                             String state)
        {
            OutputSetException ocx;
            ocx = new OutputSetException(msgStringId, null);
            return new ProDataException(ocx, state);
        }

        internal static ProDataException getProDataException(String msgStringId,
                                                             String state, String param)
        {
            Object[] parms = new Object[] { param };
            OutputSetException ocx = new OutputSetException(msgStringId, parms);

            return new ProDataException(ocx, state);
        }

        static private System.Globalization.CultureInfo cultInfo = new System.Globalization.CultureInfo("en-US");
    }
}
