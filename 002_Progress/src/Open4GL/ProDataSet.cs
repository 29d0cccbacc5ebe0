using System;
using System.Data;
using System.Runtime.CompilerServices;
using Progress.Message;
using Progress.Open4GL;
using Progress.Open4GL.Exceptions;
namespace Progress.Open4GL
{
    /// <summary>
    /// This class is a wrapper for the .NET DataSet class. Use this class when you need to
    /// use DataSet, DataRelation or any of the other DataRelations class without using .NET libraries
    /// directly. Operations for the DataSet object are actually handled by calling the
    /// .NET DataSet functions.
    /// </summary>
    public class ProDataSet : DataSet
    {
        /// <summary>
        /// Constructor to make new System.Data.DataSet object.
        /// </summary>
        public ProDataSet() : base() {}

        /// <summary>
        /// Constructor to make new System.Data.DataSet object.
        /// </summary>
        /// <param name="dataSetName">The name to be given to the 
        /// DataSetName property of the internal DataSet object </param>
        public ProDataSet(string dataSetName)
            : base(dataSetName)
        {
        }

        /// <summary>
        /// This is the serialization constructor. It is passed straight to DataSet so that a
        /// derived or deserialized ProDataSet can rebuild its schema.
        /// </summary>
        protected ProDataSet(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context, bool ConstructSchema)
            : base(info, context, ConstructSchema)
        {
        }

        /// <summary>
        /// Returns null for a null collection, a missing key or a failed lookup. Callers treat null
        /// and the empty string as "not set".
        /// </summary>
        internal static object getExtendedProp(System.Data.PropertyCollection extendProp, string key)
        {
            object obj = null;
            if (extendProp == null)
            {
                return obj;
            }
            try
            {
                obj = extendProp[key];
            }
            catch (System.Exception) { }

            return obj;
        }

        /// <summary>
        /// When calling a ProDataset method on the client, outgoing ProDataset buffers have a
        /// boolean, bDataSourceModified, to indicate if any attached data-sources have been modified.
        /// This method gets the bDataSourceModified value for any ProDataset buffer passed from the client.
        /// </summary>
        /// <param name="ds">ProDataset buffer passed from the client</param>
        /// <returns>Value of bDataSourceModified for the ProDataset buffer</returns>
        public static bool GetDataSourceModified(System.Data.DataSet ds)
        {
            if (ds == null)
            {
                return false;
            }
            bool bval = false;
            try
            {
                // The flag is stored as text. "True" or "true" gives true. A missing, empty or
                // unparsable value gives false, because the exception is swallowed.
                string strBool = (string)getExtendedProp(ds.ExtendedProperties, "PROGRESS.bdata_source_mod");
                if (strBool != null && !strBool.Equals(String.Empty))
                {
                    bval = System.Convert.ToBoolean(strBool);
                }
            }
            catch (System.Exception) { }

            return bval;
        }

        /// <summary>
        /// Used to determine how to tag a ProDataSet when serializing it
        /// when passed to ProDataSet app params
        /// </summary>
        public static bool GetRejected(System.Data.DataSet ds)
        {
            if (ds == null)
            {
                return false;
            }
            bool bval = false;
            try
            {
                // Follows the same rule as GetDataSourceModified: only text that Convert.ToBoolean
                // accepts as true yields true, and everything else yields false.
                string strBool = (string)getExtendedProp(ds.ExtendedProperties, "PROGRESS.brejected");
                if (strBool != null && !strBool.Equals(String.Empty))
                {
                    bval = System.Convert.ToBoolean(strBool);
                }
            }
            catch (System.Exception) { }

            return bval;
        }
    }
}
