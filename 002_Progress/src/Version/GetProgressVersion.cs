/*
 * Holds the build number, which is also the last part of PR_VERSION.
 */
namespace Progress.Version;

internal class GetProgressVersion
{
    public const string BUILD_NUMBER = "2183";
    public const string PR_VERSION = "11.7.15.2183";
}
