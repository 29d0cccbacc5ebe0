using System;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>An internal error of the Open Client runtime (Java Error): not an Open4GLException.</summary>
    public class Open4GLError : ProException
    {
        public Open4GLError()
        {
        }

        public Open4GLError(Exception previous) : base(previous.Message, null, previous, false)
        {
        }

        public Open4GLError(long msgId, object[] args) : base(msgId, args)
        {
        }

        public Open4GLError(long msgId, object[] args, Exception previous) : base(msgId, args, previous)
        {
        }
    }
}
