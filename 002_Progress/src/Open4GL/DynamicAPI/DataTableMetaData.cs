/*
 * Describes the schema of one table parameter as an array of field descriptors, where a field with
 * extent n spans n consecutive columns and an extent of 0 means one plain column. Callers address
 * the schema either by 1-based field number, with one entry per definition, or by 1-based column
 * number, with extents expanded. setFieldDesc fills each field slot, records the running column
 * offset and registers the upper-cased name in nameTable. The first column-based call then lazily
 * builds the column-to-field and element-index arrays. getDataTableMetaData builds a schema from a
 * DataTable by folding runs of extent columns into single fields, the copy constructor flattens
 * another schema into plain columns, and validate compares two schemas and throws
 * SchemaValidationException on the first mismatch.
 */
namespace Progress.Open4GL.DynamicAPI
{
    using Progress.Open4GL.Exceptions;
    using System;
    using System.Data;
    
    public class DataTableMetaData : MetaDataBase, IProDataTableMetaData, IDataTable
    {
        
        /// <summary>
        /// One slot per field, indexed by field number minus 1. The array is sized at construction
        /// and starts with every slot null until setFieldDesc fills it.
        /// </summary>
        protected internal FieldDesc[] fields;
        
        /// <summary>
        /// Running total of columns. Each setFieldDesc call adds the field's extent, or 1 when the
        /// extent is 0. With fields A, B[3] and C this ends at 1 + 3 + 1 = 5, and getColumnCount
        /// returns this value.
        /// </summary>
        protected internal int numColumns;
        
        /// <summary>
        /// Maps a column to its field: entry column-1 holds the 0-based field index. It stays null
        /// until validateCol calls columnToField, and after that it is not rebuilt.
        /// </summary>
        private int[] columns;
        
        /// <summary>
        /// Parallel to columns: the 1-based element number of an extent column, or 0 for a plain
        /// column or a field of extent 1. getColumnName and getColumnCaption append it to the name
        /// when it is nonzero.
        /// </summary>
        protected internal int[] extentIndex;
        
        protected internal int uniqueId;
        
        protected internal string m_codePage;
        
        protected internal string m_bufferName;
        
        protected internal int m_numIndexes;
        
        /// <summary>
        /// Bit field behind the boolean properties below: 16 backs ProDataSourceModified, 8 backs
        /// ProRejected, and 1 is the inverse of ProUndo.
        /// </summary>
        protected internal int m_flag;
        
        protected internal string m_errorString;
        
        protected internal int m_originID;
        
        protected internal string m_multiIxCols;
        
        protected internal string m_XMLNamespace;
        
        protected internal string m_XMLPrefix;
        
        protected internal string m_strongTypeName;
        
        /// <summary>
        /// Maps the upper-cased field name to its 1-based field number, so nameToField lookups
        /// ignore case. setFieldDesc rejects a second field whose name differs only in case.
        /// </summary>
        protected internal ExternalHashtable nameTable;
        
        protected internal bool m_bimageFlag;
        
        /// <summary>
        /// Counts allocated field slots, not columns. For A, B[3] and C this is 3, while
        /// getColumnCount gives 5.
        /// </summary>
        public virtual int FieldCount =>
            this.fields.Length;            
        
        public DataTableMetaData(int id, int numFields, string strongTypeName, bool bimageFlag, string codePage, 
                                string bufferName, int numIndexes, int flag, string errorString, byte[] originID, string multiIxCols, 
                                string sourceStr, string XMLNamespace, string XMLPrefix) : 
                this(id, numFields, strongTypeName, bimageFlag, codePage, bufferName, numIndexes, flag, errorString, 
                    0, multiIxCols, sourceStr, XMLNamespace, XMLPrefix)
        {
        }
        
        /// <summary>
        /// Leaves code page, error string and source at null, and flag and origin ID at 0.
        /// </summary>
        public DataTableMetaData(int id, string bufferName, int numFields, bool bimageFlag, int numIndexes, 
                                    string multiIxCols, string XMLNamespace, string XMLPrefix, string strongTypeName) : 
                this(id, numFields, strongTypeName, bimageFlag, null, bufferName, numIndexes, 0, null, 0, multiIxCols, 
                                null, XMLNamespace, XMLPrefix)
        {
        }
        
