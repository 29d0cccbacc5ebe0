/*
 * Declares a log sink with three overloads: a plain message, a message with a byte buffer and
 * length, or a message with an exception.
 */
namespace Progress.Common.EhnLog;

using System;

/// LogHandler
public interface LogHandler
{
    void log(int severity, string component, string subsystem, string message);
    void log(int severity, string component, string subsystem, string message, byte[] data, int datalen);
    void log(int severity, string component, string subsystem, string message, Exception throwable);

}
