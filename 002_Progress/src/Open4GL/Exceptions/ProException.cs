using System;
using Progress.Common.Exception;

namespace Progress.Open4GL.Exceptions
{
    /// <summary>
    /// Root of the Open Client exceptions. An exception carries a message number (or a
    /// jcMSG string id, or a %s format) and its arguments; its Message is the text of
    /// that message with the arguments filled in.
    /// </summary>
    public class ProException : Exception, IChainableException
    {
        private long m_messageId;
        private object[] m_args;

        public ProException()
        {
        }

        public ProException(long msgId, object[] args) : this(msgId, args, null)
        {
        }

        public ProException(long msgId, object[] args, Exception previous)
            : base(ExceptionMessageAdapter.getMessage(promsgsNumber(msgId), args), previous)
        {
            m_messageId = promsgsNumber(msgId);
            m_args = args;
        }

        /// <summary>A jcMSG string id, or else a format with %s placeholders.</summary>
        public ProException(string format, object[] args) : this(format, args, null, false)
        {
        }

        public ProException(string format, object[] args, Exception previous) : this(format, args, previous, false)
        {
        }

        public ProException(string msgId, object[] args, bool isStringId) : this(msgId, args, null, isStringId)
        {
        }

        public ProException(string msgId, object[] args, Exception previous, bool isStringId)
            : base(textOf(msgId, args), previous)
        {
            m_messageId = stringIdNumber(msgId);
            m_args = args;
        }

        /// <summary>The promsgs number of the message, 0 for a plain format.</summary>
        public virtual long MessageId
        {
            get { return m_messageId; }
        }

        public virtual Exception Previous
        {
            get { return InnerException; }
        }

        public virtual object getArgument(int index)
        {
            return (m_args == null || index < 0 || index >= m_args.Length) ? null : m_args[index];
        }

        // Small ids are indexes into the Open Client's message map (jcMSG001..070).
        private static long promsgsNumber(long id)
        {
            return (id > 0 && id <= 70) ? MessageMap.getMessage(id) : id;
        }

        // A jcMSGnnn id is joined to its promsgs number in jcMsg_Fields.
        private static long stringIdNumber(string id)
        {
            System.Reflection.FieldInfo f = (id == null || !id.StartsWith("jcMSG")) ? null :
                typeof(Progress.Message.jcMsg_Fields).GetField(id);
            return f == null ? 0 : (long)f.GetValue(null);
        }

        private static string textOf(string msgId, object[] args)
        {
            long number = stringIdNumber(msgId);
            return number != 0 ? ExceptionMessageAdapter.getMessage(number, args)
                               : ExceptionMessageAdapter.format(msgId, args);
        }
    }
}