        /// <summary>
        /// Field slots start null and numColumns at 0. Every field 1..numFields has to be set
        /// through setFieldDesc before any column-based call, because columnToField reads the
        /// Extent of every slot.
        /// </summary>
        public DataTableMetaData(int id, int numFields, string strongTypeName, bool bimageFlag, string codePage, 
                            string bufferName, int numIndexes, int flag, string errorString, int originID, string multiIxCols, 
                            string sourceStr, string XMLNamespace, string XMLPrefix) : base(0)
        {
            this.fields = new FieldDesc[numFields];
            this.uniqueId = id;
            this.numColumns = 0;
            this.columns = null;
            this.extentIndex = null;
            this.m_strongTypeName = strongTypeName;
            this.m_bimageFlag = bimageFlag;
            this.nameTable = new ExternalHashtable();
            this.m_codePage = codePage;
            this.m_bufferName = bufferName;
            this.m_numIndexes = numIndexes;
            this.m_flag = flag;
            this.m_errorString = errorString;
            this.m_originID = originID;
            this.m_multiIxCols = multiIxCols;
            this.m_XMLNamespace = XMLNamespace;
            this.m_XMLPrefix = XMLPrefix;
        }
        
        /// <summary>
        /// Same starting state as the full constructor, with every table-level attribute left at
        /// null or 0.
        /// </summary>
        public DataTableMetaData(int id, int numFields, string strongTypeName, bool bimageFlag) : base(0)
        {
            this.fields = new FieldDesc[numFields];
            this.uniqueId = id;
            this.numColumns = 0;
            this.columns = null;
            this.extentIndex = null;
            this.m_strongTypeName = strongTypeName;
            this.m_bimageFlag = bimageFlag;
            this.nameTable = new ExternalHashtable();
            this.m_codePage = null;
            this.m_bufferName = null;
            this.m_numIndexes = 0;
            this.m_flag = 0;
            this.m_errorString = null;
            this.m_originID = 0;
            this.m_multiIxCols = null;
            this.m_XMLNamespace = null;
            this.m_XMLPrefix = null;
        }
        
        /// <summary>
        /// Shorthand for a table with no before-image flag.
        /// </summary>
        public DataTableMetaData(int id, int numFields, string strongTypeName) : 
                this(id, numFields, strongTypeName, false)
        {
        }
        
        /// <summary>
        /// Builds one plain field per column of mdata, so an extent field there becomes separate
        /// extent-0 fields named with their element suffix, such as B1, B2 and B3. The table-level
        /// attributes are copied, while uniqueId is reset to 0.
        /// </summary>
        public DataTableMetaData(DataTableMetaData mdata) : base(0)
        {
            try
            {
                int numCols = mdata.getColumnCount();
                this.fields = new FieldDesc[numCols];
                this.uniqueId = 0;
                this.numColumns = 0;
                this.columns = null;
                this.extentIndex = null;
                this.m_strongTypeName = mdata.m_strongTypeName;
                this.m_bimageFlag = mdata.m_bimageFlag;
                this.nameTable = new ExternalHashtable();
                this.m_codePage = mdata.m_codePage;
                this.m_bufferName = mdata.m_bufferName;
                this.m_numIndexes = mdata.m_numIndexes;
                this.m_flag = mdata.m_flag;
                this.m_errorString = mdata.m_errorString;
                this.m_originID = mdata.m_originID;
                this.m_multiIxCols = mdata.m_multiIxCols;
                this.m_XMLNamespace = mdata.m_XMLNamespace;
                this.m_XMLPrefix = mdata.m_XMLPrefix;
                int sqlType;
                int proType;
                int column = 1;
                // Columns of mdata are 1-based, and here each column number is also used as the
                // new field number.
                while (column <= numCols)
                {
                    sqlType = mdata.getSQLColumnType(column);
                    // Translates the source column's SQL type code into the type code this class
                    // stores. Only the seven listed codes are accepted.
                    switch (sqlType)
                    {
                        case 3:
                            proType = 4;
                            
                            break;
                        case 20:
                            proType = 41;
                            
                            break;
                        case 14:
                            proType = 5;
                            
                            break;
                        case 201:
                            proType = 1;
                            
                            break;
                        case 11:
                            proType = 3;
                            
                            break;
                        case 7:
                            proType = 2;
                            
                            break;
                        case 204:
                            proType = 8;
                            
                            break;
                            
                        // An unlisted code builds the jcMSG141 message with that code and rethrows
                        // its text as a ProDataException.
                        default:
                            object[] exMsgVals = new object[1];
                            exMsgVals[0] = sqlType;
                            Progress.Open4GL.Exceptions.Open4GLException e = new Progress.Open4GL.Exceptions.Open4GLException(
                                                                          Progress.Message.JCMsg.jcMSG141, exMsgVals, true);
                            throw new ProDataException(e.Message);
                            
                    }
                    // Extent 0 makes every copied field a single column. getColumnName supplies
                    // the suffixed name for former extent elements.
                    this.setFieldDesc(column, mdata.getColumnName(column), 0, proType);
                    column = column + 1;
                }
            }    
            catch (System.Data.OleDb.OleDbException oleE)
            {
                // OLE DB failures raised while reading mdata are rethrown as ProDataException,
                // with the original as inner exception.
                throw new ProDataException(oleE.ToString(), oleE);
            }
        }

