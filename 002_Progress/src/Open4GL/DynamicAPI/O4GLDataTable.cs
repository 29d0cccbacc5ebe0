namespace Progress.Open4GL.DynamicAPI
{
using System;
using System.Globalization;
using System.Data;
using System.Data.OleDb;
using Progress.Open4GL.Exceptions;
using Progress.Message;

/// 
/// <summary> * O4GLDataTable. Represents a Progress temp-table as a Disconnected Data Table.
/// *
/// * This is the class we use to read()/fill() the disconnected data table for
/// * ProDataSet. It also provides the ResultSet API.
/// * </summary>
/// 
public class O4GLDataTable
{
    internal static ProDataException ProDataException
    {
        get
        {
            return getProDataException(JCMsg.jcMSG009, "S1000");
        }

    }

    /// <summary> * Not supported for this data table.</summary>
    public virtual int Row
    {
        get
        {
            throw new System.Data.DataException();
        }
    }

    /// <summary> * Not supported for this data table.</summary>
    public virtual int Type
    {
        get
        {
            throw new System.Data.DataException();
        }
    }

    /// <summary> * Not supported for this data table.</summary>
    public virtual int Concurrency
    {
        get
        {
            throw new System.Data.DataException();
        }
    }

    /// <summary> * Not supported for this data table.</summary>
    public virtual OleDbCommand Statement
    {
        get
        {
            throw new System.Data.DataException();
        }
    }

    /// <summary> * Disconnected data table filled by this class.</summary>
    public System.Data.DataTable DataTable
    {
        get
        {
            return m_dataTable;
        }
    }

    /// <summary> * Marshal level as reported in the dataset's header.</summary>
    public int MarshalLevel
    {
        get
        {
            return m_marshalLevel;
        }
    }

    private const int GET_GREGORIAN_DATE = 1;
    private const int GET_SQL_DATE = 2;
    /// 
    /// <summary> * None of the data within the data table is valid. Don't attempt to do
    /// * anything, not even close the data table as the reader object has already
    /// * been closed.  O4GLDataTable.closeAll() will close the reader if it has not
    /// * been closed.</summary>
    /// 
    private bool allInvalid;
    /// 
    /// <summary> * Disconnected data table contained in this class.</summary>
    /// 
    private System.Data.DataTable m_dataTable;
    /// 
    /// <summary> * Schema for this data table.</summary>
    /// 
    private DataTableMetaData schema;
    /// 
    /// <summary> * Raw data reader
    /// </summary>
    private StreamReader reader;
    /// 
    /// <summary> * Local converter from raw formats to .NET.
    /// </summary>
    private ProToDotNET toDotNET;
    /// 
    /// <summary> * Session in which this data table will operate.
    /// </summary>
    private Session session;

    private int currentCol = 0;
    /// 
    /// <summary> * Output parameter number from which data came.
    /// </summary>
    private int paramNum = 0;
    /// 
    /// <summary> * Current row in this result set. Used for POJO pattern
    /// </summary>
    private int currentRow = 0;
    /// 
    /// <summary> * Current column value is null.</summary>
    /// 
    private bool isNull = false;
    /// 
    /// <summary> * true if the schema filling operation and column filling operation
    /// * have already been performed. False otherwise.</summary>
    /// 
    private bool isFilled = false;
    /// 
    /// <summary> * true if a schema header was parsed for this data table.</summary>
    /// 
    private bool gotSchemaHeader = false;
    /// 
    /// <summary> * marshal level as reported in the dataset's header </summary>
    /// 
    private int m_marshalLevel = 0;
    /// 
    /// <summary> * Server reported this as returning no value.</summary>
    /// 
    private bool noValue = false;

    /// 
    /// <summary> * Gets a StreamReader for this data table.
    /// *
    ///  * @return The StreamReader object for this data table.
    ///  
    ///  </summary>
    public StreamReader getReader()
    {
        return reader;
    }

    /// 
    /// <summary> * Constructor for an output data table.
    /// *
    ///  * @param s  Datatable schema.
    ///  * @param r  Stream reader.
    ///  
    ///  </summary>
    public O4GLDataTable(DataTableMetaData s, StreamReader r):this(s, r, 0, null, null, null)
    {
    }

    /// 
    /// <summary> * Constructor for an output data table.
    /// *
    /// * Parameters:
    ///  * @param s    is the data table schema
    ///  * @param r  is the StreamReader.
    ///  
    ///  </summary>
    public O4GLDataTable(DataTableMetaData s, StreamReader r, Session curSession):this(s, r, 0, null, null, curSession)
    {
    }

    /// 
    /// <summary> * Constructor for an output parameter that is in both Input and Output mode.
    /// * This is used when re-using Input datatable as Output datatable.
    /// *
    /// * @param s  Datatable schema.
    /// * @param r  Stream reader.
    /// * @param pNum  parameter number of the output datatable or proc
    /// * @param preExistingTable corresponding table on input
    /// * @param dt typed table newly created by MarshalObject on IO datatable
    ///  
    ///  </summary>
    public O4GLDataTable(DataTableMetaData s, StreamReader r, int pNum, System.Data.DataTable preExistingTable, System.Data.DataTable dt):this(s, r, pNum, preExistingTable, dt, null)
    {
    }

    /// 
    /// <summary> * Constructor for an output parameter that is in both Input and Output mode.
    /// * This is used when re-using Input datatable as Output datatable.
    /// *
    /// * @param s  Datatable schema.
    /// * @param r  Stream reader.
    /// * @param pNum  parameter number of the output datatable or proc
    /// * @param preExistingTable corresponding table on input
    /// * @param dt typed table newly created by MarshalObject on IO datatable
    ///  * @param curSession Session this will be run in.
    ///  
    ///  </summary>
    public O4GLDataTable(DataTableMetaData s, StreamReader r, int pNum, System.Data.DataTable preExistingTable, System.Data.DataTable dt, Session curSession)
    {
        if (preExistingTable == null)
        {
            if (s.StrongTypeName != null && s.StrongTypeName.Length > 0)
            {
                System.Type tableObject = null;
                System.Reflection.Assembly[] dynamicAssembly = System.AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < dynamicAssembly.Length; i++)
                {
                    tableObject = dynamicAssembly[i].GetType(s.StrongTypeName);
                    if (tableObject != null)
                        break;
                }
                if (tableObject == null)
                {
                    System.String repMstr = "Can not find type: " + s.StrongTypeName;
                    throw new Open4GLException(JCMsg.jcMSG038, new System.Object[]{repMstr}, true);
                }
                if (dt != null)
                {
                    if (!(tableObject.IsInstanceOfType(dt)))
                    {
                        System.String repMstr = "Output value not correct type. Type must be: " + s.StrongTypeName;
                        throw new Open4GLException(JCMsg.jcMSG038, new System.Object[]{repMstr}, true);
                    }
                    m_dataTable = (System.Data.DataTable) dt;
                }
                else
                    m_dataTable = (System.Data.DataTable) Activator.CreateInstance(tableObject);
                m_dataTable.TableName = s.BufferName;
            }
            else
            {
                if (dt != null)
                    m_dataTable = (System.Data.DataTable) dt;
                else
                    m_dataTable = new System.Data.DataTable(s.BufferName);
            }
        }
        else
        {
            m_dataTable = preExistingTable;
        }
        paramNum = pNum;
        toDotNET = new ProToDotNET(r);
        reader = r;
        schema = s;
        allInvalid = false;
        DataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
        session = curSession;
    }

    /// 
    /// <summary> * Did the request schema have a schema header portion.  This is defined
    /// * here to allow for future enhancements that would allow us to require a
    /// * schema header.
    /// 
    ///  * @return True if the schema had a schema header portion.
    ///  
    ///  </summary>
    public bool hasSchemaHeader()
    {
        return gotSchemaHeader;
    }

    /// 
    /// <summary> * Fill columns within the Progress table.
    ///  
    ///  </summary>
    public void  FillColumns()
    {
        int proColType;
        System.Type colDotNetType;
        System.Data.DataColumn dotNetColumn;
        int i;
        System.String multicolIndex = null;
        
        int channelCols = 0;
        System.Boolean newIxFormat = true;

        if (schema == null)
            return ;
        
        channelCols = schema.getColumnCount();
        
        if (session != null)
            newIxFormat = session.useNewIndexFormat();
        
        if (!newIxFormat)
            multicolIndex = GetSinglePrimaryColIndex(schema.m_multiIxCols);
        
        for (i = 1; i <= channelCols; i++)
        {
            proColType = schema.getProColumnType(i);
            
            colDotNetType = Parameter.proToDotNETClassObject(proColType);
            if (colDotNetType == null)
            {
                throw new Open4GLException(JCMsg.jcMSG142, new System.Object[]{i}, true);
            }
            
            // get next column name
            
            dotNetColumn = new DataColumn(schema.getColumnName(i), colDotNetType);
            ProDataTable.SetColumnProType(dotNetColumn, proColType);
            
            DataTable.Columns.Add(dotNetColumn);
            
            if (!newIxFormat)
            {
                System.Boolean isPrimeIndexCol = false;
                if (multicolIndex != null && multicolIndex.Equals(dotNetColumn.ColumnName))
                    isPrimeIndexCol = true;
                if (schema.IsColumnUnique(i) && !isPrimeIndexCol)
                {
                    DataTable.Constraints.Add(dotNetColumn.ColumnName, dotNetColumn, false);
                }
            }
        }
        
        for (int f = 1; f <= schema.FieldCount; f++)
        {
            if (schema.getFieldExtent(f)>0)
            {
                int cInx = schema.fieldToColumn(f, 1) - 1;
                System.String cName = DataTable.Columns[cInx].ColumnName;
                ProDataTable.SetExtentColumns(DataTable, schema.getFieldName(f), cName, schema.getFieldExtent(f));
            }
        }
    }
    
    /// <summary>
    /// Added to handle OpenEdge 11.2 explicit UNIQUE attribute for temp-tables
    /// </summary>
    /// <param name="cols"></param>
    /// <param name="indexName"></param>
    public void SetPrimeColsIx(System.String[] cols, System.String indexName)
    {
        int j;
        DataColumn [] colArray = new System.Data.DataColumn[cols.Length];
        for (j = 0;  j < cols.Length; j++)
        {
            colArray[j] = DataTable.Columns[cols[j]];
        }
        DataTable.Constraints.Add(new UniqueConstraint(indexName, colArray, true));
    }
    
    /// <summary>
    /// Added to handle OpenEdge 11.2 explicit UNIQUE attribute for temp-tables
    /// </summary>
    /// <param name="cols"></param>
    /// <param name="indexName"></param>
    public void AddMultiColsIx(System.String[] cols, System.String indexName)
    {
        int j;
        DataColumn [] colArray = new System.Data.DataColumn[cols.Length];
        for (j = 0;  j < cols.Length; j++)
        {
            colArray[j] = DataTable.Columns[cols[j]];
        }
        DataTable.Constraints.Add(new UniqueConstraint(indexName, colArray, false));
    }
    
    /// <summary>
    /// Set the metadata values into the input schema.
    ///  </summary>
    /// <param name="dtmd">
    /// This datatable's meta data. </param>
    /// <param name="hasExistingObj">
    /// if the buffer had an existing buffer on the parameter </param>
    public void FillMetaData(DataTableMetaData dtmd, bool hasExistingObj)
    {
        // If we do not have data, don't bother with the rest of this
        if (dtmd == null)
            return ;
        
        // if the object is typed, then the table name was already defined
        if (dtmd.BufferName != null && DataTable.TableName == null)
            DataTable.TableName = dtmd.BufferName;
        
        ProDataTable.SetErrorString(DataTable, dtmd.ErrorString);
        
        // metatable track of the prime index
        if (!hasExistingObj)
            SetMultiIxCols(dtmd.MultiIxCols);
        // Take care of extents - set the base caption to that of the preceding column
        for (int f = 1; f <= dtmd.FieldCount; f++)
        {
            int cInx = dtmd.fieldToColumn(f, 1) - 1;
            DataColumn cFirst = DataTable.Columns[cInx];
            if (dtmd.getFieldExtent(f) > 1)
                ProDataTable.SetBaseCaption(cFirst, dtmd.getCaption(f));
        }
        
        // VALRIVIA00238908
        // Now iterate over the columns to store/copy all the relevant info as ExtendedProperties
        // on the DataColumn object
        for (int columnIndex = 1, fieldIndex = 1; columnIndex <= dtmd.numColumns; columnIndex++)
        {
            DataColumn column = DataTable.Columns[columnIndex - 1];
            ProDataTable.SetUserOrder(column, dtmd.getColumnUserOrder(columnIndex));
            ProDataTable.SetPosition(column, dtmd.getColumnPosition(columnIndex));
            ProDataTable.SetColumnProType(column, dtmd.getColumnProType(columnIndex));
            column.ColumnMapping = (MappingType) dtmd.getColumnXMLMappingType(columnIndex);
            System.String columnInitialValue = dtmd.getColumnInitialValue(columnIndex);
            // VALRIVIA00234044
            if (columnInitialValue != null)
            {
                // if you set this, you can not set the default value
                ProDataTable.SetInitialValue(column, dtmd.getColumnInitialValue(columnIndex));
                column.DefaultValue = ProToDotNET.ConvertInitialValue(dtmd.getColumnProType(columnIndex), columnInitialValue);
            }
            
            System.String columnCaption = dtmd.getColumnCaption(columnIndex);
            if (columnCaption != null)
            {
                if (column.Caption == null || column.ColumnName.CompareTo(column.Caption) == 0)
                    column.Caption = columnCaption;
            }
        }
    }
    
    
    /// <summary> * Set the multiple column indexes
    ///  * 
    ///  * Format: indexInfo[:indexName][.indexInfo[:indexName]]; all the colnames
    ///  * identified within *one* indexInfo are assigned to that index; indexInfo is
    ///  * defined as: isUnique[,firstColName[,nextColName]][..]; isUnique=1 for
    ///  * unique index, 0 otherwise; multiple columns of the index are separated by
    ///  * ',' where the first (non-isUnique) element is the first column of the
    ///  * index; followed by indexName which is optional since it only provides a
    ///  * recognizable name to the index.  Examples: 1,col22,col31.0,col211
    ///  * 1,fName,lName.1,ss.0,empno:empIdIdx.0,pcode:pcodeIdx
    ///  
    /// </summary>
    public void SetMultiIxCols(System.String multiIxCols)
    {
        if (multiIxCols == null || multiIxCols.Length == 0)
            return ;
        
        System.String[] indicies = multiIxCols.Split('.');
        
        System.String[] uqFields = null;

        int indexCount = 1;
        for (int i = 0; i < indicies.Length; i++)
        {
            System.String[] aIndex = indicies[i].Split(new Char[]{':'});
            System.String[] colNames = aIndex[0].Split(new Char[]{','});
            System.String aIndexName;
            if (aIndex.Length > 1)
                aIndexName = aIndex[1];
            else
                aIndexName = "Idx" + (indexCount++);
            if (i == 0)
            {
                // special case for unique fields that make up the primary index
                // the first column of the first index entry is unique/non-unique flag (1/0)

                if (colNames[0].Equals("0"))
                    return ; // No primary index
                if (colNames[0].Equals("1"))
                {
                    uqFields = new System.String[colNames.Length - 1];
                    for (int j = 1; j < colNames.Length; j++)
                        uqFields[j - 1] = colNames[j];

                    SetPrimeColsIx(uqFields, aIndexName);
                }
            }
            else
            {
                // all other columns defined in colNames
                if (colNames[0].Equals("0"))
                {
                    // non-unique
                    return ; // done with index columns
                }
                System.String[] realeseFields;
                if (colNames[0].Equals("1"))
                {
                    realeseFields = new System.String[colNames.Length - 1];
                    for (int j = 0; j < realeseFields.Length; j++)
                        realeseFields[j] = colNames[j + 1];
                }
                else
                    realeseFields = colNames;
                AddMultiColsIx(realeseFields, aIndexName);
            }  
        }
    }

    private static System.String GetNonUniqueIndexes(System.String multiIxCols)
    {
        System.String nonUqIxs = "";
        System.String[] indicies = null;
        if (multiIxCols == null || multiIxCols.Length == 0)
            return null;
        
        indicies = multiIxCols.Split('.');

        for (int i = 0; i < indicies.Length; i++)
        {
            System.String anIndex = indicies[i];
            if (!System.String.IsNullOrEmpty(anIndex) && anIndex[0].Equals('0'))
            {
                if (nonUqIxs.Length > 0)
                    nonUqIxs += ".";
                nonUqIxs += anIndex;
            }
        }
        if (nonUqIxs.Length == 0)
            nonUqIxs = null;
        return nonUqIxs;
    }

/// <summary> * Set the IsUnique key (if there is one) to the multicol index
///  * 
///  
///  </summary>
    public System.String GetSinglePrimaryColIndex(System.String multiIxCols)
    {
        System.String[] indicies = null;
        if (multiIxCols == null || multiIxCols.Length == 0)
            return null;
        else if (!multiIxCols.StartsWith("1"))
            return null;
        
        indicies = multiIxCols.Split('.');
        String[] aIndex = indicies[0].Split(new Char[] { ':' });
        String[] colNames = aIndex[0].Split(new Char[] { ',' });
        if (colNames.Length == 2)
            return colNames[1];    // name of the only unique column.
        else
            return null;
    }



    /// <summary> * Sets the column's ExtendedProperties
    ///  * 
    ///  
    ///  </summary>
    internal void  setExtendedProp(System.Data.PropertyCollection extendProp, System.String key, System.Object value)
    {
        if (extendProp == null)
            return ;
        
        if (extendProp.ContainsKey(key))
        {
            extendProp[key] = value;
        }
        else
        {
            extendProp.Add(key, value);
        }
    }

    /// 
    /// <summary> * Marks all data within both the data table and schema as invalid. Do not
    /// * attempt to read or modify the schema or data table objects after this call
    /// * returns.
    ///  
    ///  </summary>
    internal void  setAllInvalid()
    {
        allInvalid = true;
    }

    /// 
    /// <summary> * Is this data table closed?
    /// *
    ///  * @return True if this data table has been closed.
    ///  
    ///  </summary>
    internal bool isClosed()
    {
        return reader == null;
    }

    /// 
    /// <summary> * Reads the next record into the data table.</summary>
    /// 
    public bool Read()
    {
        if (allInvalid)
            closeAll();
        if (reader == null)
            throw getProDataException(JCMsg.jcMSG005, "S1010");

        try 
        {
            bool result = reader.GetNextRow();
            
            if (result)
            {
                currentCol = 1;
                currentRow++;
                // 4GLTRACE
                if (RunTimeProperties.EnableTracing && paramNum > 0)
                {
                    Tracer trace = RunTimeProperties.tracer;
                    trace.print("\tOUTPUT table, parameter: " + paramNum + ", row " + currentRow, 3);
                }
            }
            else
            {
                // parser does not know what to do when we encounter ffffffff immediatly
                // following a schema header.  Just make it consume and record it.  We
                // will throw an exception if we see SchemaHeader.NOTARGETMARKER during
                // a nested table's marshalClose() (a caller state violation).
                gotSchemaHeader = reader.hasSchemaHeader();
                m_marshalLevel = reader.MarshalLevel;
                // No more rows in this data table.  Close it up and move on
                close(false, false);
            }
            return result;
        }
        catch (ClientException cliExc)
        {
            // no pending errors or explicit messages.
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return false;
        }
    }
    
    /// 
    /// <summary> * Gets the next record/resultset. This is used to get the next row.
    /// * 
    /// @return true if its a valid record, false otherwise
    ///  * </summary>
    public bool next()
    {
        if (allInvalid)
            closeAll();
        if (reader == null)
            throw getProDataException(JCMsg.jcMSG005, "S1010");
        
        try
        {
            bool result = reader.GetNextRow();
            
            if (result)
            {
                currentCol = 1;
                currentRow++;
                // 4GLTRACE
                if (RunTimeProperties.EnableTracing && paramNum > 0)
                {
                    Tracer trace = RunTimeProperties.tracer;
                    trace.print("\tOUTPUT table, parameter: " + paramNum + ", row " + currentRow, 3);
                }
            }
            else
            {
                // No more rows in this data table.  Close it up and move on
                close(false, false);
            }
            
            return result;
        }
        catch (ClientException cliExc)
        {
            // no pending errors or explicit messages.
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return false;
        }
    }
    
    /// 
    /// <summary> * Check to see if this pos is valid for this data table. Raise exceptions
    /// * if it is not.
    /// *
    /// * param pos The position we are about to request within this data table.
    ///  * 
    ///  </summary>
    private void  validatePos(int pos)
    {
        if (allInvalid)
            closeAll();
        
        if (reader == null)
            throw getProDataException(JCMsg.jcMSG007, "S1010");
        if (pos < 1 || pos > schema.numColumns || currentCol == 0 || pos < currentCol)
            throw getProDataException(JCMsg.jcMSG008, "S1002", pos.ToString());
    }

    
    private void positionCol(int pos)
    {
        Tracer trace = Progress.Open4GL.RunTimeProperties.tracer;
        trace.print("request column position " + pos, 7);
        noValue = false;
        try
        {
            for (int i = pos - currentCol; i >= 0; --i)
            {
                bool result = reader.GetNextColumn();
                
                // Skip all the columns not yet seen.
                if (i > 0)
                    reader.skipColumn();
            }
            
            if (toDotNET.isNull())
            {
                isNull = true;
                if (toDotNET.noReturnValue())
                    noValue = true;
            }
            else
                isNull = false;
            currentCol = pos + 1;
        }
        catch (ClientException cliExc)
        {
            // no pending errors or explicit messages.
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
        }
        
        trace.print("reached column pos = " + pos, 7);
    }

    /// <summary> * Did the last getXxx() return no return value.
    /// </summary>
    internal bool noReturnValue()
    {
        return noValue;
    }

    /// <summary> * Did the last getXxx() actually return a NULL value?
    /// </summary>
    public bool wasNull()
    {
        return this.isNull;
    }

    /// 
    /// <summary> * Get the schema for this output data table.
    /// *
    /// * @return The DataTableMetaData for this data table.
    ///  * 
    ///  </summary>
    public DataTableMetaData GetSchemaTable()
    {
        return schema;
    }

    /// 
    /// <summary> * Get the Current Columns MetaData of the output source for this data source.
    /// * @return MetaData for this data table.
    ///  
    ///  </summary>
    public DataTableMetaData getMetaData()
    {
        return schema;
    }

    /// <summary> * Gets the specified column's value as a byte array.
    /// * @param pos column number to get.
    /// * @return Byte array for this column.
    /// </summary>
    public System.Byte[] getBytes(int pos)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {
            
            case 8: // RAW
            case 13: // ROWID
                return this.getBytes0(pos);
            
            default:
                throw getOutConvertException(schema.getProColumnType(pos), "byte array");
            
        }
    }

    /// <summary> * Gets the specified column's String.
    /// * @param pos column number to get.
    /// * @return The strintg for this column.
    /// </summary>
    public System.String GetString(int pos)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {
            
            case 1: // CHARACTER
                return getString0(pos);

            case 2: // DATE
                System.Object dateVal = getDate0(pos, GET_SQL_DATE);
                if (isNull) return null ;
                return ((System.DateTime)dateVal).ToString();
            
            case 3: // LOGICAL
                bool boolVal = getBoolean0(pos);
                if (isNull) return null ;
                return boolVal.ToString();
            
            case 4: // INTEGER
                int intVal = getInt0(pos);
                if (isNull) return null ;
                return intVal.ToString();
            case 7: // INT64
            case 10: // HANDLE
            case 14:  // COM_HANDLE
            case 41: // DFHANDLE
                long longVal = getInt640(pos);
                if (isNull) return null ;
                return longVal.ToString();
            case 5: // DECIMAL
                return this.getDecimal0(pos, 0, true).ToString();

            
            default:
                throw getOutConvertException(schema.getProColumnType(pos), "String");
            
        }
    }
    
    /// 
    /// <summary> * Core worker routine to get an appropriate parameter for this column.
    /// </summary>
    public virtual System.Object getParamObject(int pos, int dataType)
    {
        positionCol(pos);
        
        if (isNull)
            return null;

        try
        {
            switch (dataType)
            {
            
                case 1: // CHARACTER
                case 2: // DATE
                case 3: // LOGICAL
                case 4: // INTEGER
                case 5: // DECIMAL
                case 7: // INT64
                case 8: // RAW
                case 10: // HANDLE
                case 11: // MEMPTR
                case 13: // ROWID
                case 14: // COM_HANDLE
                case 34: // DATETIME
                case 39: // LONGCHAR
                case 40: // DATETIME_TZ
                case 41: // DFHANDLE
                    // ok
                    break;
            
                default:
                    throw ProDataException;
            
            }

            switch (dataType)
            {
            
                case 5: // DECIMAL
                    return toDotNET.getProDecimal(0);
            
                case 4: // INTEGER
                    return toDotNET.GetProInt();
            
                case 7: // INT64
                case 41: // DFHANDLE
                    return toDotNET.GetProInt64();
            
                case 3: // LOGICAL
                    return toDotNET.GetProBoolean();
            
                case 1: // CHARACTER
                    return toDotNET.GetProString();
            
                case 2: // DATE
                    return toDotNET.GetProDate();
            
                case 34: // DATETIME
                    return toDotNET.GetProDateTime();

                case 40: // DATETIME_TZ
                    return toDotNET.GetProDateTimeTZ();

                case 39: // LONGCHAR
                    return toDotNET.GetProLongChar();

                case 8: // RAW
                    return toDotNET.GetProRaw();
            
                case 13: // ROWID
                    return toDotNET.GetProRowid();
            
                case 10: // HANDLE
                    return new Handle(toDotNET.GetProInt64());

                case 11: // MEMPTR
                    return toDotNET.GetProMemptr();

                case 14: // COM_HANDLE
                    return new COMHandle(toDotNET.GetProInt64());
                
                default:
                    // won't be here (see first switch)
                    return null;
            
            }
        }
        catch (ClientException cliExc)
        {
            // no pending errors or explicit messages.
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return null;
        }
    }
    
    /// 
    /// <summary> * Get a long value from the current record...
    ///  * 
    ///  </summary>
    public long GetInt64(int pos)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {
            
            case 4: // INTEGER
            case 7: // INT64
            case 10: // HANDLE
            case 14:  // COM_HANDLE
            case 41: // DFHANDLE
                return getInt640(pos);
            
            case 5: // DECIMAL
                decimal d = getDecimal0(pos, 0, true);
                return decimal.ToInt64(d);
            
            default:
                throw getOutConvertException(schema.getProColumnType(pos), "Long");
            
        }
    }
    
    /// 
    /// <summary> * Get a long value from the current record...
    ///  * @deprecated since 9.1D
    ///  
    ///  </summary>
    public long getLong(int pos)
    {
        return GetInt64(pos);
    }
    
    /// 
    /// <summary> * Get an int value from the current record...
    ///  * 
    ///  </summary>
    public int GetInt32(int pos)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {
            
            case 4: // INTEGER
                return getInt0(pos);
            
            case 3: // LOGICAL
                return getBoolean0(pos)?1:0;
            
            case 5: // DECIMAL
                decimal d = getDecimal0(pos, 0, true);
                return decimal.ToInt32(d);
            
            default:
                throw getOutConvertException(schema.getProColumnType(pos), "int");
            
        }
    }
    
    /// <summary>
    /// Get an int value from the current record.
    /// This method is deprecated, introduced GetInt32 to be compliant with .NET standard
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    /// @deprecated since 9.1D
    public int getInt(int pos)
    {
        return GetInt32(pos);
    }

    /// 
    /// <summary> * Get a double value from the current record...
    ///  * 
    ///  </summary>
    public double GetDouble(int pos)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {
            
            case 5: // DECIMAL
                return getDouble0(pos);

            case 4: // INTGER
                return getInt0(pos);

            default:
                throw getOutConvertException(schema.getProColumnType(pos), "Double");
            
        }
    }
    
    /// 
    /// <summary> * Get a decimal object for the current record...
    ///  * 
    ///  </summary>
    public decimal getDecimal(int pos, int scale)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {

            case 5: // DECIMAL
                return getDecimal0(pos, scale, true);

            case 4: // INTEGER
                return decimal.Parse(getInt0(pos).ToString(), cultInfo.NumberFormat);
            
            case 41: // DFHANDLE
                return decimal.Parse(getInt640(pos).ToString(), cultInfo.NumberFormat);

            default:
                throw getOutConvertException(schema.getProColumnType(pos), "Decimal");
            
        }
    }
    
    private static System.Globalization.CultureInfo cultInfo = new System.Globalization.CultureInfo("en-US");

    /// 
    /// <summary> * Get a boolean value for the current record...
    ///  * 
    ///  </summary>
    public bool GetBoolean(int pos)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {
            
            case 3: // LOGICAL
                return getBoolean0(pos);
            
            default:
                break;
            
        }
        throw getOutConvertException(schema.getProColumnType(pos), "Boolean");
    }
    
    /// 
    /// <summary> * Get a Date object for the current record...
    ///  * 
    ///  </summary>
    public virtual System.DateTime GetDateTime(int pos)
    {
        validatePos(pos);
        switch (schema.getProColumnType(pos))
        {
            
            case 2: // DATE
                return (System.DateTime)(getDate0(pos, GET_SQL_DATE) ?? System.DateTime.MinValue);
            
            default:
                break;
            
        }
        throw getOutConvertException(schema.getProColumnType(pos), "Date");
    }
    
    /// 
    /// <summary> * Get a GregorianCalendar object for the current record...
    ///  * 
    ///  </summary>
    public virtual System.Globalization.GregorianCalendar getGregorianCalendar(int pos)
    {
        throw new System.Exception("Illegal for .NET clients");
    }

    /// 
    /// <summary> * Closes everything, no exceptions are thrown. This method closes the O4GLDataSet,
    /// * O4GLDataTable, the reader, the session, services, ContextConnection, etc., for the
    /// * specific Anchor in the chain. We work our way up the chain one O4GLDataSet and the
    /// * O4GDataTables inside it at a time.
    /// *
    ///  * @param session This is used to get the Anchor and throw any exceptions.
    ///  
    /// * @param anchor This is used to close the Anchor and everything below, and move up the chain.
    ///  
    ///  </summary>
    internal static void closeAll(Session session, O4GLDataTable anchor)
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
                // close all exceptions
                anchor = null;
            }
        }
        if (session != null)
            session.throwOutput();
    }

    /// 
    /// <summary> * Closes their piece of the whole for the client indicated in the Session. These
    /// * external API's do not understand the architecture; this method makes sure the
    /// * O4GLDataTable closes the whole chain when they close just one of their outputs.</summary>
    /// 
    internal void  closeAll()
    {
        O4GLDataSet cur = null;
        if (session != null)
            cur = session.Anchor;
        while (cur != null)
        {
            try
            {
                cur.close(false, true);
                cur = null;
            }
            catch (ProDataException)
            {
                // close all exceptions
                cur = null;
            }
        }
        if (session != null)
            session.throwOutput();
    }

    /// 
    /// <summary> * This method closes the data table and reader.
    /// *
    ///  * @throws ProDataException
    ///  
    ///  </summary>
    public void  close()
    {
        if (allInvalid)
            closeAll();
        close(true, false);
    }

    /// 
    /// <summary> * This method closes the data table and reader.
    /// * @param readRemaing
    /// * @param noEndStreaming
    ///  
    ///  </summary>
    public void  close(bool readRemaining, bool noEndStreaming)
    {
        lock (this)
        {
            if (reader == null)
            {
                return ;
            }
            
            if (readRemaining)
            {
                while (this.Read())
                {
                }
            }
            
            reader = null;
            toDotNET = null;
        }
    }

    /// 
    /// <summary> * We aren't using the after image information, so just build the row...
    /// </summary>
    public System.Data.DataRow buildRowNoBI()
    {
        DataTableMetaData tSchema = getMetaData();
        int columns = tSchema.getColumnCount();

        // Get the values
        object[] colValues = new object[columns];
        for (int i = 1; i <= columns; i++)
        {
            object colValue = getObject(i);
            colValues[i - 1] = colValue;
        }
        
        System.Data.DataTable dt = DataTable;
        
        // Remove DefaultValue before loading the values into the row.
        System.Object[] savedDefaults = new System.Object[columns];
        for (int i = 0; i < columns; i++)
        {
            savedDefaults[i] = dt.Columns[i].DefaultValue;
            dt.Columns[i].DefaultValue = null;
        }
        
        System.Data.DataRow newRow = DataTable.NewRow();
        newRow.ItemArray = colValues;
        DataTable.Rows.Add(newRow);
        
        // Changes are not made to the VALRIVIA00329101
        // for the row
        newRow.AcceptChanges();
        
        // Restore the saved defaults
        for (int i = 0; i < columns; i++)
            dt.Columns[i].DefaultValue = savedDefaults[i];
        
        return newRow;
    }
    
    /// 
    /// <summary> * We are using the after image information
    /// </summary>
    public System.Data.DataRow buildRowBI()
    {
        DataTableMetaData tSchema = getMetaData();
        int columns = tSchema.getColumnCount();
        System.Data.DataRow dr = null;
        
        // Do we have any BI data
        bool hasBIData = reader.ColumnType == 17;
        if (!hasBIData)
        {
            return buildRowNoBI();
        }
        else
        {
            bool result = reader.GetNextColumn();
            if (!result)
            {
                throw new ClientException(2, JCMsg.jcMSG016, new Object[]{result.ToString()});
            }
            if (reader.ColumnType != 5)
            {
                throw new ClientException(2, JCMsg.jcMSG016, new Object[]{result.ToString()});
            }
            int bi = toDotNET.GetProInt();
            result = reader.GetNextColumn();
            int rejected = toDotNET.GetProInt();
            result = reader.GetNextColumn();
            byte[] rowid = toDotNET.GetProRaw();
            result = reader.GetNextColumn();
            if (!result)
            {
                throw new ClientException(2, JCMsg.jcMSG016, new Object[]{result.ToString()});
            }
            System.String errString = toDotNET.GetProString();
            
            // VALRIVIA00258822
            if ((rejected & 1) != 0 && errString.Equals(""))
                errString = "Unspecified error in Row";
            // UpdateType.Unmodified
            if (bi == 1)
            {
                // Do not process the row; build it and have the row deleted
                dr = buildRowNoBI();
                dr.BeginEdit();
                dr.Delete();
                dr.RowError = errString;

                dr.EndEdit();
                return dr;
            }
            
            // UpdateType.Modified
            else if (bi == 2)
            {
                dr = buildRowNoBI();
                
                // Read the next row in the temp-table which is the after image
                result = next();
                if (!result)
                {
                    throw new ClientException(2, JCMsg.jcMSG016, new Object[]{result.ToString()});
                }
                // this row was already there, so we need to do an update
                dr.BeginEdit();
                object[] colValues = new System.Object[columns];
                for (int i = 1; i <= columns; i++)
                {
                    System.Object colVal = getObject(i);
                    if (colVal == null)
                        colValues[i - 1] = System.Convert.DBNull;
                    else
                        colValues[i - 1] = colVal;
                }
                
                dr.ItemArray = colValues;
                dr.RowError = errString;
                dr.EndEdit();
                
                return dr;
            }
            
            // UpdateType.Add
            else if (bi == 3)
            {
                dr = DataTable.NewRow();
                
                // Read the next row in the temp-table which is the after image
                result = next();
                
                // Assign the values to the row
                object[] colValues = new System.Object[columns];
                for (int i = 1; i <= columns; i++)
                {
                    System.Object colVal = getObject(i);
                    if (colVal == null)
                        colValues[i - 1] = System.Convert.DBNull;
                    else
                        colValues[i - 1] = colVal;
                }
                
                dr.ItemArray = colValues;
                dr.RowError = errString;

                DataTable.Rows.Add(dr);
                return dr;
            }
            else
                throw new ClientException(2, JCMsg.jcMSG016, new Object[]{result.ToString()});
        }
    }
    
    /// 
    /// <summary> * Build a row for this data table...
    /// *
    ///  * Most of the before imaging logic has was removed here
    ///  * </summary>
    public System.Data.DataRow buildRow()
    {
        DataTableMetaData tSchema = getMetaData();
        if (!tSchema.BImageFlag)
        {
            return buildRowNoBI();
        }
        else
        {
            return buildRowBI();
        }
    }

    /// 
    /// <summary> * Fill in the dataset with values from the progress table
    ///  * 
    ///  </summary>
    public void  FillSelf()
    {
        // If we are already filled, just return
        if (isFilled)
            return ;
        
        DataTableMetaData tSchema = getMetaData();
        
        // Set the namespace and prefix that we got
        DataTable.Namespace = tSchema.XMLNamespace;
        DataTable.Prefix = tSchema.XMLPrefix;
        
        {
            PropertyCollection extProp = DataTable.ExtendedProperties;
            setExtendedProp(extProp, "PROGRESS.bimage_flag", tSchema.BImageFlag.ToString());
            setExtendedProp(extProp, "PROGRESS.bdata_source_mod", tSchema.ProDataSourceModified.ToString());
            setExtendedProp(extProp, "PROGRESS.brejected", tSchema.ProRejected.ToString());
            setExtendedProp(extProp, "PROGRESS.bundo", tSchema.ProUndo.ToString());
            if (tSchema.m_multiIxCols != null)
            {
                System.String nonUqIxs = GetNonUniqueIndexes(tSchema.m_multiIxCols);
                if (nonUqIxs != null)
                    setExtendedProp(extProp, "PROGRESS.nonUniqueIndexes", nonUqIxs);
            }
        }
        
        int row = 1;
        while (this.next())
        {
            // Add the row to the temp-table object in the data set
            System.Data.DataRow dr = buildRow();

            row++;
        }
        isFilled = true;
    }
    
    /// 
    /// <summary> * Get the next field from the current row of this table...
    ///  * 
    ///  </summary>
    public System.Object getObject(int columnIndex)
    {
        return getValue(columnIndex);
    }
    
    /// 
    /// <summary> * Core worker routine to get a value for this column.
    ///  * 
    ///  </summary>
    public virtual System.Object getValue(int pos)
    {
        validatePos(pos);
        positionCol(pos);
        
        if (isNull)
            return null;

        try
        {
            switch (schema.getProColumnType(pos))
            {
            
                case 1: // CHARACTER
                    return toDotNET.GetProString();
            
                case 4: // INTEGER
                    return toDotNET.GetProInt();

                case 41: // DFHANDLE
                    return toDotNET.GetProInt64();
                
                case 7: // INT64
                case 10: // HANDLE
                case 14:  // COM_HANDLE
                    return toDotNET.GetProInt64();
                
                case 11: // MEMPTR
                    return toDotNET.GetProMemptr();
                
                case 18: // BLOB
                    return toDotNET.GetProBLOB();

                case 19: // CLOB
                    return toDotNET.GetProCLOB();

                case 3: // LOGICAL
                    return toDotNET.GetProBoolean();
                
                case 2: // DATE
                    System.DateTime retvalDate = toDotNET.GetProDate();
                    return retvalDate;
                
                case 34: // DATETIME
                    System.DateTime retvalDateT = toDotNET.GetProDateTime();
                    return retvalDateT;
                    
                case 40: // DATETIME_TZ
                    System.DateTime retvalDateTZ = toDotNET.GetProDateTimeTZ();
                    return retvalDateTZ;
                   
                case 39: // LONGCHAR
                    return toDotNET.GetProLongChar();

                case 5: // DECIMAL
                    return toDotNET.getProDecimal(0);
                    
                case 8: // RAW
                case 13: // ROWID
                    return toDotNET.GetProRaw();
                                    
                default:
                    throw new ProDataException(new OutputSetException(), "S1000");
            
            }
        }
        catch (ClientException cliExc)
        {
            // no pending errors or explicit messages.
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return null;
        }
    }
    
    internal static ProDataException getOutConvertException(int fromType, System.String toType)
    {
        System.String fromType4GL = Parameter.proToName(fromType);
        System.Object[] par = new System.Object[]{fromType4GL, toType};
        OutputSetException ose = new OutputSetException(4, par);
        return new ProDataException(ose, "S1C00");
    }
    
    internal static ProDataException getProDataException(System.String msgStringId, System.String state, System.String param)
    {
        System.Object[] _params = new System.Object[]{param};
        OutputSetException ose = new OutputSetException(msgStringId, _params);
        return new ProDataException(ose, state);
    }
    
    internal static ProDataException getProDataException(System.String msgStringId, System.String state)
    {
        OutputSetException ose = new OutputSetException(msgStringId, (System.Object[]) null);
        return new ProDataException(ose, state);
    }
    
    internal static ProDataException getProDataException(System.String msgStringId, System.String state, System.String param, System.String param1, System.String param2)
    {
        System.Object[] _params = new System.Object[]{param, param1, param2};
        OutputSetException ose = new OutputSetException(msgStringId, _params);
        return new ProDataException(ose, state);
    }
    
    public virtual System.Byte[] getBytes(int field, int indx)
    {
        return getBytes(schema.fieldToColumn(field, indx));
    }
    public virtual long getLong(int field, int indx)
    {
        return GetInt64(schema.fieldToColumn(field, indx));
    }
    public virtual int getInt(int field, int indx)
    {
        return GetInt32(schema.fieldToColumn(field, indx));
    }
    public virtual decimal getDecimal(int field, int indx, int scale)
    {
        throw new System.Exception("Not Yet Implemented");
    }
    public virtual System.DateTime getDate(int field, int indx)
    {
        return GetDateTime(schema.fieldToColumn(field, indx));
    }
    public virtual System.Globalization.GregorianCalendar getGregorianCalendar(int field, int indx)
    {
        return getGregorianCalendar(schema.fieldToColumn(field, indx));
    }

    public virtual System.Object getObject(int field, int indx)
    {
        return getValue(schema.fieldToColumn(field, indx));
    }
    public virtual System.Byte[] getBytes(System.String field, int indx)
    {
        return getBytes(schema.fieldToColumn(field, indx));
    }
    public virtual long getLong(System.String field, int indx)
    {
        return GetInt64(schema.fieldToColumn(field, indx));
    }
    public virtual int getInt(System.String field, int indx)
    {
        return GetInt32(schema.fieldToColumn(field, indx));
    }
    public virtual decimal getDecimal(System.String field, int indx, int scale)
    {
        throw new System.Exception("Not Yet Implemented");
    }
    public virtual System.DateTime getDate(System.String field, int indx)
    {
        return GetDateTime(schema.fieldToColumn(field, indx));
    }
    public virtual System.Globalization.GregorianCalendar getGregorianCalendar(System.String field, int indx)
    {
        return getGregorianCalendar(schema.fieldToColumn(field, indx));
    }
    public virtual System.Object getObject(System.String field, int indx)
    {
        return getValue(schema.fieldToColumn(field, indx));
    }
    // didn't make sense to make this virtual as the other in the series, because this version
    // takes a column name rather than a field name.
    public System.Byte[] getBytes(System.String field)
    {
        return getBytes(schema.fieldToColumn(field));
    }
    public long getLong(System.String field)
    {
        return GetInt64(schema.fieldToColumn(field));
    }
    public int getInt(System.String field)
    {
        return GetInt32(schema.fieldToColumn(field));
    }
    public decimal getDecimal(System.String field, int scale)
    {
        throw new System.Exception("Not Yet Implemented");
    }
    public System.DateTime getDate(System.String field)
    {
        return GetDateTime(schema.fieldToColumn(field));
    }
    /// <summary>overloaded getDate(int) so that getDate(int,int) and getDate(int) call</summary>

    public System.DateTime getDate(int pos)
    {
        return GetDateTime(pos);
    }
    public virtual System.Globalization.GregorianCalendar getGregorianCalendar(System.String field)
    {
        return getGregorianCalendar(schema.fieldToColumn(field));
    }
    public System.Object getObject(System.String field)
    {
        return getValue(schema.fieldToColumn(field));
    }

    private byte[] getBytes0(int pos)
    {
        positionCol(pos);
        
        if (isNull)
            return null;

        try
        {
            return toDotNET.GetProRaw();
        }
        catch(ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return null;
        }
    }
    
    private System.String getString0(int pos)
    {
        positionCol(pos);
        
        if (isNull)
            return null;

        try
        {
            return toDotNET.GetProString();
        }
        catch (ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return null;
        }
    }
    
    private double getDouble0(int pos)
    {
        positionCol(pos);
        
        if (isNull)
            return 0.0;

        try
        {
            return toDotNET.GetProDouble();
        }
        catch (ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return 0.0;
        }
    }
    
    private decimal getDecimal0(int pos, int scale, bool noScale)
    {
        positionCol(pos);
        
        if (isNull)
            return 0;

        try
        {
            int this_scale = scale;
            return toDotNET.getProDecimal(this_scale);
        }
        catch (ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);

            return 0;
        }
    }
    
    private bool getBoolean0(int pos)
    {
        positionCol(pos);
        
        if (isNull)
            return false;

        try
        {
            return toDotNET.GetProBoolean();
        }
        catch (ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return false;
        }
    }
    
    private System.Object getDate0(int pos, int mode)
    {
        positionCol(pos);
        
        if (isNull)
            return null;

        try
        {
            System.DateTime val = toDotNET.GetProDate();
            return val;
        }
        catch (ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return null;
        }
    }
    
    private int getInt0(int pos)
    {
        positionCol(pos);
        
        if (isNull)
            return 0;

        try
        {
            return toDotNET.GetProInt();
        }
        catch (ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return 0;
        }
    }
    
    private long getInt640(int pos)
    {
        positionCol(pos);
        
        if (isNull)
            return 0;

        try
        {
            return toDotNET.GetProInt64();
        }
        catch (ClientException cliExc)
        {
            if (session != null)
                session.handleOutputErrors();
            ExceptionConverter.convertToProDataException(cliExc);
            return 0;
        }
    }
}
}
