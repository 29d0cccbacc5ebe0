using System;
using System.Data;
using System.Runtime.CompilerServices;

using Progress.Open4GL.DynamicAPI;
using Progress.Message;

namespace Progress.Open4GL
{
    /// <summary>
    /// This class is used to represent OpenEdge data types that are passed
    /// as input parameters to OpenEdge Procedures. By passing an instance
    /// of this class, you specify the type of OpenEdge data for a procedure
    /// parameter.
    /// 
    /// </summary>
    public sealed class Parameter
    {
        /// <summary>
        /// Use this constant to specify the maximum precision for input decimal
        /// values. This is an OpenEdge constant for 4GL decimals.
        /// 
        /// </summary>
        public const int MAX_4GL_DECIMALS = 15;

        /// <summary>
        /// Use this constant to specify the maximum digits for input decimal
        /// values. This is an OpenEdge constant for 4GL decimals.
        ///
        /// </summary>
        public const int MAX_4GL_DEC_DIGITS = 50;

        /// <summary>
        /// Specifies that the procedure handle returned by
        /// Connection.runNonPersistentProcedure()
        /// remains valid after the parameter parameter value is deleted.
        /// 
        /// </summary>
        public const int PERSISTENT = 1;

        /// <summary>
        /// Specifies that the procedure handle returned by
        /// Connection.runNonPersistentProcedure()
        /// is deleted after the parameter's value is deleted.
        /// 
        /// </summary>
        public const int NON_PERSISTENT = 3;

        /// <summary>
        /// Specifies that when used as an OUTPUT parameter, the procedure handle 
        /// returned by Connection.runNonPersistentProcedure() is deleted after 
        /// the parameter's value is deleted.  When used as an INPUT parameter, 
        /// the handle for the internal procedure or function is provided to 
        /// the STANDARD param and has to be in the proper lifecycle already.
        /// 
        /// </summary>
        public const int INTERNAL = 2;

        /// <summary>
        /// Specifies that the OUTPUT parameter returned by 
        /// Connection.runFunction() represents the return value of a
        /// OpenEdge function.
        /// 
        /// </summary>
        public const int FUNCTION = 7;

        /// <summary>
        /// Specifies that the procedure handle returned by
        /// Connection.runNonPersistentProcedure() is deleted if the handle's
        /// value is set to the empty string or zero before the parameter
        /// value is deleted.
        /// 
        /// </summary>
        public const int DELETE_PERSISTENT = 4;

        /// <summary>
        /// Specifies that the procedure handle returned by
        /// Connection.runNonPersistentProcedure()
        /// run STATIC.
        /// 
        /// </summary>
        public const int SINGLE_RUN = 9;

        /// <summary>
        /// Specifies that the OUTPUT parameter returned by 
        /// Connection.runFunction() represents the return value 
        /// of a OpenEdge function which is run STATIC on this procedure.
        /// 
        /// </summary>
        public const int SINGLE_RUN_FUNCTION = 10;

        /// <summary>
        /// Specifies that the procedure handle returned by
        /// Connection.runNonPersistentProcedure() is a singleton
        /// run STATIC.
        /// 
        /// </summary>
        public const int SINGLETON = 11;

        /// <summary>
        /// Specifies that the OUTPUT parameter returned by 
        /// Connection.runFunction() represents the return value 
        /// of a OpenEdge function which is run STATIC on this procedure
        /// as a singleton.
        /// 
        /// </summary>
        public const int SINGLETON_FUNCTION = 12;

        //  The constants below are defined in the kernel as part of the BUFFER TYPES, so 
        //  these constants are NEVER changed.  If you are looking to see what the CURRENT 
        //  value of the constant is for the kernel, have a look at the file  
        //      $DLC/src/kernel/common/defs.h 
        //  and look at the base type defines.
        //
        /// <summary>
        /// This constant specifies the OpenEdge type UNSPECIFIED or '?'.
        /// 
        /// </summary>
        public const int PRO_UNSPECIFIED = 0;

        /// <summary>
        /// This constant specifies the OpenEdge type CHARACTER.
        /// 
        /// </summary>
        public const int PRO_CHARACTER = 1;

        /// <summary>
        /// This constant specifies the OpenEdge type DATE.
        /// 
        /// </summary>
        public const int PRO_DATE = 2;