        /// <summary>
        /// Leaves every member at its default, including a null fields array and a null nameTable,
        /// so the caller must set them before any method here is used.
        /// </summary>
        internal DataTableMetaData() : base(0)
        {
        }
        
        /// <summary>
        /// Creates a column of type t, stores the field name in its ExtendedProperties under
        /// "PROGRESS.fieldName", and then adds it to dt.
        /// </summary>
        public static void AddDataColumn(DataTable dt, string columnName, Type t, string fieldName)
        {
            DataColumn dc = new DataColumn(columnName, t);
            dc.ExtendedProperties.Add("PROGRESS.fieldName", fieldName);
            dt.Columns.Add(dc);
        }
        
        /// <summary>
        /// field is 1-based. An out-of-range value writes a stack trace to standard error and
        /// throws error 7215. The new descriptor receives the current numColumns as its starting
        /// offset, which then advances by the extent or by 1. Filling A, B[3] and C in order passes
        /// offsets 0, 1 and 4 and leaves numColumns at 5.
        /// </summary>
        public virtual FieldDesc setFieldDesc(int field, string name, int extents, int proType, int position, 
                               int user_order, int flag, string initial_value, string caption, int xml_mapping, 
                               string extendedProps, string helpStr)
        {
            object n;
            if ((field < 1) || (field > this.fields.Length))
            {
                Open4GLError e = new Open4GLError(7215, null);
                SupportClass.WriteStackTrace(e, System.Console.Error);
                throw e;
            }
            this.fields[(field - 1)] = 
                new FieldDesc(name, extents, proType, this.numColumns, position, user_order, flag, initial_value, 
                                caption, xml_mapping, extendedProps, helpStr);
            int n_0 = 1;
            if (extents != 0)
            {
                n_0 = extents;
            }
            numColumns = (numColumns + n_0);
            // put returns the previous value, so a non-null result means the name, compared in
            // upper case, was already used. Error 7221 is thrown by then, after the slot and
            // numColumns have already been updated.
            n = this.nameTable.put(name.ToUpper(), field);
            if (n != null)
            {
                Open4GLError e = new Open4GLError(7221, new object[] {name});
                throw e;
            }
            return this.fields[(field - 1)];
        }
        
        /// <summary>
        /// Same as the full overload, but with defaults: position field+1, user order field-1, flag
        /// 0, no initial value, no XML mapping or extended props, and both caption and help string
        /// equal to name.
        /// </summary>
        public virtual FieldDesc setFieldDesc(int field, string name, int extents, int proType)
        {
            object n;
            if ((field < 1) || (field > this.fields.Length))
            {
                Open4GLError e = new Open4GLError(7215, null);
                SupportClass.WriteStackTrace(e, System.Console.Error);
                throw e;
            }
            this.fields[(field - 1)] = 
                new FieldDesc(name, extents, proType, this.numColumns, (field + 1), (field - 1), 0, null, name, 
                    0, null, name);
            int n_0 = 1;
            if (extents != 0)
            {
                n_0 = extents;
            }
            numColumns = (numColumns + n_0);
            n = nameTable.put(name.ToUpper(), field);
            if (n != null)
            {
                Open4GLError e = new Open4GLError(7221, new object[] {name});
                throw e;
            }
            return this.fields[(field - 1)];
        }
        
