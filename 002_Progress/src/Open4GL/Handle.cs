using System;
namespace Progress.Open4GL
{
#region .cs
   /// <summary>
   /// Handle class holds representation of ABL HANDLE data types
   /// </summary>	
   public class Handle
   {
      internal long m_long = 0;

      public virtual long Long
      {
         get
         {
            return m_long;
         }
         set
         {
            m_long = value;
         }
      }
      /// <summary>
      /// Construct a new Handle object
      /// </summary>
      public Handle()
      {
      }
      /// <summary>
      /// Construct a new Handle object and assign a long value
      /// </summary>
      public Handle(long longVal)
      {
         m_long = longVal;
      }

      /// <summary>
      /// Does the same as the Long setter; neither checks the value, so zero and negative handles
      /// are stored as given.
      /// </summary>
      public virtual void putLong(long longVal)
      {
         m_long = longVal;
      }
   }
   #endregion .cs
} 