        /// <summary>
        /// This constant specifies the OpenEdge type LOGICAL.
        /// 
        /// </summary>
        public const int PRO_LOGICAL = 3;

        /// <summary>
        /// This constant specifies the OpenEdge type INTEGER.
        /// 
        /// </summary>
        public const int PRO_INTEGER = 4;

        /// <summary>
        /// This constant specifies the OpenEdge type DECIMAL.
        /// 
        /// </summary>
        public const int PRO_DECIMAL = 5;

        // SKIP VALUE 6

        /// <summary>
        /// This constant specifies the OpenEdge type RECID.
        /// 
        /// </summary>
        public const int PRO_RECID = 7;

        /// <summary>
        /// This constant specifies the OpenEdge type RAW.
        /// 
        /// </summary>
        public const int PRO_RAW = 8;

        // SKIP VALUE 9

        /// <summary>
        /// This constant specifies the OpenEdge type WIDGETHANDLE.
        /// 
        /// </summary>
        public const int PRO_WIDGETHANDLE = 10;

        /// <summary>
        /// This constant specifies the OpenEdge type MEMPTR.
        /// 
        /// </summary>
        public const int PRO_MEMPTR = 11;

        // SKIP VALUE 12

        /// <summary>
        /// This constant specifies the OpenEdge type ROWID.
        /// 
        /// </summary>
        public const int PRO_ROWID = 13;

        /// <summary>
        /// This constant specifies the OpenEdge type COM HANDLE.
        /// 
        /// </summary>
        public const int PRO_COMHANDLE = 14;

        /// <summary>
        /// This constant specifies the OpenEdge type TEMPTABLE.
        /// 
        /// </summary>
        public const int PRO_TEMPTABLE = 15;

        /// <summary>
        /// This constant specifies the OpenEdge type UNKNOWN.
        /// 
        /// </summary>
        public const int PRO_UNKNOWN = 16;

        /// <summary>
        /// This constant specifies the OpenEdge type TABLE-HANDLE.
        /// 
        /// </summary>
        public const int PRO_TABLEHANDLE = 17;

        /// <summary>
        /// This constant specifies the OpenEdge type BLOB.
        /// 
        /// </summary>
        public const int PRO_BLOB = 18;

        /// <summary>
        /// This constant specifies the OpenEdge type CLOB.
        /// 
        /// </summary>
        public const int PRO_CLOB = 19;

        // SKIP VALUE 20

        // SKIP VALUE 21

        // SKIP VALUE 22

        // SKIP VALUE 23

        // SKIP VALUE 24

        // SKIP VALUE 25

        // SKIP VALUE 26

        // SKIP VALUE 27

        // SKIP VALUE 28

        // SKIP VALUE 29

        // SKIP VALUE 30

        // SKIP VALUE 31

        // SKIP VALUE 32

        // SKIP VALUE 33

        /// <summary>
        /// This constant specifies the OpenEdge type DATETIME.
        /// 
        /// </summary>
        public const int PRO_DATETIME = 34;

        // SKIP VALUE 35

        /// <summary>
        /// This constant specifies the OpenEdge type DATASET.
        /// 
        /// </summary>
        public const int PRO_DATASET = 36;

        /// <summary>
        /// DYNAMIC_DATASET aliases this value. Like the other type numbers it must keep its value,
        /// since the switches below and stored column types depend on it.
        /// </summary>
        public const int PRO_DATASETHANDLE = 37;

        // SKIP VALUE 38

        public const int PRO_LONGCHAR = 39;

        /// <summary>
        /// This type shares System.DateTime with DATE and DATETIME, so the .NET type name alone
        /// cannot tell the three apart.
        /// </summary>
        public const int PRO_DATETIMETZ = 40;

        /// <summary>
        /// PRO_LASTTYPE follows this value. ProDataTableMetaDataImpl.setFieldMetaData rejects any
        /// type above PRO_LASTTYPE, so a new type numbered past 41 also needs PRO_LASTTYPE moved.
        /// </summary>
        public const int PRO_INT64 = 41;

        /// <summary>
        /// This constant specifies the last inherent OpenEdge type.
        /// 
        /// </summary>
        public const int PRO_LASTTYPE = PRO_INT64;

