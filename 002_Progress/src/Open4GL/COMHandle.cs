using System;
namespace Progress.Open4GL
{
#region .cs
    /// <summary>
    /// COM Handle class holds representation of ABL COM-HANDLE data types
    /// </summary>	
    public class COMHandle
   {
      internal long m_long = 0;

      public virtual long Long
      {
         get
         {
            return m_long;
         }
      }
      /// <summary>
      /// Construct a new COMHandle object
      /// </summary>
      public COMHandle()
      {
      }
      /// <summary>
      /// Construct a new COMHandle object and assign a long value
      /// </summary>
      public COMHandle(long longVal)
      {
         m_long = longVal;
      }

      /// <summary>
      /// Long has no setter and the field is internal, so callers outside the assembly can change
      /// the value only through this method.
      /// </summary>
      public virtual void putLong(long longVal)
      {
         m_long = longVal;
      }
   }
#endregion .cs
} // namespace Progress.Open4GL
