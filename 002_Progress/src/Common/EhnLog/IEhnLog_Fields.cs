/*
 * Holds shared constants for the log interfaces: ordered logging levels, destination flags, file
 * mode values and placeholder ids.
 */
namespace Progress.Common.EhnLog;

public struct IEhnLog_Fields
{
    public const int LOGGING_OFF = 0;
    public const int LOGGING_ERRORS = 1;
    public const int LOGGING_BASIC = 2;
    public const int LOGGING_VERBOSE = 3;
    public const int LOGGING_EXTENDED = 4;

    // Backward compatible verbage...

    public const int LOGGING_TERSE = LOGGING_BASIC;
    /// <summary>
    /// These are aliases, not new levels: TERSE equals BASIC (2) and DIAG equals EXTENDED (4).
    /// </summary>
    public const int LOGGING_DIAG = LOGGING_EXTENDED;

    public const long LOGENT_NONE = 0;

    public const int LOG_OVERWRITE = 0;
    public const int LOG_APPEND = 1;

    public const int LOGTHRESHOLD_NONE = 0;
    public const int NUMLOGFILES_NONE = 0;

    /** Destination indicators. **/
    public const int DEST_NONE = 0;
    public const int DEST_DISPLAY = 1;
    public const int DEST_LOGFILE = 2;
    /// <summary>
    /// The destination values are bit flags, so DEST_BOTH is 1 | 2 = 3.
    /// </summary>
    public const int DEST_BOTH = (DEST_DISPLAY | DEST_LOGFILE);

    // Maximum number of entries that can be logged
    public const int MAXLOGENTRIES = 64;

    public const int SI_NONE = 0;
    public const string CI_NONE = "---";
    public const string EI_NONE = "---";
}
