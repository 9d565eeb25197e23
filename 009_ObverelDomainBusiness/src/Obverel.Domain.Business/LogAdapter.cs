/*
 * Extension methods on ILogger that map short Error, Warn, Info and Trace calls onto ILogger.Log
 * at the matching LogLevel. Overloads that take args treat the message as a message template,
 * whose placeholders are filled from the arguments in order, so "{userId}" takes args[0].
 */
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business;

/// <summary>
/// The business layer's short logging calls (Error, ErrorFormat, WarnFormat, Trace...), written onto
/// Microsoft.Extensions.Logging. Formats are message templates ("{userId}"), filled from the arguments in order.
/// </summary>
public static class LogAdapter
{
    public static void Error(this ILogger logger, string message) =>
        logger.Log(LogLevel.Error, message);

    /// <summary>
    /// The exception's own message becomes the log text.
    /// </summary>
    public static void Error(this ILogger logger, Exception exception) =>
        logger.Log(LogLevel.Error, exception, exception?.Message);

    public static void Error(this ILogger logger, Exception exception, string message) =>
        logger.Log(LogLevel.Error, exception, message);

    /// <summary>
    /// The message comes before the exception here, which is the reverse of ILogger.Log; the call
    /// sites above rely on this order.
    /// </summary>
    public static void Error(this ILogger logger, string message, Exception exception, params object[] args) =>
        logger.Log(LogLevel.Error, exception, message, args);

    /// <summary>
    /// The object's ToString() result is used as a template, so any braces in it are read as
    /// placeholders.
    /// </summary>
    public static void Error(this ILogger logger, object error) =>
        logger.Log(LogLevel.Error, error?.ToString());

    public static void ErrorFormat(this ILogger logger, string format, params object[] args) =>
        logger.Log(LogLevel.Error, format, args);

    public static void ErrorFormat(this ILogger logger, string format, Exception exception, params object[] args) =>
        logger.Log(LogLevel.Error, exception, format, args);

    public static void Warn(this ILogger logger, string message, params object[] args) =>
        logger.Log(LogLevel.Warning, message, args);

    public static void WarnFormat(this ILogger logger, string format, Exception exception, params object[] args) =>
        logger.Log(LogLevel.Warning, exception, format, args);

    public static void InfoFormat(this ILogger logger, string format, params object[] args) =>
        logger.Log(LogLevel.Information, format, args);

    public static void Trace(this ILogger logger, string message, params object[] args) =>
        logger.Log(LogLevel.Trace, message, args);
}
