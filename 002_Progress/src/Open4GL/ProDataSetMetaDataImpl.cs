using System;
using Progress.Message;
using Progress.Open4GL;
using Progress.Open4GL.DynamicAPI;
using Progress.Open4GL.Exceptions;

namespace Progress.Open4GL
{
    /// <summary>
    /// ProDataSetMetaDataImpl is an implementation of DataSetMetaData.  DynamicAPI
    /// users should use this like any other MetaData class.
    /// </summary>
    public class ProDataSetMetaDataImpl : DataSetMetaData
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ProDataSetMetaDataImpl()
            : base(0)
        { }


        /// <summary>
        /// Public method for setting properties on a field of a TABLE or TABLE-HANDLE parameter.
        /// </summary>
        /// <param name="fieldNum"> Value of the field for which metadata is specified</param>
        /// <param name="name"> Name of the field</param>
        /// <param name="extent"> The extent of the field, &gt;1 if the field is an array</param>
        /// <param name="proType"> The ABL datatype of the field</param>
        public virtual void setFieldMetaData(int fieldNum, String name, int extent, int proType)
        {
        }
    }
}
