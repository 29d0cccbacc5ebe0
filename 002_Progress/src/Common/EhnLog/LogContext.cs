/*
 * Declares a named logging context holding a message header, the entry mask with optional
 * sub-level bytes, subsystem names, and parsing of an entry type string for a given logging level.
 */
namespace Progress.Common.EhnLog;

public interface LogContext
{
    string LogContextName { get; }

    string MsgHdr { get; set; }
    long LogEntries { get; }
    bool LogSubLevelUsed { get; }
    byte[] LogSublevelArray { get; }

    void initSubsystemNames();
    string getSubsystemName(int nameIndex);

    string subsystemNameAt(int index);
    string setMsgHdr(string hdrFormat, object[] hdrTokens);
    long getEntrytypeBitAt(int index);
    string parseEntrytypeString(string entrytypesString, int logginglevel);
}
