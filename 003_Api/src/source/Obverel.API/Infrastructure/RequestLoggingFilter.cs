/*
 * Action filter that writes a debug log entry before and after each action when the global
 * request-logging setting is on. An entry is written only when the query string holds a
 * "loggingEnabled" key, or when a caller of WriteToRequestLog forces it. The extra keys
 * "stackTraceSummary" and "requestSummary" append a stack trace and a dump of the query string,
 * form data, headers, request properties and server variables. Query, form, header and
 * server-variable values whose names contain a sensitive fragment are written as "[REDACTED]".
 */
using Obverel.Domain.Common.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Obverel.API.Infrastructure
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class RequestLoggingFilter : ActionFilterAttribute
    {
        /// <summary>
        /// Matched case-insensitively anywhere in a name. For example, "X-Auth-Token" contains
        /// "TOKEN" and "HTTP_COOKIE" contains "COOKIE", so both are redacted.
        /// </summary>
        private static readonly string[] _sensitiveNameFragments = { "AUTHORIZATION", "COOKIE", "PASSWORD", "TOKEN", "ALL_HTTP", "ALL_RAW" };

        public RequestLoggingFilter()
        {
            Logger = LogManager.GetCurrentClassLogger();
        }

        private Logger Logger { get; }

        public override async Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            if (CommonSettings.Default.EnableRequestLoggingFilter)
            {
                // The message is passed as a delegate, so it is only built when this request is
                // actually logged.
                await WriteToRequestLog(actionContext, Logger, () => $"OnActionExecuting:  {actionContext.Request.RequestUri.AbsolutePath}");
            }

            // The base call runs whether or not anything was logged.
            await base.OnActionExecutingAsync(actionContext, cancellationToken);
        }

        public override async Task OnActionExecutedAsync(HttpActionExecutedContext actionExecutedContext, CancellationToken cancellationToken)
        {
            if (CommonSettings.Default.EnableRequestLoggingFilter)
            {
                await WriteToRequestLog(actionExecutedContext.ActionContext, Logger, () => $"OnActionExecuted:  {actionExecutedContext.Request.RequestUri.AbsolutePath}");
            }

            await base.OnActionExecutedAsync(actionExecutedContext, cancellationToken);
        }

        protected static bool IsLoggingForRequestEnabled(Dictionary<string, string> queryString)
        {
            // Logging is enabled when "loggingEnabled" is a "key" in the Query String.  The value is immaterial.
            return queryString != null && queryString.ContainsKey("loggingEnabled");
        }

        /// <summary>
        /// As with "loggingEnabled", only the presence of the key matters.
        /// </summary>
        protected static bool IsRequestSummaryEnabled(Dictionary<string, string> queryString)
        {
            return queryString != null && queryString.ContainsKey("requestSummary");
        }

        protected static bool IsStackTraceSummaryEnabled(Dictionary<string, string> queryString)
        {
            return queryString != null && queryString.ContainsKey("stackTraceSummary");
        }

        /// <summary>
        /// Public and static so other code can log a request with its own logger or force logging.
        /// forceLogging bypasses only the "loggingEnabled" check; the two summary sections still
        /// need their own query keys.
        /// </summary>
        public static async Task WriteToRequestLog(HttpActionContext httpActionContext, NLog.ILogger logger, Func<string> logMessageFormatter = null, bool forceLogging = false)
        {
            // Repeated keys are grouped before ToDictionary, which would otherwise throw on
            // duplicates. Their values are joined with commas, so "?id=1&id=2" becomes "id" mapped
            // to "1,2". Lookups use the default comparer, so key names are case-sensitive.
            var queryString = httpActionContext.Request.GetQueryNameValuePairs().GroupBy(pair => pair.Key).ToDictionary(group => group.Key, group => string.Join(",", group.Select(pair => pair.Value)));
            if (IsLoggingForRequestEnabled(queryString) || forceLogging)
            {
                StringBuilder summary = new StringBuilder(50000);
                var logMsgPrefix = logMessageFormatter != null ? logMessageFormatter() : "No log message formatter was specified.";
                summary.AppendLine(logMsgPrefix);

                if (IsStackTraceSummaryEnabled(queryString))
                {
                    GenerateStackTraceSummary(summary);
                }

                if (IsRequestSummaryEnabled(queryString))
                {
                    await GenerateRequestSummary(httpActionContext, summary, queryString);
                }

                // Every newline is followed by two tabs, so continuation lines are indented under
                // the first line of the entry.
                logger.Debug(summary.Replace("\n", "\n\t\t").ToString());
            }
        }

        private static void GenerateStackTraceSummary(StringBuilder summary)
        {
            summary.AppendLine();
            summary.AppendLine("=====================================================");
            summary.AppendLine("Stack Trace Summary:");
            summary.AppendLine("=====================================================");
            // The trace is captured here, so it also contains the logging frames themselves.
            summary.AppendLine(new StackTrace().ToString());
        }

        private static object RedactIfSensitive(string name, object value)
        {
            // A null name is never redacted, and the value is returned unchanged.
            if (name != null && _sensitiveNameFragments.Any(fragment => name.IndexOf(fragment, StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return "[REDACTED]";
            }

            return value;
        }

        private static async Task GenerateRequestSummary(HttpActionContext httpActionContext, StringBuilder summary, Dictionary<string, string> queryString)
        {
            if (httpActionContext != null && httpActionContext.Request != null)
            {
                summary.AppendLine();
                summary.AppendLine("=====================================================");
                summary.AppendLine("Querystring Summary [Key = Value]:");
                summary.AppendLine("=====================================================");


                if (queryString != null)
                {
                    foreach (var key in queryString.Keys)
                    {
                        // Reuses the already parsed dictionary, so repeated keys appear once with
                        // their comma-joined values.
                        summary.AppendFormat("[{0}, {1}]\n", key, RedactIfSensitive(key, queryString[key]));
                    }
                }

                summary.AppendLine("=====================================================");
                summary.AppendLine("Form Summary [Key = Value]:");
                summary.AppendLine("=====================================================");

                // The body is only read as form data when the content is form-encoded.
                if (httpActionContext.Request.Content.IsFormData())
                {
                    var formVariables = await httpActionContext.Request.Content.ReadAsFormDataAsync();
                    if (formVariables != null)
                    {
                        foreach (string key in formVariables)
                        {
                            summary.AppendFormat("[{0}, {1}]\n", key, RedactIfSensitive(key, formVariables[key]));
                        }
                    }
                }

                summary.AppendLine("=====================================================");
                summary.AppendLine("Headers Summary [Key = Value]:");
                summary.AppendLine("========.=============================================");

                var headers = httpActionContext.Request.Headers;
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // Multiple values of one header are joined with commas before the
                        // redaction check.
                        summary.AppendFormat("[{0}, {1}]\n", header.Key, RedactIfSensitive(header.Key, string.Join(",", header.Value)));
                    }
                }

                summary.AppendLine("=====================================================");
                summary.AppendLine("Request Properties Summary [Key = Value]:");
                summary.AppendLine("=====================================================");

                var properties = httpActionContext.Request.Properties;
                if (properties != null)
                {
                    foreach (var key in properties.Keys)
                    {
                        // Request properties are written without passing through
                        // RedactIfSensitive.
                        summary.AppendFormat("{0} = {1}\n", key, properties[key]);
                    }
                }

                summary.AppendLine("=====================================================");
                summary.AppendLine("ServerVariables Summary [Key = Value]:");
                summary.AppendLine("=====================================================");

                // Server variables come from the System.Web request context rather than from the
                // HttpRequestMessage.
                foreach (var variableName in HttpContext.Current.Request.ServerVariables.AllKeys)
                {
                    summary.AppendFormat("{0} = {1}\n", variableName, RedactIfSensitive(variableName, HttpContext.Current.Request.ServerVariables[variableName]));
                }


            }
            else
            {
                // With no context or request, only this notice is logged.
                summary.AppendLine();
                summary.AppendLine("The httpActionContext is null.");
            }
        }
    }
}