        // The type names ParameterSet uses for the PRO_ types.
        public const int BOOLEAN = PRO_LOGICAL, CHARACTER = PRO_CHARACTER, INTEGER = PRO_INTEGER, INT64 = PRO_INT64,
            DECIMAL = PRO_DECIMAL, DATE = PRO_DATE, DATETIME = PRO_DATETIME, DATETIME_TZ = PRO_DATETIMETZ,
            RAW = PRO_RAW, ROWID = PRO_ROWID, HANDLE = PRO_WIDGETHANDLE, COM_HANDLE = PRO_COMHANDLE,
            MEMPTR = PRO_MEMPTR, LONGCHAR = PRO_LONGCHAR, DATATABLE = PRO_TEMPTABLE, DATASET = PRO_DATASET,
            DYNAMIC_DATATABLE = PRO_TABLEHANDLE, DYNAMIC_DATASET = PRO_DATASETHANDLE;

        #region Constant Variables Declarations

        // The constants below identify OpenEdge type names.

        /// <summary>
        /// This constant specifies the string UNSPECIFIED as
        /// a constant for an UNSPECIFIED or '?'.
        /// 
        /// </summary>
        public const string PRO_UNSPECIFIED_NAME = "UNSPECIFIED";

        /// <summary>
        /// This constant specifies the string CHARACTER as
        /// a constant for an OpenEdge CHARACTER type.
        /// 
        /// </summary>
        public const string PRO_CHARACTER_NAME = "CHARACTER";

        /// <summary>
        /// This constant specifies the string DATE as
        /// a constant for an OpenEdge DATE type.
        /// 
        /// </summary>
        public const string PRO_DATE_NAME = "DATE";

        /// <summary>
        /// This constant specifies the string LOGICAL as
        /// a constant for an OpenEdge LOGICAL type.
        /// 
        /// </summary>
        public const string PRO_LOGICAL_NAME = "LOGICAL";

        /// <summary>
        /// This constant specifies the string INTEGER as
        /// a constant for an OpenEdge INTEGER type.
        /// 
        /// </summary>
        public const string PRO_INTEGER_NAME = "INTEGER";

        /// <summary>
        /// This constant specifies the string DECIMAL as
        /// a constant for an OpenEdge DECIMAL type.
        /// 
        /// </summary>
        public const string PRO_DECIMAL_NAME = "DECIMAL";

        /// <summary>
        /// This constant specifies the string RECID as
        /// a constant for an OpenEdge RECID type.
        /// 
        /// </summary>
        public const string PRO_RECID_NAME = "RECID";

        /// <summary>
        /// This constant specifies the string RAW as
        /// a constant for an OpenEdge RAW type.
        /// 
        /// </summary>
        public const string PRO_RAW_NAME = "RAW";

        /// <summary>
        /// This constant specifies the string WIDGETHANDLE as
        /// a constant for an OpenEdge WIDGETHANDLE type.
        /// 
        /// </summary>
        public const string PRO_WIDGETHANDLE_NAME = "WIDGETHANDLE";

        /// <summary>
        /// This constant specifies the string MEMPTR as
        /// a constant for an OpenEdge MEMPTR type.
        /// 
        /// </summary>
        public const string PRO_MEMPTR_NAME = "MEMPTR";

        /// <summary>
        /// This constant specifies the string ROWID as
        /// a constant for an OpenEdge ROWID type.
        /// 
        /// </summary>
        public const string PRO_ROWID_NAME = "ROWID";

        /// <summary>
        /// This constant specifies the string COMHANDLE as
        /// a constant for an OpenEdge COM-HANDLE type.
        /// 
        /// </summary>
        public const string PRO_COMHANDLE_NAME = "COMHANDLE";

        /// <summary>
        /// This constant specifies the string TEMPTABLE as
        /// a constant for an OpenEdge TEMP-TABLE type.
        /// 
        /// </summary>
        public const string PRO_TEMPTABLE_NAME = "TEMPTABLE";

        /// <summary>
        /// This constant specifies the string UNKNOWN as
        /// a constant for an OpenEdge UNKNOWN type.
        /// 
        /// </summary>
        public const string PRO_UNKNOWN_NAME = "UNKNOWN";

        /// <summary>
        /// This constant specifies the string TABLEHANDLE as
        /// a constant for an OpenEdge TABLE-HANDLE type.
        /// 
        /// </summary>
        public const string PRO_TABLEHANDLE_NAME = "TABLEHANDLE";

