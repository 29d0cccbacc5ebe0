/*
 * Declares the core log contract: a 64-bit entry mask, level and entry checks, and writes of text,
 * byte dumps and exception stack traces to a numbered destination.
 */
namespace Progress.Common.EhnLog;

using System;
public interface IEhnLog
{
    long LogEntries { get; }

    bool ifLogLevel(int loggingLevel);
    /// <summary>
    /// Each check takes the entry mask and an entry index as arguments rather than reading
    /// LogEntries.
    /// </summary>
    bool ifLogIt(int loggingLevel, long logEntries, int logEntryIndex);
    bool ifLogBasic(long logEntries, int logEntryIndex);
    bool ifLogVerbose(long logEntries, int logEntryIndex);
    bool ifLogExtended(long logEntries, int logEntryIndex);

    void ehnLogWrite(int dest, int severityLevel, string execEnvId,
                        string entrytypeId, string msgText);

    long setLogEntries(long newLogEntries, bool newsubLevelUsed,
                        byte[] newlogSubLevels);

    void ehnLogDump(int dest, int severityLevel, String execEnvId,
        String entrytypeId, String msgText, byte[] pbData, int cbData);

    void ehnLogStackTrace(int dest, int severityLevel, string execEnvId,
        string entrytypeId, string msgText, Exception e);
}
