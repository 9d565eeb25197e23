/*
 * Each method writes one trace-level message and does nothing when the logger is null, because of
 * the null-conditional call. The caller's member name and file path are filled in at the call site
 * through the caller info attributes, so callers pass only the logger and, for the value methods,
 * the object to log.
 */
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Common.ExtensionMethods;

/// <summary>
/// Trace-level logging of method entry, exit and the values passed in and out.
/// </summary>
public static class LoggerExtensions
{
    public static void LogEntry(this ILogger logger, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "")
    {
        logger?.LogTrace("Entering {memberName} ({sourceFilePath})", memberName, sourceFilePath);
    }

    public static void LogExit(this ILogger logger, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "")
    {
        logger?.LogTrace("Exiting {memberName} ({sourceFilePath})", memberName, sourceFilePath);
    }

    public static void LogIncomingValues(this ILogger logger, object values, [CallerMemberName] string memberName = "")
    {
        // The @ in {@values} asks structured logging providers that honor it to store the object's
        // properties instead of its ToString text.
        logger?.LogTrace("{memberName} incoming values: {@values}", memberName, values);
    }

    public static void LogOutgoingValues(this ILogger logger, object values, [CallerMemberName] string memberName = "")
    {
        logger?.LogTrace("{memberName} outgoing values: {@values}", memberName, values);
    }
}