        /// <summary>
        /// The static and dynamic dataset types share the same name text, so proToName returns
        /// "PRODATASET" for both 36 and 37, and a name cannot be mapped back to either number.
        /// </summary>
        public const string PRO_DATASET_NAME = "PRODATASET";

        /// <summary>
        /// Identical to PRO_DATASET_NAME. fromProNameToProNum recognises neither, so it throws for
        /// this name.
        /// </summary>
        public const string PRO_DATASETHANDLE_NAME = "PRODATASET";

        /// <summary>
        /// This constant specifies the string BLOB as
        /// a constant for an OpenEdge BLOB type.
        /// 
        /// </summary>
        public const string PRO_BLOB_NAME = "BLOB";

        /// <summary>
        /// This constant specifies the string CLOB as
        /// a constant for an OpenEdge CLOB type.
        /// 
        /// </summary>
        public const string PRO_CLOB_NAME = "CLOB";

        /// <summary>
        /// This constant specifies the string DATETIME as
        /// a constant for an OpenEdge DATETIME type.
        /// 
        /// </summary>
        public const string PRO_DATETIME_NAME = "DATETIME";

        /// <summary>
        /// This constant specifies the string DATETIME-TZ as
        /// a constant for an OpenEdge DATETIME-TZ type.
        /// 
        /// </summary>
        public const string PRO_DATETIMETZ_NAME = "DATETIME-TZ";

        /// <summary>
        /// This constant specifies the string LONGCHAR as
        /// a constant for an OpenEdge LONGCHAR type.
        /// 
        /// </summary>
        public const string PRO_LONGCHAR_NAME = "LONGCHAR";

        /// <summary>
        /// This constant defines the OpenEdge type INT64
        /// </summary>
        public const string PRO_INT64_NAME = "INT64";


        // The constants below specify the corresponding .NET runtime data type
        // for each OpenEdge data type.

        /// <summary>
        /// This constant specifies the OpenEdge type UNSPECIFIED.
        /// </summary>
        public const string DOTNET_UNSPECIFIED_NAME = "";

        /// <summary>
        /// This constant specifies the .NET data type System.String as
        /// a constant for an OpenEdge CHARACTER type.
        /// 
        /// </summary>
        public const string DOTNET_CHARACTER_NAME = "System.String";

        /// <summary>
        /// This constant specifies the .NET data type System.DateTime as
        /// a constant fot an OpenEdge DATE type.
        /// 
        /// </summary>
        public const string DOTNET_DATE_NAME = "System.DateTime";

        /// <summary>
        /// This constant specifies the string System.Boolean as 
        /// a constant for an OpenEdge LOGICAL type.
        /// 
        /// </summary>
        public const string DOTNET_LOGICAL_NAME = "System.Boolean";

        /// <summary>
        /// This constant specifies the string System.Int32 as 
        /// a constant for an OpenEdge INTEGER type.
        /// 
        /// </summary>
        public const string DOTNET_INTEGER_NAME = "System.Int32";

        /// <summary>
        /// This constant specifies the string System.Decimal as 
        /// a constant for an OpenEdge DECIMAL type.
        /// 
        /// </summary>
        public const string DOTNET_DECIMAL_NAME = "System.Decimal";

        /// <summary>
        /// This constant specifies the string System.Int64 as 
        /// a constant for an OpenEdge RECID type.
        /// 
        /// </summary>
        public const string DOTNET_RECID_NAME = "System.Int64";

        /// <summary>
        /// This constant specifies the string System.Byte as 
        /// a constant for an OpenEdge RAW type.
        /// 
        /// </summary>
        public const string DOTNET_RAW_NAME = "System.Byte[]";

        /// <summary>
        /// This constant specifies the string System.Int64 as 
        /// a constant for an OpenEdge WIDGETHANDLE type.
        /// 
        /// </summary>
        public const string DOTNET_WIDGETHANDLE_NAME = "System.Int64";

        /// <summary>
        /// This constant specifies the string System.Byte as 
        /// a constant for an OpenEdge MEMPTR type.
        /// 
        /// </summary>
        public const string DOTNET_MEMPTR_NAME = "System.Byte[]";

        /// <summary>
        /// This constant specifies the string System.Byte as 
        /// a constant for an OpenEdge ROWID type.
        /// 
        /// </summary>
        public const string DOTNET_ROWID_NAME = "System.Byte[]";

