/*
 * Declares how log lines and backup file names get formatted.
 */
namespace Progress.Common.EhnLog;

/// Formatter
public interface Formatter
{
    string format(int severity, string component, string subsystem);
    string formatBackupFileName(int format);
}
