/*
 * Holds one relation between two tables of a data set: the parent and child table indexes, a flag
 * word whose bit value 2 marks the relation as nested, a pair count, the field pairs as one
 * comma-separated string, a link name and extended properties. GetPair reads individual pairs back
 * out of that string. The column and field query methods hold no data of their own; they return
 * fixed 0, null or true results, or throw.
 */
using Progress.Open4GL.Exceptions;
using System.Data.OleDb;
using System;
using Progress.Message;

namespace Progress.Open4GL.DynamicAPI
{
  public class DataRelationMetaData : MetaDataBase, IProDataRelationMetaData
  {
    private int m_ChildIx;
    private int m_ParentIx;
    private int m_Flag;
    private int m_NumPairs;
    private System.String m_PairsList;
    private System.String m_Linkname;
    private System.String m_ExtendedProperties;

    /// <summary>
    /// pairNum counts from 1: pair n is elements 2n-2 and 2n-1 of the comma split, so for "a,b,c,d"
    /// pair 2 is "c,d". Pair 0 or a pair past the end throws IndexOutOfRangeException, and a null
    /// PairsList throws NullReferenceException.
    /// </summary>
    public System.String GetPair(int pairNum)
    {
      string[] pairsCol = m_PairsList.Split(new char[] { ',' });
      String pair = pairsCol[(pairNum * 2) - 2] + ',' +
                    pairsCol[(pairNum * 2) - 1];
      return pair;
    }

    /// <summary>
    /// part 0 returns the whole pair, 1 its first name, 2 its second name, and any other value
    /// null.
    /// </summary>
    public System.String GetPair(int pairNum, int part)
    {
      String pair = GetPair(pairNum);
      if (part == 0)
        return pair;
      else
      {
        String[] parts = pair.Split(new char[] { ',' });
        if (part == 1)
          return parts[0];
        else if (part == 2)
          return parts[1];
        else
          return null;
      }
    }

    public int ChildIx
    {
      get
      {
        return m_ChildIx;
      }
      set
      {
        m_ChildIx = value;
      }
    }
    public int ParentIx
    {
      get
      {
        return m_ParentIx;
      }
      set
      {
        m_ParentIx = value;
      }
    }

    public int Flag
    {
      get
      {
        return m_Flag;
      }
      set
      {
        m_Flag = value;
      }
    }
    public bool Nested
    {
      get
      {
        // Nested reads and writes only bit value 2 of m_Flag and leaves the other bits alone: with
        // flag 5, setting Nested gives 7 and clearing it gives 5 again.
        if ((m_Flag & 2) != 0)
          return true;
        return false;
      }
      set
      {
        if (value == true)
          m_Flag |= 2;
        else
          m_Flag &= ~2;
      }
    }
    public int NumPairs
    {
      get
      {
        return m_NumPairs;
      }
      set
      {
        m_NumPairs = value;
      }
    }
    public System.String PairsList
    {
      get
      {
        return m_PairsList;
      }
      set
      {
        m_PairsList = value;
      }
    }

    public System.String Linkname
    {
      get
      {
        return m_Linkname;
      }
      set
      {
        m_Linkname = value;
      }
    }
    public System.String ExtendedProperties
    {
      get
      {
        return m_ExtendedProperties;
      }
      set
      {
        m_ExtendedProperties = value;
      }
    }

    public DataRelationMetaData()
      : base(1) // table index
    {
      m_ChildIx = 0;
      m_ParentIx = 0;
      m_Flag = 0;
      m_NumPairs = 0;
      m_PairsList = null;
      m_Linkname = null;
      m_ExtendedProperties = null;
    }

    /// <summary>
    /// Takes linkname first and forwards to the constructor below. Here parentIx comes before
    /// childIx, but in the other overload childIx comes first, so arguments must follow the
    /// overload chosen.
    /// </summary>
    public DataRelationMetaData(System.String linkname, int parentIx, int childIx,
                                int numPairs, System.String pairsList,
                                int flag, System.String extendedProperties)
      : this(childIx, parentIx, flag, numPairs, pairsList, linkname, extendedProperties)
    {
    }

