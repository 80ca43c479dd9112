/*
 * Names the error codes reported by data operations; each constant's value equals its own name.
 */
namespace SylaLix.Desktop.Core.Constants;

public static class DataResults
{
    public const string IoError = "IoError";
    public const string ApiError = "ApiError";
    public const string ConnectionError = "ConnectionError";
    public const string CheckingLastVersionError = "CheckingLastVersionError";
    public const string UnknownError = "UnknownError";
}