        /// <summary>
        /// Builds a schema from dt in two passes. Adjacent extent columns sharing an array field
        /// name are folded into one field, written into a temporary sized for one field per column.
        /// The filled prefix is then copied into an exactly sized instance. For columns A, B1, B2,
        /// B3 and C, with B as an extent, A becomes field 1, the run B1..B3 becomes field 2 with
        /// extent 3 once C ends it, and C becomes field 3. That gives 3 fields and 5 columns.
        /// </summary>
        public static DataTableMetaData getDataTableMetaData(DataTable dt, int parmNum, int inOut, string strongTypeName)
        {
            string curExtCol = null;
            string extCol = null;
            int curExtType = 0;
            int curExtFlag = 0;
            int pseudoId = 1;
            // A null table yields a null schema rather than an exception.
            if (dt == null)
            {
                return null;
            }
            bool bimageFlag = ProDataTable.GetBImageFlag(dt);
            DataColumn[] pKeys = dt.PrimaryKey;
            DataColumn pKey = null;
            // Only a single-column primary key is tracked. With a composite key or no key, pKey
            // stays null.
            if (pKeys.Length == 1)
            {
                pKey = pKeys[0];
            }
            
            int curExtDim = 0;
            int col = 1;
            int extFlag = 0;
            DataColumn dc = null;
            int proType = 0;
            bool extentCol = false;
            DataTableMetaData tempdtmd = new DataTableMetaData(pseudoId = pseudoId + 1, dt.Columns.Count, 
                                                                                 strongTypeName, bimageFlag);
            DataTableMetaData newdtmd;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                dc = dt.Columns[i];
                // A type code attached to the column wins. When it is 0, the code is derived from
                // the column's .NET data type.
                proType = ProDataTable.GetColumnProType(dc);
                if (proType == 0)
                {
                    proType = DotNETDataType.getProType(dc.DataType);
                }
                extentCol = ProDataTable.IsExtentColumn(dc);
                // A unique column is flagged IS_UNIQUE unless it is the sole primary key column.
                // Every other column gets a flag of 0.
                if (!dc.Equals(pKey) && dc.Unique)
                {
                    extFlag = extFlag | FieldDesc.IS_UNIQUE;
                }
                else
                {
                    extFlag = 0;
                }
                // The first extent column of a run opens it: the run keeps its name, type and
                // flag, and its element count starts at 1.
                if (((curExtCol == null) 
                            && (extentCol == true)))
                {
                    curExtCol = ProDataTable.GetArrayFieldName(dc);
                    extCol = ProDataTable.GetArrayFieldName(dc);
                    curExtType = proType;
                    curExtFlag = extFlag;
                    curExtDim++;
                }
                else if (((curExtCol != null) 
                            && (extentCol == true)))
                {
                    extCol = ProDataTable.GetArrayFieldName(dc);
                    // A different array name ends the current run. The run is emitted as one field
                    // with the accumulated extent, and a new run starts from this column.
                    if (extCol != curExtCol)
                    {
                        tempdtmd.setFieldDesc(col, curExtCol, curExtDim, curExtType, (col + 1), (col - 1), 
                                            curExtFlag, "", "", 0, "", "");
                        col++;
                        curExtCol = ProDataTable.GetArrayFieldName(dc);
                        curExtType = proType;
                        curExtFlag = extFlag;
                        curExtDim = 1;
                    }
                    else
                    {
                        // Another element of the same array only increases the run's extent.
                        curExtDim++;
                    }
                }
                else if (((curExtCol != null) 
                            && (extentCol != true)))
                {
                    // A plain column after a run first emits the pending run and then itself. The
                    // reset extent of 0 makes it a single column.
                    tempdtmd.setFieldDesc(col, curExtCol, curExtDim, curExtType, (col + 1), (col - 1), curExtFlag, 
                                                        "", "", 0, "", "");
                    col++;
                    // Reset all of the "extent counters"
                    curExtCol = null;
                    curExtFlag = 0;
                    curExtDim = 0;
                    tempdtmd.setFieldDesc(col, dc.ColumnName, curExtDim, proType, (col + 1), (col - 1), extFlag, "", 
                                            "", 0, "", "");
                    col++;
                }
                else
                {
                    // A plain column with no open run. curExtDim is always 0 here, because it is
                    // reset whenever curExtCol becomes null.
                    curExtCol = null;
                    tempdtmd.setFieldDesc(col, dc.ColumnName, curExtDim, proType, (col + 1), (col - 1), extFlag, "", 
                                                        "", 0, "", "");
                    col++;
                }
            }
            // Fix up from last extent processed
            if (curExtCol != null)
            {
                // A run that reaches the last column has not been emitted by the loop, so it is
                // written here.
                tempdtmd.setFieldDesc(col, curExtCol, curExtDim, curExtType, (col + 1), (col - 1), curExtFlag, 
                                                    "", "", 0, "", "");
                col++;
            }
            // col points one past the last field written, so decrementing it gives the field
            // count, such as 3 in the example.
            col--;
            // The trimmed copy takes over the temporary's field descriptors, column total and name
            // table. Its columns array starts null and is built from the trimmed fields on first
            // use.
            newdtmd = new DataTableMetaData(pseudoId = pseudoId + 1, col, strongTypeName, bimageFlag);
            for (int j = 0; j < col; j++)
            {
                newdtmd.fields[j] = tempdtmd.fields[j];
            }
            newdtmd.numColumns = tempdtmd.numColumns;
            newdtmd.nameTable = tempdtmd.nameTable;
            return newdtmd;
        }
         
