/*
 * Adds a helper that logs an exception's message at Trace level.
 */
namespace SylaLix.Desktop.Core.Extensions;

using Microsoft.Extensions.Logging;

public static class LoggerExtensions
{
    public static void TraceException(this ILogger logger, Exception ex)
    {
        // Only the message is logged; the stack trace and inner exceptions are not.
        logger.LogTrace("Exception: {Message}", ex.Message);
    }
}
