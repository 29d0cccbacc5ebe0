using System;
using Progress.Open4GL.DynamicAPI;

namespace Progress.Open4GL.DynamicAPI
{
/// <summary> Describes fields and tables, which are called "matrices" in the code.
/// Matrices contain a number of "dimensions" that describe the indices into
/// an array of fields.  A matrix with one dimension will be a field; a matrix
/// with two dimensions will be an array of fields; and a matrix with three
/// dimensions will be an array of arrays of fields.  Usually our arrays
/// are limited to just one dimension, so in practice matrices will describe
/// fields and tables.
/// This class only describes the schema for a field, i.e. it provides no
/// value storage.
/// </summary>
/// <seealso cref="MatrixDesc">
/// </seealso>
[Serializable]
public class FieldDesc 
{
	private System.String name;
	private int extents;
	private int type;
	private int m_position;
	private int m_user_order;
	private int m_flag;
	private System.String m_initial_value;
	private System.String m_caption;
	private int m_xml_mapping;
	private System.String m_extendedProps;
	private System.String m_helpStr;
	/// <summary>
	/// print shows this value plus one as the column number.
	/// </summary>
	private int numColumns;

	/// <summary>
	/// Getter for NumColumns property returns int count of number of DataTable columns for a given field
	/// </summary>
	
	internal int NumColumns
	{
		get
		{
			return numColumns;
		}
		
	}
	/// <summary>
	/// Getter for extents property returns int representation of field extents 
	/// </summary>
	internal int Extent
	{
		get
		{
			return extents;
		}
		
	}
	/// <summary>
	/// Getter for the field name
	/// </summary>
	/// 
	internal System.String Name
	{
		get
		{
			return name;
		}
	}
	/// <summary>
	/// Getter for type name returns string representation of type, eg CHARACTER
	/// </summary>
	internal System.String TypeName
	{
		
		get
		{
			return Parameter.proToName(type);
		}
	}
	/// <summary>
	/// Getter for .NET Data Type
	/// </summary>
	internal string DotNETType
	{
		get
		{
			return Parameter.proToDotNETClass(type);
		}
	}
	
	internal int SqlType
        {
                get
                {
                        return Parameter.proToSql(type);
                }
        }

	/// <summary>
	/// Getter that returns the datatype of the attribute backing the field
	/// </summary>
	internal int Type
	{
		get	
		{			
			return type;
		}
		
	}
	internal bool IsUnique
	{
		get	
		{			
			// The test is true whenever bit 0x1000 is set in the flag.
			if ((m_flag & IS_UNIQUE) > 0)	
				return true;
			else
				return false;
		}
		
	}

	/// <summary>
	/// Setter and Getter for caption
	/// </summary>
	internal string Caption
	{
		get
		{
			return m_caption;
		}
		set
		{
		
			m_caption = value;
		}
	}

	/// <summary>
	/// Setter and getter for position
	/// </summary>
	internal int Position
	{
		get
		{
			return m_position;
		}
		set
		{
			m_position = value;
		}
	}

	/// <summary>
	/// Setter and getter for user order
	/// </summary>
	internal int UserOrder
	{
		get
		{
			return m_user_order;
		}
		set
		{
			m_user_order = value;
		}
	}

	/// <summary>
	/// Getter for flag
	/// </summary>
	internal int Flag
	{
		get
		{
			return m_flag;
		}
	}

	/// <summary>
	/// Setter and getter for initial value
	/// </summary>
	internal string InitialValue
	{
		get
		{
			return m_initial_value;
		}
		set
		{
			m_initial_value = value;
		}
	}

	/// <summary>
	/// Getter and Setter for XML Mapping
	/// </summary>
	internal int XMLMapping
	{
		get
		{
			return m_xml_mapping;
		}
		set
		{
			m_xml_mapping = value;
		}
	}
	/// <summary>
	///  Getter for extended properties
	/// </summary>
	internal string ExtendedProps
	{
		get
		{
			return m_extendedProps;
		}
	}
	/// <summary>
	/// Getter for help string
	/// </summary>
	internal string HelpStr
	{
		get
		{
			return m_helpStr;
		}
	}
	/// <summary>
	/// Leaves position, order, flag and mapping at 0 and every optional string at null.
	/// </summary>
	internal FieldDesc(System.String n, int e, int t, int c)
	{
		name = n;
		extents = e;
		type = t;		
		numColumns = c;
		m_position = 0;
		m_user_order = 0;
		m_flag = 0; 
		m_initial_value = null; 
		m_caption = null;
		m_xml_mapping = 0;
		m_extendedProps = null;
		m_helpStr = null;
	}

	internal FieldDesc(System.String n, int e, int t, int c,int position,
		int user_order,int flag,String initial_value,String caption,int xml_mapping, string extendedProps, string helpStr)
	{
		name = n;
		extents = e;
		type = t;		
		numColumns = c;
		m_position = position;
		m_user_order = user_order;
		m_flag = flag;
		m_xml_mapping = xml_mapping;
		// An empty initial value is kept only for types 1 and 39. For any other type it becomes
		// null, so "" with type 4 stores null.
		if (initial_value == null)
			m_initial_value = null;					
		else if (initial_value.Length == 0)
		{
			if (t == 1 || t == 39)
				m_initial_value = initial_value;					
			else
				m_initial_value = null;
		}
		else
			m_initial_value = initial_value;					
		
		// Empty caption, extended properties and help string are stored as null, so their getters
		// never return "".
		if (caption == null || caption.Length == 0)
			m_caption = null;
		else
			m_caption = caption;
		if (extendedProps == null || extendedProps.Length == 0)
			m_extendedProps = null;
		else
			m_extendedProps = extendedProps;
		if (helpStr == null || helpStr.Length == 0)
			m_helpStr = null;
		else
			m_helpStr = helpStr;
	}

	internal void  print(Tracer tracer)
	{
		String n = "Field " + name;
		String pt = Parameter.proToName(type);
		// The extent is shown only when positive, for example "[3]" after the type name.
		if (extents > 0)
			pt = pt + "[" + extents.ToString() + "]";
		String DNT = "DotNET type " + Parameter.proToDotNETClass(type);
		String cols = "Column " + (numColumns + 1).ToString();
		tracer.print("      " + n + ",  " + pt + ",  " + DNT + ",  " + cols);
	}

    // Bit flag definitions for FLD_FLAG
    public static int CAN_READ = 	 0x00000001;
    public static int CAN_WRITE = 	 0x00000002;
    public static int CASE_SENSITIVE = 0x00000004;
    public static int KEY_FLD = 	 0x00000008;
    public static int READ_ONLY =	 0x00000010;
    public static int TTAB = 		 0x00000020;
    public static int MANDATORY = 	 0x00000040;
    public static int INI_DITEM = 	 0x00000080;
    public static int DEFAULT_VALS = 0x00000100;
    public static int LCL_INIT =	 0x00000200;
    public static int LIT_Q =		 0x00000400;
    public static int COLUMN_CODEPAGE = 0x00000800;
    /// <summary>
    /// IsUnique tests this bit of the flag.
    /// </summary>
    public static int IS_UNIQUE = 	0x00001000;
}
}
