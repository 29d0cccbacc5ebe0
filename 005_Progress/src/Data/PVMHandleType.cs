using System;

namespace Progress.Data
{
    /// <summary>
    /// Identifies various types of handles
    /// </summary>
    internal enum PVMHandleType
    {

        /// <summary>
        /// handle type is Query
        /// </summary>
        Query = 0,

        /// <summary>
        /// handle type is Buffer
        /// </summary>
        Buffer = 1,

        /// <summary>
        /// handle type is Dataset
        /// </summary>
        DataSet = 2,

        /// <summary>
        /// Unknown object
        /// </summary>
        Undefined = 3

    }
}
