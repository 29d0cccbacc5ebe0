using System;
using Progress.Common.EhnLog;
using Progress.Common.Exception;

namespace Progress.UBroker.Util
{
    /// <summary>
    /// The UBroker logging object. UBroker levels run from 0 (off), 1 (errors),
    /// 2 (terse) to 7 (everything); a message of a level above the logger's is
    /// ignored. Messages go to an application logger, either given (the Tracer
    /// counts only while it traces; the logger's level 0..4 maps to 0, 1, 2, 5, 6,
    /// and it gets the entries at severity 1..4) or opened on a log file. A Logger()
    /// logs nothing. Level bits above 255 are options (isOptSet).
    /// </summary>
    public class Logger
    {
        private const string COMPONENT = "UBroker";
        private const string ENTRY_TYPE = "UBClient";
        private static readonly int[] s_appLevels = { 0, 1, 2, 5, 6 };
        private static readonly int[] s_severities = { 0, 1, 2, 3, 3, 3, 4, 4 };

        private readonly IAppLogger m_log;
        private readonly int m_fileLevel = -1;
        private readonly int m_options;

        public Logger()
        {
        }

        public Logger(IAppLogger log)
        {
            m_log = log;
        }

        public Logger(string logFileName, int level)
        {
            m_fileLevel = level & 0xFF;
            m_options = level & ~0xFF;
            m_log = new AppLogger(logFileName, IEhnLog_Fields.LOG_APPEND, IEhnLog_Fields.LOGGING_EXTENDED, 0L, 0,
                                  null, COMPONENT, ENTRY_TYPE);
        }

        private int level()
        {
            if (m_log == null)
                return 0;
            if (m_fileLevel >= 0)
                return m_fileLevel;
            Progress.Open4GL.DynamicAPI.Tracer tracer = m_log as Progress.Open4GL.DynamicAPI.Tracer;
            if (tracer != null && !tracer.IsTracing)
                return 0;
            int l = m_log.LoggingLevel;
            return l <= 0 ? 0 : s_appLevels[Math.Min(l, s_appLevels.Length - 1)];
        }

        /// <summary>True if messages of this level are not logged.</summary>
        public virtual bool ignore(int lvl)
        {
            return lvl > level();
        }

        // The application logger's severity of a UBroker level.
        private static int severity(int lvl)
        {
            return s_severities[Math.Max(0, Math.Min(lvl, s_severities.Length - 1))];
        }

        public virtual bool isOptSet(int option)
        {
            return (m_options & option) != 0;
        }

        public virtual void LogMsgln(int dest, int lvl, bool fHdr, string msg)
        {
            if (!ignore(lvl))
                m_log.ehnLogWrite(dest, severity(lvl), COMPONENT, ENTRY_TYPE, msg);
        }

        public virtual void LogMsg(int dest, int lvl, bool fHdr, string msg)
        {
            LogMsgln(dest, lvl, fHdr, msg);
        }

        /// <summary>Logs the text of a promsgs message with its arguments.</summary>
        public virtual void LogMsgN(int dest, int lvl, bool fHdr, long msgId, object[] args)
        {
            if (!ignore(lvl))
                LogMsgln(dest, lvl, fHdr, ExceptionMessageAdapter.getMessage(msgId, args));
        }

        public virtual void LogDump(int dest, int lvl, bool fHdr, string msg, byte[] data, int len)
        {
            if (!ignore(lvl))
                m_log.ehnLogDump(dest, severity(lvl), COMPONENT, ENTRY_TYPE, msg, data, len);
        }

        public virtual void LogStackTrace(int dest, int lvl, bool fHdr, string msg, System.Exception e)
        {
            if (!ignore(lvl))
                m_log.ehnLogStackTrace(dest, severity(lvl), COMPONENT, ENTRY_TYPE, msg, e);
        }
    }
}
