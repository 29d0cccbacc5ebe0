/*
 * Holds the description of a ProDataSet parameter: header fields, a list of table indicators and a
 * list of relation meta data. The two add methods append to their array and keep the matching
 * count property equal to the array's length. getDataSetMetaData builds one from a
 * System.Data.DataSet. validate compares two descriptions table by table.
 */
namespace Progress.Open4GL.DynamicAPI
{
    using System;
    using System.Data;
    using Progress.Open4GL.Exceptions;

    /// <summary>
    /// Describes a ProDataSet parameter: its header, the meta data of its
    /// tables (dtmdi) and of its relations (drmd).
    /// </summary>
    public class DataSetMetaData : MetaDataBase, IProDataSetMetaData
    {
        /// <summary>
        /// Both arrays start empty, not null, and grow by one element for each add call.
        /// </summary>
        public DataTableMetaDataIndicator[] dtmdi = new DataTableMetaDataIndicator[0];
        public DataRelationMetaData[] drmd = new DataRelationMetaData[0];

        private int m_id;

        public DataSetMetaData(int id) : base(1)
        {
            m_id = id;
        }

        public DataSetMetaData(int id, string dataSetName, int parmNum, int inOut, string strongTypeName) : base(1)
        {
            m_id = id;
            DataSetName = dataSetName;
            ParmNum = parmNum;
            InOut = inOut;
            StrongTypeName = strongTypeName;
        }

        /// <summary>
        /// Only addDataTable keeps this count equal to dtmdi.Length. If a caller sets it higher,
        /// validate indexes past the end of dtmdi.
        /// </summary>
        public int TableCount { get; set; }
        public int NumRelations { get; set; }
        public string CodePage { get; set; }
        public string DataSetName { get; set; }
        public int ParmNum { get; set; }
        public int InOut { get; set; }
        public int Flags { get; set; }
        public string XMLNamespace { get; set; }
        public string XMLPrefix { get; set; }
        public string ExtendedProperties { get; set; }
        public string StrongTypeName { get; set; }

        /// <summary>The DataSet's Namespace, sent and received as XMLNamespace.</summary>
        public string Namespace
        {
            get { return XMLNamespace; }
            set { XMLNamespace = value; }
        }

        /// <summary>The DataSet's Prefix, sent and received as XMLPrefix.</summary>
        public string Prefix
        {
            get { return XMLPrefix; }
            set { XMLPrefix = value; }
        }

        public bool ProDataSourceModified
        {
            // Bit 16 of Flags. For example, Flags 8 with ProDataSourceModified set to true becomes
            // 24, and set to false it goes back to 8, so bit 8 (ProRejected) is untouched.
            get { return (Flags & 16) != 0; }
            set { Flags = value ? (Flags | 16) : (Flags & ~16); }
        }

        public bool ProRejected
        {
            get { return (Flags & 8) != 0; }
            set { Flags = value ? (Flags | 8) : (Flags & ~8); }
        }

        public void addDataTable(DataTableMetaData metaData)
        {
            // Array.Resize copies the whole array on every call, so adding n tables costs O(n²)
            // copies.
            Array.Resize(ref dtmdi, dtmdi.Length + 1);
            // The indicator copies ParmNum and InOut at the moment of the call, so changing them
            // later does not update tables already added. A null metaData still adds an entry,
            // with a null strong type name.
            dtmdi[dtmdi.Length - 1] = new DataTableMetaDataIndicator(metaData, ParmNum, InOut,
                metaData == null ? null : metaData.StrongTypeName);
            TableCount = dtmdi.Length;
        }

        public void addDataRelation(DataRelationMetaData metaData)
        {
            Array.Resize(ref drmd, drmd.Length + 1);
            drmd[drmd.Length - 1] = metaData;
            NumRelations = drmd.Length;
        }

        /// <summary>
        /// Builds the meta data of a DataSet from its tables and relations
        /// (table numbers in relations start at 1).
        /// </summary>
        public static DataSetMetaData getDataSetMetaData(DataSet ds, int parmNum, int inOut, string strongTypeName)
        {
            if (ds == null)
                return null;
            // The id is always 0 for sets built from a DataSet.
            DataSetMetaData dsmd = new DataSetMetaData(0, ds.DataSetName, parmNum, inOut, strongTypeName);
            dsmd.XMLNamespace = ds.Namespace;
            dsmd.XMLPrefix = ds.Prefix;
            foreach (DataTable dt in ds.Tables)
                dsmd.addDataTable(DataTableMetaData.getDataTableMetaData(dt, parmNum, inOut, null));
            foreach (DataRelation rel in ds.Relations)
            {
                string pairs = null;
                // Parent and child columns are interleaved in pairs. Parent columns A,B with child
                // columns X,Y give "A,X,B,Y". A relation with no columns leaves pairs null.
                for (int i = 0; i < rel.ParentColumns.Length; i++)
                    pairs = (pairs == null ? "" : pairs + ",") + rel.ParentColumns[i].ColumnName + "," + rel.ChildColumns[i].ColumnName;
                // Adding 1 to IndexOf makes the first table number 1. The child table comes before
                // the parent table. Nested maps to 2, otherwise 0.
                dsmd.addDataRelation(new DataRelationMetaData(ds.Tables.IndexOf(rel.ChildTable) + 1,
                    ds.Tables.IndexOf(rel.ParentTable) + 1, rel.Nested ? 2 : 0, rel.ParentColumns.Length,
                    pairs, rel.RelationName, null));
            }
            return dsmd;
        }

        /// <summary>
        /// Checks that two DataSet meta data describe the same tables.
        /// </summary>
        public static bool validate(int parmNum, DataSetMetaData dsmd1, DataSetMetaData dsmd2, string procedureName)
        {
            // Reference equality, so two nulls are equal.
            if (dsmd1 == dsmd2)
                return true;
            if (dsmd1 == null || dsmd2 == null)
                return false;
            // The message gets dsmd2's count before dsmd1's count.
            if (dsmd1.TableCount != dsmd2.TableCount)
                throw new SchemaValidationException(Progress.Message.JCMsg.jcMSG195, new object[] {
                    parmNum, procedureName, "Table count", dsmd2.TableCount.ToString(), dsmd1.TableCount.ToString()});
            // Tables are compared by position. Relations and header fields are not compared here.
            for (int i = 0; i < dsmd1.TableCount; i++)
                DataTableMetaData.validate(parmNum, (DataTableMetaData)dsmd1.dtmdi[i].GetMetaData(),
                    (DataTableMetaData)dsmd2.dtmdi[i].GetMetaData(), procedureName);
            return true;
        }
    }
}
