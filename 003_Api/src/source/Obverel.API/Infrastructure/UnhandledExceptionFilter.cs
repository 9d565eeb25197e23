/*
 * Exception filter that logs an action's exception to the configured NLog logger and, when
 * enabled, to ELMAH. Each sink swallows its own failures. It sets no response, so the exception
 * keeps moving through the pipeline.
 */
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Obverel.Domain.Common.Properties;
using Elmah;
using NLog;

namespace Obverel.API.Infrastructure
{
    public class UnhandledExceptionFilter : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            try
            {
                // A blank logger name skips NLog logging.
                if (!string.IsNullOrWhiteSpace(CommonSettings.Default.APIErrorLoggingLoggerName))
                {
                    var logger = LogManager.GetLogger(CommonSettings.Default.APIErrorLoggingLoggerName);
                    logger.Error(context.Exception, "Exception:  {0}", context.Exception.ToString());
                }
            }
            catch
            {
            }

            if (CommonSettings.Default.EnableELMAHErrorLogging)
            {
                try
                {
                    var error = new Elmah.Error(context.Exception);
                    ErrorLog.GetDefault(null).Log(error);
                }
                catch
                {

                }
            }
        }
    }
}
