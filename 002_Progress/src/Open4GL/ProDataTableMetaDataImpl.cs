using System;
using Progress.Message;
using Progress.Open4GL;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL
{
    /// <summary>
    /// ProDataTableMetaDataImpl is an implementation of DataTableMetaData.  DynamicAPI
    /// users should use this like any other MetaData class.
    /// </summary>
    public class ProDataTableMetaDataImpl : DataTableMetaData
    {
        /// <summary>
        /// This is kept so that setFieldMetaData can range-check field numbers against the count
        /// given to the constructor.
        /// </summary>
        private int m_numFields;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="numFields"> specifies the number of fields defined in the table
        /// table</param>
        public ProDataTableMetaDataImpl(int numFields)
            : base(0, numFields, null)
        {
            m_numFields = numFields;
        }

        /// <summary>
        /// Public method for setting properties on a field of a TABLE or TABLE-HANDLE parameter.
        /// 
        /// Throws ProDataException
        /// </summary>
        /// <param name="fieldNum"> Value of the field for which metadata is specified</param>
        /// <param name="name"> Name of the field</param>
        /// <param name="extent"> The extent of the field, &gt;1 if the field is an array</param>
        /// <param name="proType"> The ABL datatype of the field</param>
        public virtual void setFieldMetaData(int fieldNum, String name, int extent, int proType)
        {
            // Field numbers are 1-based: with 5 fields, only 1 to 5 are accepted. Each
            // Open4GLException here is built only for its message text, which is carried into the
            // ProDataException.
            if (fieldNum < 1 || fieldNum > m_numFields)
            {
                Open4GLException e =
                    new Open4GLException(JCMsg.jcMSG010, new object[] { fieldNum }, true);
                throw new ProDataException(e.Message);
            }
            if (name == null)
            {
                Open4GLException e =
                    new Open4GLException(JCMsg.jcMSG136, null, true);
                throw new ProDataException(e.Message);
            }
            // An extent of 0 is accepted; only negative values are rejected.
            if (extent < 0)
            {
                Open4GLException e =
                    new Open4GLException(JCMsg.jcMSG137, null, true);
                throw new ProDataException(e.Message);
            }
            // Accepts 1 to PRO_LASTTYPE. This rejects PRO_UNSPECIFIED (0) but still lets through
            // the skipped numbers inside that range.
            if (proType < 1 || proType > Parameter.PRO_LASTTYPE)
            {
                Open4GLException e =
                    new Open4GLException(JCMsg.jcMSG138, null, true);
                throw new ProDataException(e.Message);
            }
            try
            {
                base.setFieldDesc(fieldNum, name, extent, proType);
            }
            catch (Open4GL.Exceptions.Open4GLError oe)
            {
                // Only message 7221 from setFieldDesc is translated into a ProDataException, and
                // the original error is kept as the inner exception.
                if (oe.MessageId == 7221L)
                {
                    Open4GLException e =
                        new Open4GLException(JCMsg.jcMSG139, null, true);
                    throw new ProDataException(e.Message, oe);
                }
            }
        }

    }
}
