namespace Progress.Open4GL
{
    /// <summary>
    /// This class is a wrapper for the OpenEdge ROWID Parameter value. This is a variable data type
    /// used in 4GL.
    /// </summary>
    public class Rowid
    {
        /// <summary>
        /// Gets/Sets byte values  
        /// </summary>
        public virtual System.Byte[] Bytes
        {
            set
            {
                m_bytes = value;
            }

            get
            {
                return m_bytes;
            }
        }

        /// <summary>
        /// This field is internal, so code in the same assembly can replace the array without going
        /// through Bytes or putBytes.
        /// </summary>
        internal System.Byte[] m_bytes = null;

        public Rowid()
        {
        }

        /// <summary>
        /// Constructor to make a new <code>Rowid</code> object.
        /// Allows creation of the object initializing the values.
        /// </summary>
        /// <param name="bytes">rowid value</param>
        public Rowid(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public virtual void putBytes(byte[] bytes)
        {
            // The caller's array reference is stored, not copied, so later changes to that array
            // show through Bytes.
            m_bytes = bytes;
        }
    }
}