        /// <summary>
        /// Returns true when both references are the same, including both null, and false when only
        /// one is null. Any difference in column count, before-image flag, strong type name or a
        /// column's type throws SchemaValidationException. The message carries parmNum and
        /// procedureName.
        /// </summary>
        public static bool validate(int parmNum, DataTableMetaData dtmd1, DataTableMetaData dtmd2, string procedureName)
        {
            if ((dtmd1 == dtmd2))
            {
                return true;
            }
            else if ((dtmd1 == null))
            {
                return false;
            }
            else if ((dtmd2 == null))
            {
                return false;
            }
            // Counts are compared in expanded columns, so A, B[3] against A, B1, B2, B3 passes
            // this check at 4 columns each.
            if ((dtmd1.getColumnCount() != dtmd2.getColumnCount()))
            {
                throw new SchemaValidationException(Progress.Message.JCMsg.jcMSG195, new object[] {
                            parmNum, 
                            procedureName, 
                            "Column count", 
                            dtmd2.getColumnCount().ToString(), 
                            dtmd1.getColumnCount().ToString()});
            }
            if ((dtmd1.m_bimageFlag != dtmd2.m_bimageFlag))
            {
                throw new SchemaValidationException(Progress.Message.JCMsg.jcMSG195, new object[] {
                            parmNum, 
                            procedureName, 
                            "BEFORE-IMAGE Flag", 
                            dtmd2.m_bimageFlag.ToString(), 
                            dtmd1.m_bimageFlag.ToString()});
            }
            // A null strong type name is compared as an empty string, so null and "" count as
            // equal.
            string dtStrongTypeName1 = ((dtmd1.StrongTypeName != null) 
                                    ? dtmd1.StrongTypeName : "");
            string dtStrongTypeName2 = ((dtmd2.StrongTypeName != null) 
                                    ? dtmd2.StrongTypeName : "");
            if (!dtStrongTypeName1.Equals(dtStrongTypeName2))
            {
                throw new SchemaValidationException(Progress.Message.JCMsg.jcMSG195, new object[] {
                            parmNum, 
                            procedureName, 
                            "Strong type name", 
                            dtStrongTypeName1, 
                            dtStrongTypeName2});
            }
            int i;
            int type1;
            int type2;
            // Types are compared column by column, with extent elements expanded. The message
            // names the 1-based column and converts both type codes through Parameter.proToName.
            for (i = 1; (i <= dtmd1.getColumnCount()); i++)
            {
                type1 = dtmd1.getColumnType(i);
                type2 = dtmd2.getColumnType(i);
                if ((type1 != type2))
                {
                    throw new SchemaValidationException(Progress.Message.JCMsg.jcMSG196, new object[] {
                                parmNum, 
                                procedureName, 
                                i, 
                                Parameter.proToName(type2), 
                                Parameter.proToName(type1)});
                }
            }
            return true;
        }
        #region Properties

        /// <summary>
        ///     Gets/sets the var in which the Strong type name is set
        /// </summary>
        public string StrongTypeName
        {
            get { return m_strongTypeName; }
            set { m_strongTypeName = value; }
        }

        
        /// <summary>
        ///     Gets/sets the var in which the BImage Flag is set
        /// </summary>
        public bool BImageFlag
        {
            get { return m_bimageFlag; }
            set { m_bimageFlag = value; }
        }


        /// <summary>
        ///     Gets/sets the code page on the database table.
        /// </summary>
        public string CodePage
        {
            get { return m_codePage; }
            set { m_codePage = value; }
        }


        /// <summary>
        ///     Gets/sets the buffer name on the database table.
        /// </summary>
        public string BufferName
        {
            get { return m_bufferName; }
            set { m_bufferName = value; }
        }


        /// <summary>
        ///     Gets/sets the error string (an error string for all rows)
        ///     on the database table.
        /// </summary>
        public string ErrorString
        {
            get { return m_errorString; }
            set { m_errorString = value; }
        }


        /// <summary>
        ///     Gets/sets the multi-index columns on the database table.
        /// </summary>
        public string MultiIxCols
        {
            get { return m_multiIxCols; }
            set { m_multiIxCols = value; }
        }


        /// <summary>
        ///     Gets/sets the XML namespace specification if this
        ///     temp-table has one.
        /// </summary>
        public string XMLNamespace
        {
            get { return m_XMLNamespace; }
            set { m_XMLNamespace = value; }
        }


        /// <summary>
        ///     Gets/sets the XML prefix specification if this temp-table
        ///     has one.
        /// </summary>
        public string XMLPrefix
        {
            get { return m_XMLPrefix; }
            set { m_XMLPrefix = value; }
        }


        /// <summary>
        ///     Gets/sets the # of index fields on the database table.
        /// </summary>
        public int NumIndexes
        {
            get { return m_numIndexes; }
            set { m_numIndexes = value; }
        }
        
        
        /// <summary>
        ///     Gets/sets the origin ID to the database table.
        /// </summary>
        public int OriginID
        {
            get { return m_originID; }
            set { m_originID = value; }
        }


