/*
 * Looks up message text by its numeric long message id.
 */
namespace Progress.Common.Message;

// Disable the Warning
#pragma warning disable 1591

public interface IProMessage
{
    string getMessage(long messageId);
}
#pragma warning restore 1591
