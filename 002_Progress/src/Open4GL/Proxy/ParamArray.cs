using System;
using System.Data;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;
using Progress.Message;

namespace Progress.Open4GL.Proxy
{
/// <summary>
/// Collects the parameters for one call into a ParameterSet, plus a MetaSchema for any table or
/// dataset parameters. Add methods take 0-based positions, but the ParameterSet is always addressed
/// 1-based.
/// </summary>
public class ParamArray
{
	/// <summary>
	/// Type codes passed unchanged to ParameterSet.setParameter and compared in ReturnType,
	/// AddParameter and AddSchema. Changing a value changes the type code that is stored for the
	/// parameter.
	/// </summary>
	private static class ParmType
	{
		public const int CHARACTER = 1;
		public const int DATE = 2;
		public const int LOGICAL = 3;
		public const int INTEGER = 4;
		public const int DECIMAL = 5;
		public const int RECID = 7;
		public const int RAW = 8;
		public const int HANDLE = 10;
		public const int MEMPTR = 11;
		public const int ROWID = 13;
		public const int COMHANDLE = 14;
		public const int TABLE = 15;
		public const int TABLEHANDLE = 17;
		public const int DATETIME = 34;
		public const int DATASET = 36;
		public const int DATASETHANDLE = 37;
		public const int LONGCHAR = 39;
		public const int DATETIME_TZ = 40;
		public const int INT64 = 41;
	}

	/// <summary>
	/// Stays null until a table or dataset parameter with metadata is added. AddSchema creates it
	/// on demand, and Clear resets it to null.
	/// </summary>
	private MetaSchema m_schema;
	private ParameterSet m_params;

	public MetaSchema MetaSchema
	{
		get
		{
			return m_schema;
		}

		set
		{
			m_schema = value;
		}
	}

	public ParameterSet ParamSet
	{
		get
		{
			return m_params;
		}

		set
		{
			m_params = value;
		}
	}	

    /// <summary>
    /// The cast throws InvalidCastException if the procedure return value is not a string. A null
    /// return value comes back as null.
    /// </summary>
    public string ProcReturnString
    {
        get
        {
	        return (string)m_params.ProcedureReturnValue;
        }
    }

    public object ReturnValue
    {
        get
        {
	        return m_params.FunctionReturnValue;
	    }
	}
    
      /// <summary>
      /// Write-only flag that is forwarded straight to the ParameterSet for an extent function
      /// return value.
      /// </summary>
      public bool IsReturnExtent 
      {
        set 
        {
          m_params.funcIsExtent = value;
        }
      }

	  public UnknownType UnknownReturnType
	  {
		set
		{
			m_params.funcUnknownType = value;
		}
	  }

	  /// <summary>
	  /// Overwrites anything set through UnknownReturnType: true selects HolderClass and false
	  /// selects None. Whichever of the two setters runs last wins.
	  /// </summary>
	  public bool IsReturnUnknown
	  {
		set
		{
			if (value == true)
				m_params.funcUnknownType = UnknownType.HolderClass;
			else
				m_params.funcUnknownType = UnknownType.None;
		}
	  }

	  /// <summary>
	  /// Maps a type code to the matching ParameterSet function-return setter. RECID returns as a
	  /// long and RAW as bytes. Codes with no case here, such as MEMPTR, LONGCHAR, TABLE and
	  /// DATASET, throw ClientException.
	  /// </summary>
	  public int ReturnType
	  {
		set
		{
		  switch(value)
		  {
              case ParmType.CHARACTER:
                m_params.setStringFunction(); break;
			  case ParmType.DATE:
                m_params.setDateFunction(); break;
			  case ParmType.LOGICAL:
                m_params.setBooleanFunction(); break;
			  case ParmType.INTEGER:
                m_params.setIntegerFunction(); break;
			  case ParmType.INT64:
                m_params.setInt64Function(); break;
			  case ParmType.DECIMAL:
                m_params.setDecimalFunction(); break;
			  case ParmType.RECID:
                m_params.setLongFunction(); break;
              case ParmType.RAW:
                m_params.setByteFunction(); break;
              case ParmType.HANDLE:
                m_params.setHandleFunction(); break;
              case ParmType.ROWID:
                m_params.setRowidFunction(); break;
			  case ParmType.COMHANDLE:
                m_params.setCOMHandleFunction(); break;
	          case ParmType.DATETIME:
                m_params.setDateTimeFunction(); break;
	          case ParmType.DATETIME_TZ:
                m_params.setDateTimeTZFunction(); break;
                default:
				throw new ClientException(JCMsg.jcMSG184, null);
		  }
		}
	  }