        /// <summary>
        ///     Gets/sets the Flag of the database table.
        /// </summary>
        public int Flag
        {
            get { return m_flag; }
            set { m_flag = value; }
        }


        /// <summary>
        ///    Gets/sets the ProDataSourceModified Flag.
        /// </summary>
        public bool ProDataSourceModified
        {
            // Reads and writes bit 16 of m_flag and leaves the other bits unchanged.
            get
            {
                if ((m_flag & 16) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                    m_flag = (m_flag | 16);
                else
                    m_flag = (m_flag & ~16);
            }
        }


        /// <summary>
        ///    Gets/sets the ProRejected Flag.
        /// </summary>
        public bool ProRejected
        {
            // Reads and writes bit 8 of m_flag.
            get
            {
                if ((m_flag & 8) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                    m_flag = (m_flag | 8);
                else
                    m_flag = (m_flag & ~8);
            }
        }
        
        
        /// <summary>
        ///    Gets/sets the ProUndo Flag.
        /// </summary>
        public bool ProUndo
        {
            // Inverted: a set bit 1 means ProUndo is false. A flag of 0 therefore reads as true.
            get
            {
                if ((m_flag & 1) != 0)
                    return false;
                else
                    return true;
            }
            set
            {
                if (value == false)
                    m_flag = (m_flag | 1);
                else
                    m_flag = (m_flag & ~1);
            }
        }
        #endregion
        
        /// <summary>
        /// An unknown name, reported as 0 by nameToField, throws jcMSG049 with state S1002.
        /// Otherwise it resolves through the numeric overload.
        /// </summary>
        internal int fieldToColumn(string name, int indx)
        {
            int f;
            f = nameToField(name);
            if ((f == 0))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG049, "S1002", 
                                                        name);
            }
            return fieldToColumn(f, indx);
        }
        
        /// <summary>
        /// Index 0 is only accepted for a field with extent 0.
        /// </summary>
        internal int fieldToColumn(string name)
        {
            return fieldToColumn(name, 0);
        }
        
        /// <summary>
        /// Returns the 1-based field number, or 0 when the name is unknown. Case is ignored because
        /// both sides are upper-cased.
        /// </summary>
        internal int nameToField(string name)
        {
            object fieldObj;
            fieldObj = nameTable.get(name.ToUpper());
            if ((fieldObj == null))
            {
                return 0;
            }
            return ((int)(fieldObj));
        }
        
        /// <summary>
        /// Expands fields into columns. For A, B[3] and C, columns becomes [0,1,1,1,2] and
        /// extentIndex becomes [0,1,2,3,0]. Its length is numColumns, so the field extents must add
        /// up to that total.
        /// </summary>
        internal void columnToField()
        {
            int count;
            int dim;
            this.columns = new int[this.numColumns];
            this.extentIndex = new int[this.numColumns];
            count = 0;
            for (int field = 0; (field < fields.Length); field = (field + 1))
            {
                dim = fields[field].Extent;
                if ((dim == 0))
                {
                    this.extentIndex[count] = 0;
                    columns[count++] = field;
                }
                else
                {
                    int indx;
                    for (indx = 0; (indx < dim); indx = (indx + 1))
                    {
                        // A field of extent 1 occupies one column with index 0, so its column name
                        // carries no suffix.
                        this.extentIndex[count] = ((dim == 1) 
                                        ? 0 : (indx + 1));
                        this.columns[count++] = field;
                    }
                }
            }
        }
        