        /// <summary>
        /// This constant specifies the string System.Int64 as 
        /// a constant for an OpenEdge COM-HANDLE type.
        /// 
        /// </summary>
        public const string DOTNET_COMHANDLE_NAME = "System.Int64";

        /// <summary>
        /// This constant specifies the .NET data type System.Data.DataTable as 
        /// a constant for an OpenEdge TEMP-TABLE type.
        /// 
        /// </summary>
        public const string DOTNET_TEMPTABLE_NAME = "System.Data.DataTable";

        /// <summary>
        /// This constant specifies the string UNKNOWN as 
        /// a constant for Unknow .NET type.
        /// 
        /// </summary>
        public const string DOTNET_UNKNOWN_NAME = "UNKNOWN";

        /// <summary>
        /// This constant specifies the .NET data type System.Data.DataTable as 
        /// a constant for an OpenEdge TABLE-HANDLE type.
        /// 
        /// </summary>
        public const string DOTNET_TABLEHANDLE_NAME = "System.Data.DataTable";

        /// <summary>
        /// This constant specifies the .NET data type System.Data.DataSet as 
        /// a constant for an OpenEdge PRODATASET type.
        /// 
        /// </summary>
        public const string DOTNET_DATASET_NAME = "System.Data.DataSet";

        /// <summary>
        /// This constant specifies the .NET data type System.Data.DataSet as 
        /// a constant for an OpenEdge PRODSATAEHANDLE type.
        /// </summary>
        public const string DOTNET_DATASETHANDLE_NAME = "System.Data.DataSet";

        /// <summary>
        /// This constant specifies the .NET data type System.Byte as 
        /// a constant for an OpenEdge BLOB type.
        /// </summary>
        public const string DOTNET_BLOB_NAME = "System.Byte[]";

        /// <summary>
        /// This constant specifies the .NET data type System.String as 
        /// a constant for an OpenEdge CLOB type.
        /// </summary>
        public const string DOTNET_CLOB_NAME = "System.String";

        /// <summary>
        /// This constant specifies the .NET data type System.DatTime as 
        /// a constant for an OpenEdge DATETIME type.
        /// 
        /// </summary>
        public const string DOTNET_DATETIME_NAME = "System.DateTime";

        /// <summary>
        /// DATETIME-TZ maps to the same .NET type name as DATE and DATETIME.
        /// </summary>
        public const string DOTNET_DATETIMETZ_NAME = "System.DateTime";

        /// <summary>
        /// This constant specifies the .NET data type System.String as 
        /// a constant for an OpenEdge LONGCHAR type.
        /// </summary>
        public const string DOTNET_LONGCHAR_NAME = "System.String";

        /// <summary>
        /// This constant defines the .NET type for OpenEdge's INT64
        /// type.
        /// 
        /// </summary>
        public const string DOTNET_INT64_NAME = "System.Int64";

        #endregion
        /// <summary>
        /// This interger is the difference between OE epoch and .NET - 
        /// (1970-01-01:00:00:00) minus (01-01-1970:00:00:00)
        /// 
        /// </summary>
        public static int DATEBASE_DELTA = 711978000;


