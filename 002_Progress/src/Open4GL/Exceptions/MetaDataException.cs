using System;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>The meta data (schema) of a temp-table or ProDataSet parameter is not valid.</summary>
    public class MetaDataException : Open4GLException
    {
        public MetaDataException(string msgId, object[] args) : base(msgId, args, true)
        {
        }
    }
}