	/// <summary>
	/// Construct a <code>ParamArray</codeobject>.
	/// If a stored procedure output parameters need extents, calculate them
	/// and add the parameters after calling this constructor.
	/// </summary>
	/// <param name="numParams">Number of parameters</param>
	public ParamArray(int numParams)
	{
		m_params = new ParameterSet(numParams);
		m_schema = null;
	}
		
	/// <summary>
	/// Empties the parameters and drops the schema, so the next table or dataset parameter starts a
	/// fresh MetaSchema.
	/// </summary>
	public void Clear()
	{
		m_params.cleanUp();
		m_schema = null;
	}
	
	/// <summary>
	/// Add an input or output logical parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="b">Logical value to store</param>
	/// <param name="m">Parameter mode: input, output or input/output</param>
	public void AddLogical(int position, bool b, int m)
	{
		// Mode 3 (INPUT | OUTPUT, that is 1 | 2) is normalized to ParamArrayMode.INPUT_OUTPUT,
		// which is 4. Every typed Add method does this before the mode is stored.
		if (m == 3)
			m = 4;
		// The position is shifted to 1-based, so position 0 is stored as parameter 1.
		m_params.setParameter(position+1,b,m,ParmType.LOGICAL,false,0,null);
	}
	
	/// <summary>
	/// Add a logical parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode: input, output or input/output</param>
	public void AddLogical(int position, BooleanHolder o, int m)
	{
		if (m == 3)
			m = 4;
		// The holder is flagged as unknown-capable only for pure OUTPUT (2). Because this test
		// runs after the 3 to 4 mapping, input and input-output holders are both sent with the
		// flag false.
		if (m == 2)
			m_params.setParameter(position+1,o,m,ParmType.LOGICAL,false,0,true,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.LOGICAL,false,0,false,null);
	}

	/// <summary>
	/// Add a logical parameter that has a null value.  For
	/// definiteness, declare the parameter to be Int because it doesn't
	/// matter how its declared as long as it has no value.
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Null value</param>
	/// <param name="m">Parameter mode: input, output, or input/output</param>
	public void AddLogical(int position, System.Nullable<bool> d, int m)
	{
		if (m == 3)
			m = 4;
		// Only an OUTPUT Nullable parameter is marked NullableType. For input and input-output the
		// value is passed with UnknownType.None.
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,d,m,ParmType.LOGICAL,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,d,m,ParmType.LOGICAL,false,0,UnknownType.None,null);
	}

	/// <summary>
	/// Add a logical extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="b">Logical array of values</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of logical values in the array</param>
	public void AddLogicalArray(int position, bool[] b, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		// The parameter is marked as an extent, with extentValue as its element count. extentValue
		// is passed as given; it is not taken from b.Length.
		m_params.setParameter(position+1,b,m,ParmType.LOGICAL,true,extentValue,null);
	}

	/// <summary>
	/// Add a logical extent parameter using BooleanHolder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Array of BooleanHolder objects</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of logical values in the array</param>
	public void AddLogicalArray(int position, BooleanHolder[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		// Holder arrays are flagged as unknown-capable in every mode, unlike the single-holder
		// overload, which does so only for OUTPUT.
		m_params.setParameter(position+1,o,m,ParmType.LOGICAL,true,extentValue,true,null);
	}

	/// <summary>
	/// Add an logical extent parameter using Nullable boolean objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Array of Logical objects</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of logical values in the array</param>
	public void AddLogicalArray(int position, System.Nullable<bool>[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		// Nullable arrays are marked NullableType in every mode, unlike the single Nullable
		// overload.
		m_params.setParameter(position+1,o,m,ParmType.LOGICAL,true,extentValue,UnknownType.NullableType,null);
	}

	/// <summary>
	/// Add an integer parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="n">Integer to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddInteger(int position, int n, int m)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,n,m,ParmType.INTEGER,false,0,null);
	}

	/// <summary>
	/// Add an integer parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddInteger(int position, IntHolder o, int m)
	{
		if (m == 3)
			m = 4;
		// Same rule as the logical holder overload: the flag is true only for OUTPUT.
		if (m == 2)
			m_params.setParameter(position+1,o,m,ParmType.INTEGER,false,0,true,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.INTEGER,false,0,false,null);
	}

	/// <summary>
	/// Add an integer parameter that has a null value.  For
	/// definiteness, declare the parameter to be Int because it doesn't
	/// matter how its declared as long as it has no value.
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddInteger(int position, System.Nullable<int> d, int m)
	{
		if (m == 3)
			m = 4;
		// Same rule as the logical Nullable overload: NullableType only for OUTPUT.
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,d,m,ParmType.INTEGER,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,d,m,ParmType.INTEGER,false,0,UnknownType.None,null);
	}