        /// <summary>
        /// This static function returns a string that represents the 
        /// .NET runtime type which is the equivalent to the OpenEdge type
        /// as defined from the calling method  
        /// </summary>
        /// <param name="type"> One of the OpenEdge type defines as part 
        /// of a Parameter object.
        /// 
        /// </param>
        /// <returns> String representation of the .NET runtime type that
        /// is equivalent to the OpenEdge type passed in to this function.
        /// </returns>
        public static string proToDotNETClass(int type)
        {
            // Returns a .NET type name as text, not a Type. The numbers skipped in the constant
            // list (6, 9, 12, 20 to 33, 35 and 38), negative numbers and anything above 41 have no
            // case and fall through to null.
            switch (type)
            {
                // UNSPECIFIED gives the empty string rather than null, so a caller can tell an
                // unspecified type from a number with no mapping.
                case PRO_UNSPECIFIED:
                    return DOTNET_UNSPECIFIED_NAME;
                case PRO_CHARACTER:
                    return DOTNET_CHARACTER_NAME;
                case PRO_DATE:
                    return DOTNET_DATE_NAME;
                case PRO_LOGICAL:
                    return DOTNET_LOGICAL_NAME;
                case PRO_INTEGER:
                    return DOTNET_INTEGER_NAME;
                case PRO_DECIMAL:
                    return DOTNET_DECIMAL_NAME;
                case PRO_RECID:
                    return DOTNET_RECID_NAME;
                case PRO_RAW:
                    return DOTNET_RAW_NAME;
                case PRO_WIDGETHANDLE:
                    return DOTNET_WIDGETHANDLE_NAME;
                case PRO_MEMPTR:
                    return DOTNET_MEMPTR_NAME;
                case PRO_ROWID:
                    return DOTNET_ROWID_NAME;
                case PRO_COMHANDLE:
                    return DOTNET_COMHANDLE_NAME;
                case PRO_TEMPTABLE:
                    return DOTNET_TEMPTABLE_NAME;
                // UNKNOWN gives the marker text "UNKNOWN", which is not a loadable .NET type name.
                case PRO_UNKNOWN:
                    return DOTNET_UNKNOWN_NAME;
                case PRO_TABLEHANDLE:
                    return DOTNET_TABLEHANDLE_NAME;
                case PRO_DATASET:
                    return DOTNET_DATASET_NAME;
                case PRO_DATASETHANDLE:
                    return DOTNET_DATASETHANDLE_NAME;
                case PRO_BLOB:
                    return DOTNET_BLOB_NAME;
                case PRO_CLOB:
                    return DOTNET_CLOB_NAME;
                case PRO_DATETIME:
                    return DOTNET_DATETIME_NAME;
                case Parameter.PRO_DATETIMETZ:
                    return DOTNET_DATETIMETZ_NAME;
                case PRO_LONGCHAR:
                    return DOTNET_LONGCHAR_NAME;
                case PRO_INT64:
                    return DOTNET_INT64_NAME;
            }
            // Reached only for numbers with no case above.
            return null;
        }

        /// <summary>
        /// This method returns the .NET class object that corresponds to the
        /// given OpenEdge SQL type.
        /// 
        /// </summary>
        /// <param name="type">The OpenEdge SQL type.</param>
        /// 
        /// <returns>
        /// The .NET class object that corresponds to the given OpenEdge SQL type.
        /// </returns>
        public static System.Type proToDotNETClassObject(
            int type)
        {
            // This method covers fewer types than proToDotNETClass. MEMPTR, TEMPTABLE,
            // TABLEHANDLE, DATASET, DATASETHANDLE and LONGCHAR have a name there but reach the
            // default here and give null.
            switch (type)
            {
                case Parameter.PRO_UNSPECIFIED:
                    return (null);

                case Parameter.PRO_CHARACTER:
                    return (typeof(System.String));

                case Parameter.PRO_DATE:
                    return (typeof(System.DateTime));

                case Parameter.PRO_LOGICAL:
                    return (typeof(System.Boolean));

                case Parameter.PRO_INTEGER:
                    return (typeof(System.Int32));

                case Parameter.PRO_DECIMAL:
                    return (typeof(System.Decimal));

                // Four OpenEdge types collapse onto Int64. The Type returned cannot be turned back
                // into the original number, and DotNetToProType maps Int64 to RECID only.
                case Parameter.PRO_RECID:
                case Parameter.PRO_WIDGETHANDLE:
                case Parameter.PRO_COMHANDLE:
                case Parameter.PRO_INT64:
                    return (typeof(System.Int64));


                // RAW and ROWID both give byte arrays. DotNetToProType maps byte[] back to RAW
                // only.
                case Parameter.PRO_RAW:
                case Parameter.PRO_ROWID:
                    return (typeof(System.Byte[]));

                // UNKNOWN and UNSPECIFIED both give null, the same result as an unmapped number.
                case Parameter.PRO_UNKNOWN:
                    return (null);

                case Parameter.PRO_BLOB:
                    return (typeof(System.Byte[]));

                case Parameter.PRO_CLOB:
                    return (typeof(System.String));

                case Parameter.PRO_DATETIME:
                    return (typeof(System.DateTime));

                case Parameter.PRO_DATETIMETZ:
                    return (typeof(System.DateTime));

                default:
                    return null;
            }
        }

