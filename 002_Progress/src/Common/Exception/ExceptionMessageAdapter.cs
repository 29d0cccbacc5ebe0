namespace Progress.Common.Exception
{
    using System.Text;
    using IProMessage = Progress.Common.Message.IProMessage;

    /// <summary>
    /// Turns a message number and its arguments into the text an exception shows:
    /// the message subsystem gives the text of the number, the arguments fill its
    /// %s (or {n}) places, and the number follows in parentheses as in promsgs.
    /// </summary>
    public static class ExceptionMessageAdapter
    {
        private static IProMessage m_subsystem = new Progress.Common.Util.PromsgsBundle();

        public static IProMessage MessageSubsystem
        {
            get { return m_subsystem; }
            set { m_subsystem = value; }
        }

        public static string getMessage(long msgId, object[] args)
        {
            string text = m_subsystem == null ? null : m_subsystem.getMessage(msgId);
            if (text == null)
                text = (args == null || args.Length == 0) ? "Message number " + msgId : string.Join(" ", args);
            else
                text = format(text, args);
            return text + " (" + msgId + ")";
        }

        /// <summary>Fills %s / %d and {n} places of a format with the arguments, in order.</summary>
        public static string format(string fmt, object[] args)
        {
            if (fmt == null || args == null || args.Length == 0)
                return fmt;
            StringBuilder sb = new StringBuilder(fmt.Length + 32);
            int next = 0;
            for (int i = 0; i < fmt.Length; i++)
            {
                char c = fmt[i];
                if (c == '%' && i + 1 < fmt.Length && (fmt[i + 1] == 's' || fmt[i + 1] == 'd'))
                {
                    sb.Append(next < args.Length ? show(args[next++]) : "");
                    i++;
                }
                else if (c == '{' && i + 2 < fmt.Length && char.IsDigit(fmt[i + 1]) && fmt[i + 2] == '}')
                {
                    int n = fmt[i + 1] - '0';
                    sb.Append(n < args.Length ? show(args[n]) : "");
                    i += 2;
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private static string show(object arg)
        {
            return arg == null ? "null" : arg.ToString();
        }
    }
}