	/// <summary>
	/// Add an integer extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="n">Integer array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of integers in the array</param>
	public void AddIntegerArray(int position, int[] n, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,n,m,ParmType.INTEGER,true,extentValue,null);
	}
	
	/// <summary>
	/// Add an integer extent parameter using IntHoder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">IntHolder array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of integers in the array</param>
	public void AddIntegerArray(int position, IntHolder[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.INTEGER,true,extentValue,true,null);
	}

	/// <summary>
	/// Add an integer extent parameter using Nullable int objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Array of Nullable integers to store as a Progress integer</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of integers in the array</param>
	public void AddIntegerArray(int position, System.Nullable<int>[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.INTEGER,true,extentValue,UnknownType.NullableType,null);
	}

	/// <summary>
	/// Add an int64 parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="n">Long to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddInt64(int position, long n, int m)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,n,m,ParmType.INT64,false,0,null);
	}

	/// <summary>
	/// Add an int64 parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddInt64(int position, LongHolder o, int m)
	{
		if (m == 3)
			m = 4;
		if (m == 2)
			m_params.setParameter(position+1,o,m,ParmType.INT64,false,0,true,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.INT64,false,0,false,null);
	}

	/// <summary>
	/// Add an integer parameter that has a null value.  For
	/// definiteness, declare the parameter to be Int because it doesn't
	/// matter how its declared as long as it has no value.
	/// </summary>
	/// <param name="position">Position in the ParamArraym 0 base</param>
	/// <param name="d">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddInt64(int position, System.Nullable<long> d, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,d,m,ParmType.INT64,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,d,m,ParmType.INT64,false,0,UnknownType.None,null);
	}
	
	/// <summary>
	/// Add an int64 extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="n">Long array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of longs in the array</param>
	public void AddInt64Array(int position, long[] n, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,n,m,ParmType.INT64,true,extentValue,null);
	}

	/// <summary>
	/// Add an int64 extent parameter using LongHolder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">LongHolder array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of integers in the array</param>
	public void AddInt64Array(int position, LongHolder[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.INT64,true,extentValue,true,null);
	}

	/// <summary>
	/// Add an integer extent parameter using Nullable long objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Array of Nullable longs to store as a Progress int64</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of longs in the array</param>
	public void AddInt64Array(int position, System.Nullable<long>[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.INT64,true,extentValue,UnknownType.NullableType,null);
	}

	/// <summary>
	/// Add an recid parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="l">Recid to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddRecid(int position, long l, int m)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,l,m,ParmType.RECID,false,0,null);
	}

	/// <summary>
	/// Add a recid parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="l">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddRecid(int position, LongHolder l, int m)
	{
		if (m == 3)
			m = 4;
		// From here on, the holder overloads compare against ParamArrayMode.OUTPUT instead of the
		// literal 2. Both are the same value.
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,l,m,ParmType.RECID,false,0,true,null);
		else
			m_params.setParameter(position+1,l,m,ParmType.RECID,false,0,false,null);
	}

	/// <summary>
	/// Add a recid parameter that has a null value.  For
	/// definiteness, declare the parameter to be Int because it doesn't
	/// matter how its declared as long as it has no value.
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddRecid(int position, System.Nullable<long> d, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,d,m,ParmType.RECID,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,d,m,ParmType.RECID,false,0,UnknownType.None,null);
	}
	
	/// <summary>
	/// Add a recid extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="l">Recid array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of recids in the array</param>
	public void AddRecidArray(int position, long[] l, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,l,m,ParmType.RECID,true,extentValue,null);
	}

	/// <summary>
	/// Add a recid extent parameter using LongHoder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="l">Array of LongHolder objects to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of recids in the array</param>
	public void AddRecidArray(int position, LongHolder[] l, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,l,m,ParmType.RECID,true,extentValue,true,null);
	}

	/// <summary>
	/// Add a recid extent parameter using Nullable decimal objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Array of Nullable decimals to store as a Progress recid</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of decimals in the array</param>
	public void AddRecidArray(int position, System.Nullable<decimal>[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		// This RECID extent takes Nullable<decimal> elements, while the scalar RECID overloads
		// take long.
		m_params.setParameter(position+1,o,m,ParmType.RECID,true,extentValue,UnknownType.NullableType,null);
	}

	/// <summary>
	/// Add a decimal parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Decimal to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddDecimal(int position, decimal d, int m)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DECIMAL,false,0,null);
	}

	/// <summary>
	/// Add a decimal parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDecimal(int position, DecimalHolder o, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,o,m,ParmType.DECIMAL,false,0,true,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.DECIMAL,false,0,false,null);
	}

	/// <summary>
	/// Add a decimal parameter that has a null value.  For
	/// definiteness, declare the parameter to be Int because it doesn't
	/// matter how its declared as long as it has no value.
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDecimal(int position, System.Nullable<decimal> d, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,d,m,ParmType.DECIMAL,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,d,m,ParmType.DECIMAL,false,0,UnknownType.None,null);
	}
	
	/// <summary>
	/// Add a decimal extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Decimal Array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of Decimals in the array</param>
	public void AddDecimalArray(int position, decimal[] d, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DECIMAL,true,extentValue,null);
	}

	
	/// <summary>
	/// Add a decimal extent parameter using DecimalHoder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Array of DecimalHolder objects to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of decimals in the array</param>
	public void AddDecimalArray(int position, DecimalHolder[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.DECIMAL,true,extentValue,true,null);
	}

	/// <summary>
	/// Add a decimal extent parameter using Nullable decimal objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Array of Nullable decimals to store as a Progress decimal</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of decimals in the array</param>
	public void AddDecimalArray(int position, System.Nullable<decimal>[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.DECIMAL,true,extentValue,UnknownType.NullableType,null);
	}

	/// <summary>
	/// Add a character parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="s">String to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddCharacter(int position, string s, int m)
	{
		if (m == 3)
			m = 4;
		// Character parameters have no holder or Nullable overload. The string, null or not, goes
		// straight to ParameterSet.
		m_params.setParameter(position+1,s,m,ParmType.CHARACTER,false,0,null);
	}

	/// <summary>
	/// Add a character extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="s">String array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of strings in the array</param>
	public void AddCharacterArray(int position, string[] s, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,s,m,ParmType.CHARACTER,true,extentValue,null);
	}
	
	/// <summary>
	/// Add a date parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Date to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddDate(int position, System.DateTime d, int m)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DATE,false,0,null);
	}

	/// <summary>
	/// Add a date parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDate(int position, System.Nullable<System.DateTime> d, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,d,m,ParmType.DATE,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,d,m,ParmType.DATE,false,0,UnknownType.None,null);
	}

	/// <summary>
	/// Add a date parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDate(int position, DateHolder o, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,o,m,ParmType.DATE,false,0,true,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.DATE,false,0,false,null);
	}
	
	/// <summary>
	/// Add a date extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Date array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of Dates in the array</param>
	public void AddDateArray(int position, System.DateTime[] d, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DATE,true,extentValue,null);
	}

	/// <summary>
	/// Add a date extent parameter using DateHoder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">DateHolder array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of dates in the array</param>
	public void AddDateArray(int position, DateHolder[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.DATE,true,extentValue,true,null);
	}

	/// <summary>
	/// Add a date extent parameter using Nullable DateTime objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Array of Nullable DateTimes to store as a Progress date</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of dates in the array</param>
	public void AddDateArray(int position, System.Nullable<System.DateTime>[] d, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DATE,true,extentValue,UnknownType.NullableType,null);
	}
	
	/// <summary>
	/// Add a raw parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="b">Byte array to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddRaw(int position, byte[] b, int m)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,b,m,ParmType.RAW,false,0,null);
	}
	
	/// <summary>
	/// Add a raw extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="b">Array of byte arrays to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of byte arrays in the array</param>
	public void AddRawArray(int position, byte[][] b, int m, int extentValue)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,b,m,ParmType.RAW,true,extentValue,null);
	}
	
	/// <summary>
	/// Add a rowid parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="r">Rowid object to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddRowid(int position, Rowid r, int m)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,r,m,ParmType.ROWID,false,0,null);
	}
	
	/// <summary>
	/// Add a rowid extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="r">Array of Rowid objects</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of Rowids in the array</param>
	public void AddRowidArray(int position, Rowid[] r, int m, int extentValue)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,r,m,ParmType.ROWID,true,extentValue,null);
	}

	/// <summary>
	/// Add a MEMPTR parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="p">Memptr object to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddMemptr(int position, Memptr p, int m)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,p,m,ParmType.MEMPTR,false,0,null);
	}
	
	/// <summary>
	/// Add a MEMPTR extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="p">Array of Memptr objects</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of MEMPTRs in the array</param>
	public void AddMemptrArray(int position, Memptr[] p, int m, int extentValue)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,p,m,ParmType.MEMPTR,true,extentValue,null);
	}

	/// <summary>
	/// Add a handle parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="h">Handle object to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddHandle(int position, Handle h, int m)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,h,m,ParmType.HANDLE,false,0,null);
	}
	
	/// <summary>
	/// Add a handle extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="h">Array of Handle objects</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of Handles in the array</param>
	public void AddHandleArray(int position, Handle[] h, int m, int extentValue)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,h,m,ParmType.HANDLE,true,extentValue,null);
	}

	/// <summary>
	/// Add a COM handle parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="h">COMHandle object to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddCOMHandle(int position, COMHandle h, int m)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,h,m,ParmType.COMHANDLE,false,0,null);
	}
	
	/// <summary>
	/// Add a COM handle extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="h">Array of COMHandle objects</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of COMHandles in the array</param>
	public void AddCOMHandleArray(int position, COMHandle[] h, int m, int extentValue)
	{
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,h,m,ParmType.COMHANDLE,true,extentValue,null);
	}
	
	/// <summary>
	/// Add a table parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="r">Resultset object to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="metaData">MetaData object containing table's metadata</param>
	public void AddTable(int position, DataTable r, int m, TempTableMetaData metaData)
	{
		// Without metadata the name stays null. AddSchema then receives null and registers no
		// schema entry for this table.
		string name = null;
		if (metaData != null)
			name = metaData.StrongTypeName;

		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,r,m,ParmType.TABLE,false,0,name);
		// AddSchema receives the 1-based position and the already normalized mode.
		AddSchema(metaData == null ? null : metaData.MetaData,position+1,m,ParmType.TABLE);
	}
			
	/// <summary>
	/// Add a table-handle  parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="dt">Resultset object to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="metaData">MetaData object containing table's metadata</param>
	
	public void AddTableHandle(int position, DataTable dt, int m, TempTableMetaData metaData)
	{
		DataTableMetaData name = null;

		// An OUTPUT table-handle with no metadata gets an empty DataTableMetaData, so a schema
		// entry is still registered for the returned table. This test runs before the 3 to 4
		// mapping, which does not matter here because OUTPUT is 2.
		if (m == ParamArrayMode.OUTPUT && metaData == null)
		{
			name = new DataTableMetaData();
		}
		else
		{
			name = metaData.MetaData;
		}

		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,dt,m,ParmType.TABLEHANDLE,false,0,null);
		AddSchema(name,position+1,m,ParmType.TABLEHANDLE);
	}
			
	/// <summary>
	/// Add a DataSet parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="ds">Resultset object to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="metaData">MetaData object containing Dataset's metadata</param>
	public void AddDataset(int position, DataSet ds, int m, ProDataSetMetaData metaData)
	{
		string name = null;
		
		// For datasets the mode is normalized first, so the metadata's InOut below records 4
		// rather than 3.
		if (m == 3)
			m = 4;
			
		if (metaData != null)
		{
			name = metaData.StrongTypeName;
			// The metadata is stamped with this parameter's 1-based position and mode. Reusing the
			// same ProDataSetMetaData for another parameter overwrites these values.
			metaData.ParmNum = position+1;
			metaData.InOut = m;
		}

		m_params.setParameter(position+1,ds,m,ParmType.DATASET,false,0,name);
		AddSchema(metaData == null ? null : metaData.MetaData,position+1,m,ParmType.DATASET);
	}
	
	/// <summary>
	/// Add a Dataset-handle parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="ds">Resultset object to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="metaData">MetaData object containing table's metadata</param>
	
	public void AddDatasetHandle(int position, DataSet ds, int m, ProDataSetMetaData metaData)
	{
		DataSetMetaData name = null;

		// An OUTPUT dataset-handle with no metadata gets an empty DataSetMetaData, so a schema
		// entry is still registered.
		if (m == ParamArrayMode.OUTPUT && metaData == null)
		{
			name = new DataSetMetaData(0, "", position, m, "");		
		}
        else if (metaData != null)
        {
            // The metadata is stamped with the 1-based position and with the mode exactly as the
            // caller passed it.
            metaData.ParmNum = position+1;
            metaData.InOut = m;
            name = metaData.MetaData;
        }
				
		if (m == 3)
			m = 4;

		m_params.setParameter(position+1,ds,m,ParmType.DATASETHANDLE,false,0,null);
		AddSchema(name,position+1,m,ParmType.DATASETHANDLE);
	}
			
	/// <summary>
	/// Add a datetime parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">DateTime to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddDatetime(int position, System.DateTime d, int m)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DATETIME,false,0,null);
	}
	
	/// <summary>
	/// Add a datetime parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDatetime(int position, DateHolder o, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,o,m,ParmType.DATETIME,false,0,true,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.DATETIME,false,0,false,null);
	}

	/// <summary>
	/// Add a datetime parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDatetime(int position, System.Nullable<System.DateTime> d, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,d,m,ParmType.DATETIME,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,d,m,ParmType.DATETIME,false,0,UnknownType.None,null);
	}
	
	/// <summary>
	/// Add a datetime extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">DateTime Array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of DateTimes in the array</param>
	public void AddDatetimeArray(int position, System.DateTime[] d, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DATETIME,true,extentValue,null);
	}

	/// <summary>
	/// Add a datetime extent parameter using DateHoder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">DateHolder array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of datetimes in the array</param>
	public void AddDatetimeArray(int position, DateHolder[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.DATETIME,true,extentValue,true,null);
	}

	/// <summary>
	/// Add a datetime extent parameter using Nullable DateTime objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">NewArray of Nullable DateTimes to store as a Progress datetime</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of datetimes in the array</param>
	public void AddDatetimeArray(int position, System.Nullable<System.DateTime>[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.DATETIME,true,extentValue,UnknownType.NullableType,null);
	}
	
	//Datetime-tz parameter support
	/// <summary>
	/// Add a datetime-tz parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Datetime-tz to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddDatetimeTZ(int position, System.DateTime d, int m)
	{
		if (m == 3)
			m = 4;
		// Unlike the other scalar overloads, this one passes the unknown flag explicitly as false.
		m_params.setParameter(position+1,d,m,ParmType.DATETIME_TZ,false,0,false,null);
	}
	
	/// <summary>
	/// Add a datetime-tz parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDatetimeTZ(int position, DateHolder o, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,o,m,ParmType.DATETIME_TZ,false,0,true,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.DATETIME_TZ,false,0,false,null);
	}

	/// <summary>
	/// Add a datetime-tz parameter that has a null value
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">Null value</param>
	/// <param name="m">Parameter mode</param>
	public void AddDatetimeTZ(int position, System.Nullable<System.DateTime> o, int m)
	{
		if (m == 3)
			m = 4;
		if (m == ParamArrayMode.OUTPUT)
			m_params.setParameter(position+1,o,m,ParmType.DATETIME_TZ,false,0,UnknownType.NullableType,null);
		else
			m_params.setParameter(position+1,o,m,ParmType.DATETIME_TZ,false,0,UnknownType.None,null);
	}
	
	/// <summary>
	/// Add a datetime-tz extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="d">Datetime-tz Array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of Datetime-tzs in the array</param>
	public void AddDatetimeTZArray(int position, System.DateTime[] d, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,d,m,ParmType.DATETIME_TZ,true,extentValue,null);
	}

	/// <summary>
	/// Add a datetime-tz extent parameter using DateHoder objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">DateHolder array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of datetime-tzs in the array</param>
	public void AddDatetimeTZArray(int position, DateHolder[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.DATETIME_TZ,true,extentValue,true,null);
	}

	/// <summary>
	/// Add a datetime-tz extent parameter using Nullable DateTime objects
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="o">NewArray of Nullable DateTimes to store as a Progress datetime-tz</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of datetime-tzs in the array</param>
	public void AddDatetimeTZArray(int position, System.Nullable<System.DateTime>[] o, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,o,m,ParmType.DATETIME_TZ,true,extentValue,UnknownType.NullableType,null);
	}

	//Longchar parameter support
	/// <summary>
	/// Add a longchar parameter
	/// </summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="s">String to store</param>
	/// <param name="m">Parameter mode</param>
	public void AddLongChar(int position, string s, int m)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,s,m,ParmType.LONGCHAR,false,0,null);
	}

	/// <summary>
	/// Add a longchar extent parameter
	///	</summary>
	/// <param name="position">Position in the ParamArray, 0 base</param>
	/// <param name="s">String array to store</param>
	/// <param name="m">Parameter mode</param>
	/// <param name="extentValue">Number of longchars in the array</param>
	public void AddLongCharArray(int position, string[] s, int m, int extentValue)
	{
		if (m == 3)
			m = 4;
		m_params.setParameter(position+1,s,m,ParmType.LONGCHAR,true,extentValue,null);
	}

    /// <summary>
    /// The position is 0-based, the same as in the Add methods. The +1 addresses the same
    /// ParameterSet slot they filled.
    /// </summary>
    public Object GetOutputParameter(int position)
    {
        return m_params.getOutputParameter(position+1);
    }

       /// <summary>
       /// Generic entry point that takes a raw type code. It does not map mode 3 to 4, and it
       /// always passes the unknown flag as true.
       /// </summary>
       public void AddParameter(int position, Object v, int m, int proType, int extentValue, MetaDataBase metaData) 
    {
        bool extent = false;
        string name = null;

        // Only an extentValue above 1 marks the parameter as an extent; 0 or 1 is stored as a
        // scalar.
        if (extentValue > 1)
            extent = true;

        // TABLE and TABLEHANDLE
        if (proType == ParmType.TABLE || proType == ParmType.TABLEHANDLE)
        {
            // OUTPUT without metadata gets an empty DataTableMetaData. Otherwise metaData is cast
            // to TempTableMetaData and unwrapped to its inner DataTableMetaData before AddSchema.
            if (m == ParamArrayMode.OUTPUT && metaData == null)
            {
                metaData = new DataTableMetaData();
            }
            else
            {
                TempTableMetaData tmd = (TempTableMetaData) metaData;
                name = tmd.StrongTypeName;
                metaData = tmd.MetaData;
            }
        }
        else if (proType == ParmType.DATASET || proType == ParmType.DATASETHANDLE)
        {
            // Dataset metadata is unwrapped from ProDataSetMetaData to DataSetMetaData and stamped
            // with the 1-based position and mode. If metadata is null and the mode is not OUTPUT,
            // metaData stays null and no schema is added.
            if (m == ParamArrayMode.OUTPUT && metaData == null)
            {
                metaData = new DataSetMetaData(0, "", position, m, "");
            }
            else if (metaData != null)
            {
                ProDataSetMetaData tmd = (ProDataSetMetaData) metaData;
	            tmd.ParmNum = position+1;
	            tmd.InOut = m;
                name = tmd.StrongTypeName;
                metaData = tmd.MetaData;
            }
        }

	    // name is the strong type name for table and dataset parameters with metadata; otherwise
	    // it is null.
	    m_params.setParameter(position+1,v,m,proType,extent,extentValue,true,name);
        if (metaData != null)
	        AddSchema(metaData,position+1,m,proType);
    }

 	/*
	 * Allocate and add a MetaSchema object, if one is not available.
	 */
	public void AddSchema(MetaDataBase metaData, int position, int m, int proType) 
	{
		// Null metadata is a no-op, so callers may pass it through unchecked. Type codes other
		// than the four table and dataset kinds add nothing to the schema.
		if (metaData != null) 
		{
			if (m_schema == null)
				m_schema = new MetaSchema();
			if (proType == ParmType.DATASET || proType == ParmType.DATASETHANDLE) 
			{
				// For dataset kinds, metaData must be a DataSetMetaData. Each of its table
				// indicators is given the same position and mode as the dataset itself.
				DataSetMetaData dsmd = (DataSetMetaData) metaData;
				m_schema.addDataSetSchema(dsmd, position, m);
				for (int i = 0; i < dsmd.TableCount; i++) 
				{
					DataTableMetaDataIndicator dtmdi = dsmd.dtmdi[i];
					dtmdi.ParamNum = position;
					dtmdi.InOut = m;
				}
			}
			else if (proType == ParmType.TABLE || proType == ParmType.TABLEHANDLE) 
			{
				// For table kinds, metaData must be a DataTableMetaData.
				m_schema.addDataTableSchema((DataTableMetaData) metaData, position, m);
			}
		}
	}
  }
}
