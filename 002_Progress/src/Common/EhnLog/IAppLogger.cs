/*
 * Extends the IEhnLog contract with a level-based logging API bound to a LogContext, a logging
 * level and a component id. The extended, verbose and basic groups each accept a message in three
 * forms: a plain string, a message id with tokens, or a format string with tokens. Each group
 * shares its name with a LOGGING_ level in IEhnLog_Fields.
 */
namespace Progress.Common.EhnLog;

using System;
public interface IAppLogger : IEhnLog
{
    LogContext LogContext { get; }
    int LoggingLevel { get; set; }
    string ComponentId { get; set; }

    /// <summary>
    /// This overload takes a string. IEhnLog's overload takes a long mask plus sub-level bytes
    /// instead.
    /// </summary>
    long setLogEntries(string logEntryTypes);

    void logExtended(int entrytypeId, string msg);
    void logExtended(int entrytypeId, long msgId, object[] msgTokens);
    void logExtended(int entrytypeId, string msgFormat, object[] msgTokens);

    void logAssert(bool bCondition, int entrytypeId, string msg);

    void logVerbose(int entrytypeId, string msg);
    void logVerbose(int entrytypeId, long msgId, object[] msgTokens);
    void logVerbose(int entrytypeId, string msgFormat, object[] msgTokens);

    void logBasic(int entrytypeId, string msg);
    void logBasic(int entrytypeId, long msgId, object[] msgTokens);
    void logBasic(int entrytypeId, string msgFormat, object[] msgTokens);
    void logError(int entrytypeId, string msg);
    void logStackTrace(int entrytypeId, string msg, Exception except);
    void logStackTrace(int entrytypeId, long msgId, object[] msgTokens, Exception except);

    void logWriteMessage(int dest, int severityLevel, string execEnvId,
                        string entrytypeId, string msgText);
    void logWriteMessage(int dest, int severityLevel, string execEnvId,
                        string entrytypeId, string msgText, Exception except);

    void logClose();
    string nameAt(int index);

    void SetLogContext(String value);
}
