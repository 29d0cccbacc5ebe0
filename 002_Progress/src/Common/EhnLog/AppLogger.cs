/*
 * Decides which log calls produce output and writes each kept entry as one header-prefixed line.
 * AppLogger filters by level and, through ifLogIt, by entry-type mask and optional per-entry
 * sublevels. LogLineFormatter builds the header from the time, zone offset, process, thread,
 * severity, component and subsystem. LogFileWriter writes and flushes the text to a StreamWriter
 * on a file or to standard error. AppLogContext supplies the subsystem name that logAt and
 * logStackTrace put in each entry, and a logger built without a writer accepts every call but
 * writes nothing.
 */
namespace Progress.Common.EhnLog
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// The application logger behind the Tracer (and the UBroker Logger): log lines
    /// with the OpenEdge header (time, process, thread, severity, component, entry
    /// type) go through a LogHandler that formats them with a Formatter and writes
    /// them with a LogWriter, to a log file or to the display (standard error).
    /// Every entry type is on; the logging level selects what is logged: an entry
    /// of a severity above it is dropped.
    /// </summary>
    public class AppLogger : IAppLogger, LogHandler
    {
        /// <summary>
        /// All bits set: ANDed with any nonzero entry set it stays nonzero, so every entry type
        /// passes the mask check in ifLogIt.
        /// </summary>
        private const long ALL_ENTRIES = -1L;

        private readonly LogWriter m_writer;
        private readonly Formatter m_formatter;
        /// <summary>
        /// Not readonly because SetLogContext swaps it; it supplies the subsystem name of entries
        /// written through logAt and logStackTrace.
        /// </summary>
        private AppLogContext m_context;
        private string m_componentId;
        private int m_level;
        private long m_entries = ALL_ENTRIES;
        /// <summary>
        /// Per-entry-type level caps indexed by entry index; ifLogIt consults them only while
        /// m_subLevelUsed is true.
        /// </summary>
        private bool m_subLevelUsed;
        private byte[] m_subLevels;

        /// <summary>A logger that logs nothing.</summary>
        public AppLogger() : this(null, IEhnLog_Fields.LOGGING_OFF, null, IEhnLog_Fields.CI_NONE, "---")
        {
        }

        /// <summary>A logger that writes to the display.</summary>
        public AppLogger(int loggingLevel, string logEntryTypes, string execEnvId, string subsystemId)
            : this(new LogFileWriter(Console.Error), loggingLevel, logEntryTypes, execEnvId, subsystemId)
        {
        }

        /// <summary>A logger that writes to a file, overwriting it (LOG_OVERWRITE) or appending (LOG_APPEND).</summary>
        public AppLogger(string logFileName, int logMode, int loggingLevel, long logThreshold, int numLogFiles,
                         string logEntryTypes, string execEnvId, string subsystemId)
            : this(new LogFileWriter(new StreamWriter(logFileName, logMode == IEhnLog_Fields.LOG_APPEND, new UTF8Encoding(false))),
                   loggingLevel, logEntryTypes, execEnvId, subsystemId)
        {
        }

        /// <summary>
        /// Every public constructor ends here. A null writer, as the parameterless one passes,
        /// turns the logger off: ifLogLevel returns false and the LogHandler methods return at
        /// once.
        /// </summary>
        private AppLogger(LogWriter writer, int loggingLevel, string logEntryTypes, string execEnvId, string subsystemId)
        {
            m_writer = writer;
            m_formatter = new LogLineFormatter();
            m_level = loggingLevel;
            m_componentId = execEnvId;
            // The context must exist before setLogEntries, which hands the entry types string to
            // it.
            m_context = new AppLogContext(subsystemId, this);
            setLogEntries(logEntryTypes);
            if (m_writer != null)
                m_writer.start();
        }

        public virtual LogContext LogContext { get { return m_context; } }

        public virtual int LoggingLevel
        {
            get { return m_level; }
            set { m_level = value; }
        }

        public virtual string ComponentId
        {
            get { return m_componentId; }
            set { m_componentId = value; }
        }

        public virtual long LogEntries { get { return m_entries; } }

        /// <summary>
        /// The context only stores the string; the mask is reset to all entry types whatever the
        /// string says, and that mask is returned.
        /// </summary>
        public virtual long setLogEntries(string logEntryTypes)
        {
            m_context.parseEntrytypeString(logEntryTypes, m_level);
            return m_entries = ALL_ENTRIES;
        }

        /// <summary>
        /// Replaces the mask and the sublevel settings together and returns the previous mask, so a
        /// caller can restore it later through this same method.
        /// </summary>
        public virtual long setLogEntries(long newLogEntries, bool newsubLevelUsed, byte[] newlogSubLevels)
        {
            long old = m_entries;
            m_entries = newLogEntries;
            m_subLevelUsed = newsubLevelUsed;
            m_subLevels = newlogSubLevels;
            return old;
        }

        public virtual bool ifLogLevel(int loggingLevel)
        {
            // An entry passes when its level number is at most the logger's: with level 2, levels
            // 0 to 2 pass and 3 is dropped.
            return m_writer != null && loggingLevel <= m_level;
        }

        /// <summary>
        /// Three checks in order: the level, then the entry bits against m_entries (logEntries 0 is
        /// always dropped), then the entry's own cap when sublevels are on and the index falls
        /// inside the array. Example: with logger level 4 and m_subLevels[2] = 2, a call at level 3
        /// for index 2 passes the first two checks but returns false. An index outside the array
        /// skips the cap.
        /// </summary>
        public virtual bool ifLogIt(int loggingLevel, long logEntries, int logEntryIndex)
        {
            if (!ifLogLevel(loggingLevel) || (m_entries & logEntries) == 0)
                return false;
            if (m_subLevelUsed && m_subLevels != null && logEntryIndex >= 0 && logEntryIndex < m_subLevels.Length)
                return loggingLevel <= m_subLevels[logEntryIndex];
            return true;
        }

        public virtual bool ifLogBasic(long logEntries, int logEntryIndex)
        {
            return ifLogIt(IEhnLog_Fields.LOGGING_BASIC, logEntries, logEntryIndex);
        }

        public virtual bool ifLogVerbose(long logEntries, int logEntryIndex)
        {
            return ifLogIt(IEhnLog_Fields.LOGGING_VERBOSE, logEntries, logEntryIndex);
        }

        public virtual bool ifLogExtended(long logEntries, int logEntryIndex)
        {
            return ifLogIt(IEhnLog_Fields.LOGGING_EXTENDED, logEntries, logEntryIndex);
        }

        public virtual void logError(int entrytypeId, string msg)
        {
            logAt(IEhnLog_Fields.LOGGING_ERRORS, entrytypeId, msg);
        }

        public virtual void logBasic(int entrytypeId, string msg)
        {
            logAt(IEhnLog_Fields.LOGGING_BASIC, entrytypeId, msg);
        }

        public virtual void logBasic(int entrytypeId, long msgId, object[] msgTokens)
        {
            logAt(IEhnLog_Fields.LOGGING_BASIC, entrytypeId, messageText(msgId, msgTokens));
        }

        public virtual void logBasic(int entrytypeId, string msgFormat, object[] msgTokens)
        {
            logAt(IEhnLog_Fields.LOGGING_BASIC, entrytypeId, Progress.Common.Exception.ExceptionMessageAdapter.format(msgFormat, msgTokens));
        }

        public virtual void logVerbose(int entrytypeId, string msg)
        {
            logAt(IEhnLog_Fields.LOGGING_VERBOSE, entrytypeId, msg);
        }

        public virtual void logVerbose(int entrytypeId, long msgId, object[] msgTokens)
        {
            logAt(IEhnLog_Fields.LOGGING_VERBOSE, entrytypeId, messageText(msgId, msgTokens));
        }

        public virtual void logVerbose(int entrytypeId, string msgFormat, object[] msgTokens)
        {
            logAt(IEhnLog_Fields.LOGGING_VERBOSE, entrytypeId, Progress.Common.Exception.ExceptionMessageAdapter.format(msgFormat, msgTokens));
        }

        public virtual void logExtended(int entrytypeId, string msg)
        {
            logAt(IEhnLog_Fields.LOGGING_EXTENDED, entrytypeId, msg);
        }

        public virtual void logExtended(int entrytypeId, long msgId, object[] msgTokens)
        {
            logAt(IEhnLog_Fields.LOGGING_EXTENDED, entrytypeId, messageText(msgId, msgTokens));
        }

        public virtual void logExtended(int entrytypeId, string msgFormat, object[] msgTokens)
        {
            logAt(IEhnLog_Fields.LOGGING_EXTENDED, entrytypeId, Progress.Common.Exception.ExceptionMessageAdapter.format(msgFormat, msgTokens));
        }

        /// <summary>
        /// Logs at the error level only when the condition is false, with the text prefixed.
        /// </summary>
        public virtual void logAssert(bool bCondition, int entrytypeId, string msg)
        {
            if (!bCondition)
                logAt(IEhnLog_Fields.LOGGING_ERRORS, entrytypeId, "Assertion failed: " + msg);
        }

        /// <summary>
        /// Unlike logAt, this uses the overload that writes the exception text after the entry
        /// line.
        /// </summary>
        public virtual void logStackTrace(int entrytypeId, string msg, System.Exception except)
        {
            if (ifLogLevel(IEhnLog_Fields.LOGGING_ERRORS))
                log(IEhnLog_Fields.LOGGING_ERRORS, m_componentId, nameAt(entrytypeId), msg, except);
        }

        public virtual void logStackTrace(int entrytypeId, long msgId, object[] msgTokens, System.Exception except)
        {
            logStackTrace(entrytypeId, messageText(msgId, msgTokens), except);
        }

        public virtual void logWriteMessage(int dest, int severityLevel, string execEnvId, string entrytypeId, string msgText)
        {
            ehnLogWrite(dest, severityLevel, execEnvId, entrytypeId, msgText);
        }

        public virtual void logWriteMessage(int dest, int severityLevel, string execEnvId, string entrytypeId,
                                            string msgText, System.Exception except)
        {
            ehnLogStackTrace(dest, severityLevel, execEnvId, entrytypeId, msgText, except);
        }

        /// <summary>
        /// The destination is checked only against DEST_NONE; any other value goes to this logger's
        /// one writer. The component and entry type come from the caller, not from the logger's
        /// fields.
        /// </summary>
        public virtual void ehnLogWrite(int dest, int severityLevel, string execEnvId, string entrytypeId, string msgText)
        {
            if (dest != IEhnLog_Fields.DEST_NONE && ifLogLevel(severityLevel))
                log(severityLevel, execEnvId, entrytypeId, msgText);
        }

        public virtual void ehnLogDump(int dest, int severityLevel, string execEnvId, string entrytypeId,
                                       string msgText, byte[] pbData, int cbData)
        {
            if (dest != IEhnLog_Fields.DEST_NONE && ifLogLevel(severityLevel))
                log(severityLevel, execEnvId, entrytypeId, msgText, pbData, cbData);
        }

        public virtual void ehnLogStackTrace(int dest, int severityLevel, string execEnvId, string entrytypeId,
                                             string msgText, System.Exception e)
        {
            if (dest != IEhnLog_Fields.DEST_NONE && ifLogLevel(severityLevel))
                log(severityLevel, execEnvId, entrytypeId, msgText, e);
        }

        /// <summary>
        /// After stop, LogFileWriter discards writes, so entries logged later are lost without an
        /// error.
        /// </summary>
        public virtual void logClose()
        {
            if (m_writer != null)
                m_writer.stop();
        }

        public virtual string nameAt(int index)
        {
            return m_context.subsystemNameAt(index);
        }

        /// <summary>
        /// Replaces the whole context, so the new one starts with no message header and no stored
        /// entry types string.
        /// </summary>
        public virtual void SetLogContext(string value)
        {
            m_context = new AppLogContext(value, this);
        }

        // LogHandler: one formatted entry per call.

        public virtual void log(int severity, string component, string subsystem, string message)
        {
            if (m_writer == null)
                return;
            // The lock keeps the header, message and flush of one entry together when threads log
            // at once; the exception overload takes the same lock, so its trace stays under its
            // own line.
            lock (m_writer)
            {
                m_writer.write(m_formatter.format(severity, component, subsystem) + message);
                // Flushed for each entry so the line reaches the file or display before the call
                // returns.
                m_writer.flush();
            }
        }

        /// <summary>
        /// Hex dump appended to the message: one line per 16 bytes, each with a 4-digit hex offset,
        /// 16 hex byte columns and the printable characters.
        /// </summary>
        public virtual void log(int severity, string component, string subsystem, string message, byte[] data, int datalen)
        {
            StringBuilder sb = new StringBuilder(message);
            // Only bytes within both the count and the array are dumped; a null array or a count
            // of 0 or less leaves the message alone. Example: datalen 20 with a 16-byte array
            // gives n = 16, one row.
            int n = data == null ? 0 : Math.Min(datalen, data.Length);
            for (int row = 0; row < n; row += 16)
            {
                sb.Append(Environment.NewLine).Append(row.ToString("X4")).Append(": ");
                for (int i = row; i < row + 16; i++)
                    sb.Append(i < n ? data[i].ToString("X2") + " " : "   ");
                for (int i = row; i < row + 16 && i < n; i++)
                    sb.Append(data[i] >= 32 && data[i] < 127 ? (char)data[i] : '.');
            }
            log(severity, component, subsystem, sb.ToString());
        }

        public virtual void log(int severity, string component, string subsystem, string message, System.Exception throwable)
        {
            if (m_writer == null)
                return;
            lock (m_writer)
            {
                m_writer.write(m_formatter.format(severity, component, subsystem) + message);
                // The writer puts the exception text on its own line or lines after the entry
                // line.
                if (throwable != null)
                    m_writer.write(throwable);
                m_writer.flush();
            }
        }

        /// <summary>
        /// Shared path of the log* methods: it checks the level only, not the entry-type mask or
        /// sublevels, and takes the subsystem name from the context.
        /// </summary>
        private void logAt(int level, int entrytypeId, string msg)
        {
            if (ifLogLevel(level))
                log(level, m_componentId, nameAt(entrytypeId), msg);
        }

        private static string messageText(long msgId, object[] msgTokens)
        {
            return Progress.Common.Exception.ExceptionMessageAdapter.getMessage(msgId, msgTokens);
        }
    }

    /// <summary>Writes log entries, one per line, to a text writer (a log file or the display).</summary>
    internal class LogFileWriter : LogWriter
    {
        private TextWriter m_out;
        private readonly bool m_ownsOutput;

        internal LogFileWriter(TextWriter output)
        {
            m_out = output;
            // Only a StreamWriter, as the file constructor creates, is disposed on stop; any other
            // writer is flushed and left open.
            m_ownsOutput = output is StreamWriter;
        }

        public virtual void start()
        {
        }

        public virtual void stop()
        {
            if (m_out == null)
                return;
            m_out.Flush();
            if (m_ownsOutput)
                m_out.Dispose();
            // Cleared so later write and flush calls do nothing and a second stop returns at once.
            m_out = null;
        }

        public virtual void write(string formatted)
        {
            if (m_out != null)
                m_out.WriteLine(formatted);
        }

        public virtual void write(System.Exception t)
        {
            if (m_out != null)
                m_out.WriteLine(t.ToString());
        }

        public virtual void flush()
        {
            if (m_out != null)
                m_out.Flush();
        }
    }

    /// <summary>The OpenEdge log line header: [yy/MM/dd@HH:mm:ss.fff+zzzz] P-pid T-tid level component entrytype.</summary>
    internal class LogLineFormatter : Formatter
    {
        /// <summary>
        /// Read once, when the class is first used; every header shows this process id.
        /// </summary>
        private static readonly int s_pid = System.Diagnostics.Process.GetCurrentProcess().Id;

        public virtual string format(int severity, string component, string subsystem)
        {
            DateTime now = DateTime.Now;
            TimeSpan off = TimeZoneInfo.Local.GetUtcOffset(now);
            // The zone sign comes from the whole offset, then absolute hours and minutes, so -5:30
            // gives -0530 and +1:00 gives +0100. Ids are padded to at least six digits, the
            // component is left-aligned in 5 columns and the subsystem in 12, and null names fall
            // back to the none values. The trailing space separates the header from the message
            // that callers append.
            return string.Format("[{0:yy/MM/dd@HH:mm:ss.fff}{1}{2:00}{3:00}] P-{4:000000} T-{5:000000} {6} {7,-5} {8,-12} ",
                now, off < TimeSpan.Zero ? "-" : "+", Math.Abs(off.Hours), Math.Abs(off.Minutes), s_pid,
                System.Threading.Thread.CurrentThread.ManagedThreadId, severity,
                component ?? IEhnLog_Fields.CI_NONE, subsystem ?? IEhnLog_Fields.EI_NONE);
        }

        /// <summary>
        /// Suffix of a numbered backup file: 3 gives .003, and numbers above 999 get more digits.
        /// </summary>
        public virtual string formatBackupFileName(int format)
        {
            return "." + format.ToString("000");
        }
    }

    /// <summary>The logging context of an AppLogger: its subsystem name and message header.</summary>
    internal class AppLogContext : LogContext
    {
        private readonly string m_name;
        private readonly AppLogger m_log;
        private string m_entryTypes;

        internal AppLogContext(string name, AppLogger log)
        {
            m_name = name;
            m_log = log;
        }

        public virtual string LogContextName { get { return m_name; } }

        public virtual string MsgHdr { get; set; }

        public virtual long LogEntries { get { return m_log.LogEntries; } }

        public virtual bool LogSubLevelUsed { get { return false; } }

        public virtual byte[] LogSublevelArray { get { return null; } }

        public virtual void initSubsystemNames()
        {
        }

        /// <summary>
        /// Every index gives the context's own name, so all entries of one logger show the same
        /// subsystem.
        /// </summary>
        public virtual string getSubsystemName(int nameIndex)
        {
            return m_name;
        }

        public virtual string subsystemNameAt(int index)
        {
            return m_name;
        }

        public virtual string setMsgHdr(string hdrFormat, object[] hdrTokens)
        {
            return MsgHdr = Progress.Common.Exception.ExceptionMessageAdapter.format(hdrFormat, hdrTokens);
        }

        /// <summary>
        /// Bit of an entry type index: index 3 gives 8.
        /// </summary>
        public virtual long getEntrytypeBitAt(int index)
        {
            return 1L << index;
        }

        /// <summary>Keeps the entry types string (every entry type is logged).</summary>
        public virtual string parseEntrytypeString(string entrytypesString, int logginglevel)
        {
            // Only stored; the logging level is not used and no mask is derived.
            return m_entryTypes = entrytypesString;
        }
    }
}