        /// <summary>
        /// This method returns the OpenEdage datatype that is associated with
        /// the given .NET class.
        /// 
        /// </summary>
        /// 
        /// <returns>
        /// The OpenEdge datatype type.
        /// </returns>
        public static int DotNetToProType(
            System.Type dotNetType)
        {
            // Type identity is compared exactly, so subclasses do not match their base type.
            // ProDataTable and ProDataSet fall through to PRO_UNKNOWN, not TEMPTABLE or DATASET.
            // This is not the inverse of proToDotNETClassObject: Int64 gives RECID, never INT64;
            // DateTime gives DATE, never DATETIME; and String gives CHARACTER, never CLOB or
            // LONGCHAR. A null Type gives PRO_UNSPECIFIED, not PRO_UNKNOWN.
            if (dotNetType == null)
                return Parameter.PRO_UNSPECIFIED;
            else if (dotNetType == typeof(System.String))
                return Parameter.PRO_CHARACTER;
            else if (dotNetType == typeof(System.DateTime))
                return Parameter.PRO_DATE;
            else if (dotNetType == typeof(System.Boolean))
                return Parameter.PRO_LOGICAL;
            else if (dotNetType == typeof(System.Int32))
                return Parameter.PRO_INTEGER;
            else if (dotNetType == typeof(System.Decimal))
                return Parameter.PRO_DECIMAL;
            else if (dotNetType == typeof(System.Int64))
                return Parameter.PRO_RECID;
            else if (dotNetType == typeof(Handle))
                return Parameter.PRO_WIDGETHANDLE;
            else if (dotNetType == typeof(Memptr))
                return Parameter.PRO_MEMPTR;
            else if (dotNetType == typeof(Rowid))
                return Parameter.PRO_ROWID;
            else if (dotNetType == typeof(COMHandle))
                return Parameter.PRO_COMHANDLE;
            else if (dotNetType == typeof(DataTable))
                return Parameter.PRO_TEMPTABLE;
            else if (dotNetType == typeof(DataSet))
                return Parameter.PRO_DATASET;
            else if (dotNetType == typeof(System.Byte[]))
                return Parameter.PRO_RAW;
            else return Parameter.PRO_UNKNOWN;
        }


        /// <summary>
        /// Converts an OpenEdge data type to the OpenEdge string name for the type.
        ///
        /// </summary>
        /// <param name="type"> An int value for one of the
        /// OpenEdge data types.</param>
        /// 
        /// <returns> The Open Enge data type name.
        /// </returns>
        public static string proToName(int type)
        {
            // The inverse of the name constants, except that 36 and 37 both give "PRODATASET".
            // Unmapped numbers give null.
            switch (type)
            {
                case PRO_UNSPECIFIED:
                    return PRO_UNSPECIFIED_NAME;
                case PRO_CHARACTER:
                    return PRO_CHARACTER_NAME;
                case PRO_DATE:
                    return PRO_DATE_NAME;
                case PRO_LOGICAL:
                    return PRO_LOGICAL_NAME;
                case PRO_INTEGER:
                    return PRO_INTEGER_NAME;
                case PRO_DECIMAL:
                    return PRO_DECIMAL_NAME;
                case PRO_RECID:
                    return PRO_RECID_NAME;
                case PRO_RAW:
                    return PRO_RAW_NAME;
                case PRO_WIDGETHANDLE:
                    return PRO_WIDGETHANDLE_NAME;
                case PRO_MEMPTR:
                    return PRO_MEMPTR_NAME;
                case PRO_ROWID:
                    return PRO_ROWID_NAME;
                case PRO_COMHANDLE:
                    return PRO_COMHANDLE_NAME;
                case PRO_TEMPTABLE:
                    return PRO_TEMPTABLE_NAME;
                case PRO_UNKNOWN:
                    return PRO_UNKNOWN_NAME;
                case PRO_TABLEHANDLE:
                    return PRO_TABLEHANDLE_NAME;
                case PRO_DATASET:
                    return PRO_DATASET_NAME;
                case PRO_DATASETHANDLE:
                    return PRO_DATASETHANDLE_NAME;
                case PRO_BLOB:
                    return PRO_BLOB_NAME;
                case PRO_CLOB:
                    return PRO_CLOB_NAME;
                case PRO_DATETIME:
                    return PRO_DATETIME_NAME;
                case Parameter.PRO_DATETIMETZ:
                    return PRO_DATETIMETZ_NAME;
                case PRO_LONGCHAR:
                    return PRO_LONGCHAR_NAME;
                case PRO_INT64:
                    return PRO_INT64_NAME;
            }
            return null;
        }

