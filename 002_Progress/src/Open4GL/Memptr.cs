using System;
namespace Progress.Open4GL
{
#region .cs
    /// <summary>
    ///  Memptr is a class that holds an ABL MEMPTR
    /// </summary>	
    public class Memptr
   {
      internal byte[] m_bytes = null;

      public virtual byte[] Bytes
      {
         get
         {
            return m_bytes;
         }
         set
         {
            m_bytes = value;
         }
      }
      /// <summary>
      /// Construct a new Memptr object
      /// </summary>
      public Memptr()
      {
      }
      /// <summary>
      /// Construct a new Memptr object and assign a byte array
      /// </summary>
      public Memptr(byte[] bytes)
      {
         m_bytes = bytes;
      }

      /// <summary>
      /// Puts a byte array into a new Memptr structure
      /// </summary>
      public virtual void putBytes(byte[] bytes)
      {
         // Stores the caller's array reference without copying, so later changes to that array
         // show through Bytes; a null argument is kept as null.
         m_bytes = bytes;
      }

   }
#endregion .cs
}
