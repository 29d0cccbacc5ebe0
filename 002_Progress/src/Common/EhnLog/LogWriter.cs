/*
 * Declares a writer with start and stop, string or exception writes, and flush.
 */
namespace Progress.Common.EhnLog;

using System;
/// LogWriter
public interface LogWriter
{
    void start();
    void stop();
    void write(string formatted);
    void write(Exception t);
    void flush();

}