        /// <summary>
        /// Maps an OpenEdge type to a fixed integer code. Several types share a code: RECID, INT64,
        /// WIDGETHANDLE and COMHANDLE all give 20, and RAW, MEMPTR and ROWID all give 205.
        /// </summary>
        public static int proToSql(int type)
        {
            switch (type)
            {
                case Parameter.PRO_CHARACTER:
                    return 201;
                case Parameter.PRO_DATE:
                    return 7;
                case Parameter.PRO_LOGICAL:
                    return 11;
                case Parameter.PRO_INTEGER:
                    return 3;
                case Parameter.PRO_DECIMAL:
                    return 14;
                case Parameter.PRO_RECID:
                case Parameter.PRO_INT64:
                    return 20;
                case Parameter.PRO_RAW:
                    return 205;
                case Parameter.PRO_WIDGETHANDLE:
                    return 20;
                case Parameter.PRO_COMHANDLE:
                    return 20;
                case Parameter.PRO_MEMPTR:
                    return 205;
                case Parameter.PRO_ROWID:
                    return 205;
            }
            // Every type without a case gives 0. This includes UNSPECIFIED, DATETIME, DATETIME-TZ,
            // BLOB, CLOB, LONGCHAR and the table and dataset types.
            return 0;
        }

        /// <summary>
        /// This static function returns the constant number for the give 
        /// OpenEdge type.
        /// 
        /// </summary>
        /// <param name="name"> A string representation of one of the OpenEdge 
        /// type names.</param>
        /// 
        /// <returns> int equivalent of the OpenEdge type.
        /// </returns>
        public static int fromProNameToProNum(string name)
        {
            // name must not be null, since ToUpper is called on it first. Matching ignores case,
            // so "datetime-tz" gives 40, but the hyphen is required. Only the types listed here
            // are recognised. UNSPECIFIED, UNKNOWN, TEMPTABLE, TABLEHANDLE and PRODATASET throw
            // Open4GLError, as does any unknown text. Because each test is an exact Equals, the
            // order of the tests does not change the result.
            if (name.ToUpper().Equals(PRO_CHARACTER_NAME.ToUpper()))
                return PRO_CHARACTER;
            else if (name.ToUpper().Equals(PRO_INTEGER_NAME.ToUpper()))
                return PRO_INTEGER;
            else if (name.ToUpper().Equals(PRO_DATE_NAME.ToUpper()))
                return PRO_DATE;
            else if (name.ToUpper().Equals(PRO_DECIMAL_NAME.ToUpper()))
                return PRO_DECIMAL;
            else if (name.ToUpper().Equals(PRO_LOGICAL_NAME.ToUpper()))
                return PRO_LOGICAL;
            else if (name.ToUpper().Equals(PRO_ROWID_NAME.ToUpper()))
                return PRO_ROWID;
            else if (name.ToUpper().Equals(PRO_RECID_NAME.ToUpper()))
                return PRO_RECID;
            else if (name.ToUpper().Equals(PRO_RAW_NAME.ToUpper()))
                return PRO_RAW;
            else if (name.ToUpper().Equals(PRO_MEMPTR_NAME.ToUpper()))
                return PRO_MEMPTR;
            else if (name.ToUpper().Equals(PRO_COMHANDLE_NAME.ToUpper()))
                return PRO_COMHANDLE;
            else if (name.ToUpper().Equals(PRO_WIDGETHANDLE_NAME.ToUpper()))
                return PRO_WIDGETHANDLE;
            else if (name.ToUpper().Equals(PRO_BLOB_NAME.ToUpper()))
                return PRO_BLOB;
            else if (name.ToUpper().Equals(PRO_CLOB_NAME.ToUpper()))
                return PRO_CLOB;
            else if (name.ToUpper().Equals(PRO_DATETIME_NAME.ToUpper()))
                return PRO_DATETIME;
            else if (name.ToUpper().Equals(PRO_DATETIMETZ_NAME.ToUpper()))
                return PRO_DATETIMETZ;
            else if (name.ToUpper().Equals(PRO_LONGCHAR_NAME.ToUpper()))
                return PRO_LONGCHAR;
            else if (name.ToUpper().Equals(PRO_INT64_NAME.ToUpper()))
                return PRO_INT64;
            else
                // Didn't get a match, throw an exception.
                throw new Exceptions.Open4GLError();
        }
    }
}