        /// <summary>
        /// column is 1-based and must lie in 1..numColumns. The mapping is built on the first call
        /// and reused afterwards.
        /// </summary>
        protected internal void validateCol(int column)
        {
            if ((this.columns == null))
            {
                columnToField();
            }
            if (((column < 1) 
                        || (column > this.columns.Length)))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG010, "S1002", column.ToString());
            }
            if ((fields[this.columns[(column - 1)]] == null))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG010, "S1002", column.ToString());
            }
        }
        
        /// <summary>
        /// Returns false, rather than throwing, for an out-of-range number or an unset slot.
        /// Callers choose whether to throw jcMSG011 or return null.
        /// </summary>
        private bool validateFld(int field)
        {
            if (((field < 1) 
                        || (field > this.fields.Length)))
            {
                return false;
            }
            if ((this.fields[(field - 1)] == null))
            {
                return false;
            }
            return true;
        }
        
        public virtual int getProColumnType(int column)
        {
            validateCol(column);
            return fields[this.columns[(column - 1)]].Type;
        }
        
        public virtual int getProColumnExtent(int column)
        {
            validateCol(column);
            return fields[this.columns[(column - 1)]].Extent;
        }
        
        /// <summary>
        /// Turns a field number and 1-based element index into a 1-based column number. Index 0 is
        /// allowed only for extent 0 and then counts as 1.
        /// </summary>
        internal int fieldToColumn(int field, int indx)
        {
            string n;
            string indxName;
            string fldName;
            FieldDesc fldDesc;
            int extent;
            fldDesc = this.getFieldDesc(field);
            if ((fldDesc == null))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            extent = fldDesc.Extent;
            n = extent.ToString();
            indxName = indx.ToString();
            fldName = fldDesc.Name;
            if ((indx == 0))
            {
                if ((extent == 0))
                {
                    indx++;
                }
                else
                {
                    throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG044, "S1002", fldName);
                }
            }
            // Negative indexes fail here. Index 0 only reaches this point after being raised to 1.
            if ((indx < 1))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG045, "S1002", fldName);
            }
            // Above the extent: a plain field with index 2 or more throws jcMSG047, and an extent
            // field past its size throws jcMSG046. A plain field with index 1 passes.
            if ((indx > extent))
            {
                if (((extent > 0) 
                            || (indx > 1)))
                {
                    if ((extent == 0))
                    {
                        throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG047, 
                                        "S1002", fldName);
                    }
                    throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG046, 
                                    "S1002", fldName, n, indxName);
                }
            }
            // Adds the element index to the field's NumColumns offset. For B[3], set with offset
            // 1, element 2 gives column 3.
            return (fldDesc.NumColumns + indx);
        }
        
        public virtual int getFieldProType(int field)
        {
            if ((validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", 
                                                field.ToString());
            }
            return this.fields[(field - 1)].Type;
        }
        
        public virtual int getColumnProType(int column)
        {
            validateCol(column);
            return fields[this.columns[(column - 1)]].Type;
        }
        
        public virtual string getFieldDotNETTypeName(int field)
        {
            if ((validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, 
                                    "S1002", field.ToString());
            }
            return this.fields[(field - 1)].DotNETType;
        }
        
        public virtual string getColumnDotNETTypeName(int column)
        {
            validateCol(column);
            return fields[this.columns[(column - 1)]].DotNETType;
        }
        
        /// <summary>
        /// Returns null instead of throwing for an invalid field. fieldToColumn relies on this to
        /// raise its own message.
        /// </summary>
        internal FieldDesc getFieldDesc(int field)
        {
            if ((this.validateFld(field) == false))
            {
                return null;
            }
            return this.fields[(field - 1)];
        }
        
        public virtual int getFieldExtent(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", 
                                                field.ToString());
            }
            return this.fields[(field - 1)].Extent;
        }
        
        public override int getColumnCount()
        {
            return this.numColumns;
        }
        
        /// <summary>
        /// Extent elements get their 1-based element number appended. For B[3], column 3 is named
        /// "B2".
        /// </summary>
        public override string getColumnName(int column)
        {
            string n;
            validateCol(column);
            n = fields[this.columns[(column - 1)]].Name;
            if ((this.extentIndex[(column - 1)] != 0))
            {
                n = (n + this.extentIndex[(column - 1)].ToString());
            }
            return n;
        }
        
        public virtual bool IsColumnUnique(int column)
        {
            validateCol(column);
            bool l;
            l = fields[this.columns[(column - 1)]].IsUnique;
            return l;
        }
        
        public virtual string getFieldName(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", 
                                        field.ToString());
            }
            return this.fields[(field - 1)].Name;
        }
        
        public virtual int getPosition(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            return this.fields[(field - 1)].Position;
        }
        
        public virtual int getColumnPosition(int column)
        {
            validateCol(column);
            return fields[this.columns[(column - 1)]].Position;
        }
        
        public virtual void setPosition(int field, int value)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", 
                                                    field.ToString());
            }
            this.fields[(field - 1)].Position = value;
        }
        
        public virtual int getUserOrder(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            return this.fields[(field - 1)].UserOrder;
        }
        
        public virtual void setUserOrder(int field, int value)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", 
                                                    field.ToString());
            }
            this.fields[(field - 1)].UserOrder = value;
        }
        
        public virtual int getColumnUserOrder(int column)
        {
            validateCol(column);
            return fields[this.columns[(column - 1)]].UserOrder;
        }
        
        public virtual int getFlag(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            return this.fields[(field - 1)].Flag;
        }
        
        public virtual string getInitialValue(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", 
                                                        field.ToString());
            }
            return this.fields[(field - 1)].InitialValue;
        }
        
        public virtual void setInitialValue(int field, string value)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            this.fields[(field - 1)].InitialValue = value;
        }
        
        public virtual string getColumnInitialValue(int column)
        {
            validateCol(column);
            return fields[this.columns[(column - 1)]].InitialValue;
        }
        
        /// <summary>
        /// The caption gets the same element suffix as getColumnName, such as "B2".
        /// </summary>
        public virtual string getColumnCaption(int column)
        {
            string n;
            validateCol(column);
            n = fields[this.columns[(column - 1)]].Caption;
            if ((this.extentIndex[(column - 1)] != 0))
            {
                n = (n + this.extentIndex[(column - 1)].ToString());
            }
            return n;
        }
        
        public virtual string getCaption(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            return this.fields[(field - 1)].Caption;
        }
        
        public virtual void setCaption(int field, string value)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            this.fields[(field - 1)].Caption = value;
        }
        
        public virtual int getXMLMapping(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            return this.fields[(field - 1)].XMLMapping;
        }
        
        public virtual void setXMLMapping(int field, int value)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            this.fields[(field - 1)].XMLMapping = value;
        }
        
        public virtual int getColumnXMLMapping(int column)
        {
            validateCol(column);
            return this.fields[this.columns[(column - 1)]].XMLMapping;
        }
        
        /// <summary>
        /// Maps the DataColumn mapping kinds to codes 0..3. getColumnXMLMappingType applies the
        /// reverse mapping.
        /// </summary>
        public virtual int getProXMLMapping(MappingType mapType)
        {
            switch (mapType)
            {
                case MappingType.Element:
                    return 0;
                    
                case MappingType.Attribute:
                    return 1;
                    
                case MappingType.SimpleContent:
                    return 2;
                    
                case MappingType.Hidden:
                    return 3;

                default:
                    throw new Progress.Open4GL.Exceptions.Open4GLException("Invalid xml column mapping");
            }
        }
        
        /// <summary>
        /// A stored mapping outside 0..3 throws Open4GLException.
        /// </summary>
        public virtual MappingType getColumnXMLMappingType(int column)
        {
            switch (this.getColumnXMLMapping(column))
            {
                case 0:
                    return MappingType.Element;
                    
                case 1:
                    return MappingType.Attribute;
                    
                case 2:
                    return MappingType.SimpleContent;
                    
                case 3:
                    return MappingType.Hidden;
                    
                default:
                    throw new Progress.Open4GL.Exceptions.Open4GLException("Invalid xml column mapping");
            }
        }

        public virtual string getExtendedProps(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            return this.fields[(field - 1)].ExtendedProps;
        }
        
        public virtual string getHelpStr(int field)
        {
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", field.ToString());
            }
            return this.fields[(field - 1)].HelpStr;
        }
        
        /// <summary>
        /// Read by the copy constructor to pick each new field's type.
        /// </summary>
        public int getSQLColumnType(int column)
        {
            validateCol(column);
            int sqlType;
            sqlType = fields[this.columns[(column - 1)]].SqlType;
            return sqlType;
        }
        
        public override int getColumnType(int column)
        {
            validateCol(column);
            int proType;
            proType = fields[this.columns[(column - 1)]].Type;
            return proType;
        }
        
        public override string getColumnTypeName(int column)
        {
            string typeName;
            validateCol(column);
            typeName = fields[this.columns[(column - 1)]].TypeName;
            return typeName;
        }
        
        public virtual string getFieldTypeName(int field)
        {
            string typeName;
            if ((this.validateFld(field) == false))
            {
                throw O4GLDataTable.getProDataException(Progress.Message.JCMsg.jcMSG011, "S1002", 
                                                        field.ToString());
            }
            typeName = this.fields[(field - 1)].TypeName;
            return typeName;
        }
        
        /// <summary>
        /// Traces every field in field order. A field with extent n is printed once, not n times.
        /// </summary>
        internal void print(Tracer tracer)
        {
            int numFields;
            numFields = fields.Length;
            int field = 1;
            while ((field <= numFields))
            {
                this.fields[(field - 1)].print(tracer);
                field = (field + 1);
            }
        }
        /// <summary>
        /// This and the following column queries throw the shared O4GLDataTable.ProDataException
        /// instead of returning a value.
        /// </summary>
        public override bool isCaseSensitive(int column)
        {
            throw O4GLDataTable.ProDataException;
        }
        
        public override bool isSearchable(int column)
        {
            throw O4GLDataTable.ProDataException;
        }
        
        public override bool isCurrency(int column)
        {
            throw O4GLDataTable.ProDataException;
        }
        
        public override string getTableName(int column)
        {
            throw O4GLDataTable.ProDataException;
        }

        // Documentation for this method inherited from IDataTable.
        public virtual string getColumnClassName(int column)
        {
            throw O4GLDataTable.ProDataException;
        }
    }
}