    public DataRelationMetaData(int childIx, int parentIx, int flag, int numPairs,
                                System.String pairsList, System.String linkname,
                                System.String extendedProperties)
      : base(1) // table index
    {
      m_ChildIx = childIx;
      m_ParentIx = parentIx;
      m_Flag = flag;
      m_NumPairs = numPairs;
      m_PairsList = pairsList;
      m_Linkname = linkname;
      m_ExtendedProperties = extendedProperties;
    }

    /// <summary>
    /// Copies every field from mdata; since strings are immutable, sharing them is not visible. A
    /// null mdata throws NullReferenceException.
    /// </summary>
    public DataRelationMetaData(DataRelationMetaData mdata)
      : base(1) // table index
    {
      try
      {
        m_ChildIx = mdata.m_ChildIx;
        m_ParentIx = mdata.m_ParentIx;
        m_Flag = mdata.m_Flag;
        m_NumPairs = mdata.m_NumPairs;
        m_PairsList = mdata.m_PairsList;
        m_Linkname = mdata.m_Linkname;
        m_ExtendedProperties = mdata.m_ExtendedProperties;
      }
      catch (System.Data.OleDb.OleDbException e)
      {
        throw new ProDataException(e.ToString(), e);
      }
    }

    internal void columnToField()
    {
    }

    protected internal void validateCol(int column)
    {
    }

    private bool validateFld(int field)
    {
      return true;
    }

    public virtual int getProColumnType(int column)
    {
      return 0;
    }

    internal int fieldToColumn(int field, int indx)
    {
      return 0;
    }

    internal int fieldToColumn(System.String field, int indx)
    {
      return 0;
    }

    internal int fieldToColumn(System.String field)
    {
      return 0;
    }


    public virtual int getFieldProType(int field)
    {
      return 0;
    }

    public virtual int getColumnProType(int column)
    {
      return 0;
    }

    public virtual System.String getFieldDotNETTypeName(int field)
    {
      return null;
    }

    public virtual System.String getColumnDotNETTypeName(int column)
    {
      return null;
    }

    /// <summary>
    /// A relation has no table metadata, so this throws a plain System.Exception.
    /// </summary>
    public override DataTableMetaData getMetaData()
    {
      throw new System.Exception();
    }

    public virtual int getFieldExtent(int field)
    {
      // validateFld always returns true, so this returns 0 for any field.
      if (!validateFld(field))
        throw O4GLDataSet.getProDataException(JCMsg.jcMSG011, "S1002", field.ToString());
      return 0;
    }

    public override int getColumnCount()
    {
      return 0;
    }

    public override System.String getColumnName(int column)
    {
      return null;
    }

    public virtual System.String getFieldName(int field)
    {
      return null;
    }

    public virtual int getPosition(int field)
    {
      return 0;
    }

    public virtual int getUserOrder(int field)
    {
      return 0;
    }

    public virtual int getFlag(int field)
    {
      return 0;
    }

    public virtual System.String getInitialValue(int field)
    {
      return null;
    }

    public virtual System.String getCaption(int field)
    {
      return null;
    }

    public virtual int getXMLMapping(int field)
    {
      return 0;
    }

    public virtual System.String getExtendedProps(int field)
    {
      return null;
    }

    public virtual System.String getHelpStr(int field)
    {
      return null;
    }

    public override int getColumnType(int column)
    {
      return 0;
    }

    public override System.String getColumnTypeName(int column)
    {
      return null;
    }

    public virtual System.String getFieldTypeName(int field)
    {
      return null;
    }

    internal void print(Tracer tracer)
    {
    }

    /// <summary>
    /// The column-level queries from here on throw the exception obtained from
    /// O4GLDataSet.ProDataException.
    /// </summary>
    public override bool isCaseSensitive(int column)
    {
      throw O4GLDataSet.ProDataException;
    }

    public override bool isSearchable(int column)
    {
      throw O4GLDataSet.ProDataException;
    }

    public override bool isCurrency(int column)
    {
      throw O4GLDataSet.ProDataException;
    }

    public override System.String getTableName(int column)
    {
      throw O4GLDataSet.ProDataException;
    }

    public virtual System.String getColumnClassName(int column)
    {
      throw O4GLDataSet.ProDataException;
    }

  }
}
