/*
 * Logs every exception that reaches Web API's global handler, then turns it into a response with a
 * mapped status code. List-format and parameter-binding failures become 422, model-validation
 * failures in the NotFound category become 404, and invalid user-context failures become 500. In
 * each of these cases the exception message is exposed. Anything else, or a failure while building
 * one of these results, becomes 500 with a generic localized message. ErrorMessageResult builds
 * the final response, choosing a full HttpError when exception details are configured on and a
 * plain error message otherwise.
 */
using Obverel.Domain.Common.Validation;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Results;
using Obverel.Domain.Common.Properties;
using Elmah;
using Obverel.Resources.Globalization;

namespace Obverel.API.Infrastructure
{
    public class GlobalExceptionHandler : ExceptionHandler
    {
        /// <summary>
        /// Does nothing on a null exception. Each sink has its own empty catch, so a failing logger
        /// neither stops the other sink nor throws out of exception handling.
        /// </summary>
        public static void LogException(Exception exception)
        {
            if (exception != null)
            {
                try
                {
                    // A blank logger name turns NLog error logging off.
                    if (!string.IsNullOrWhiteSpace(CommonSettings.Default.APIErrorLoggingLoggerName))
                    {
                        var logger = NLog.LogManager.GetLogger(CommonSettings.Default.APIErrorLoggingLoggerName);
                        logger.Error(exception, "Exception:  {0}", exception.ToString());
                    }
                }
                catch
                {

                }

                if (CommonSettings.Default.EnableELMAHErrorLogging)
                {
                    try
                    {
                        var error = new Elmah.Error(exception);
                        // Writes to ELMAH's default configured error log.
                        ErrorLog.GetDefault(null).Log(error);
                    }
                    catch
                    {

                    }
                }
            }

        }

        public override void HandleCore(ExceptionHandlerContext context)
        {
            LogException(context.Exception);
            GlobalExceptionHandler.ErrorMessageResult result = null;
            HttpConfiguration configuration = context.RequestContext.Configuration;
            try
            {
                // If building any of these specific results throws, result stays null and the
                // generic 500 below is used instead.
                if (context.Exception is ListOfInt32FormatException || context.Exception is HttpParameterBindingException)
                {
                    result = new GlobalExceptionHandler.ErrorMessageResult(context.Exception, CommonSettings.Default.IncludeExceptionDetails, configuration.Services.GetContentNegotiator(), context.Request, configuration.Formatters, HttpStatusCode.UnprocessableEntity, true);
                }
                else if ((context.Exception as ModelValidationException)?.Category == DTOValidationResult.Categories.NotFound)
                {
                    result = new GlobalExceptionHandler.ErrorMessageResult((context.Exception as ModelValidationException), CommonSettings.Default.IncludeExceptionDetails, configuration.Services.GetContentNegotiator(), context.Request, configuration.Formatters, HttpStatusCode.NotFound, true);
                }
                else if (context.Exception is UserExecutionContextInvalidException)
                {
                    result = new GlobalExceptionHandler.ErrorMessageResult(context.Exception, CommonSettings.Default.IncludeExceptionDetails, configuration.Services.GetContentNegotiator(), context.Request, configuration.Formatters, HttpStatusCode.InternalServerError, true);
                }
            }
            catch
            {

            }

            // The fallback passes false for showing the message, so callers get only the generic
            // resource text unless exception details are enabled.
            context.Result = result ?? new GlobalExceptionHandler.ErrorMessageResult(context.Exception, CommonSettings.Default.IncludeExceptionDetails, configuration.Services.GetContentNegotiator(), context.Request, configuration.Formatters, HttpStatusCode.InternalServerError, false);

        }

        /// <summary>
        /// ExceptionResult that uses a caller-chosen status code and decides whether the raw
        /// exception message may be shown.
        /// </summary>
        public class ErrorMessageResult : ExceptionResult
        {
            private readonly HttpStatusCode _httpStatusCode;
            private readonly bool _shouldIncludeErrorMessage;

            public ErrorMessageResult(Exception exception, bool includeErrorDetail, IContentNegotiator negotiator, HttpRequestMessage request, System.Collections.Generic.IEnumerable<MediaTypeFormatter> formatters, HttpStatusCode httpStatusCode, bool shouldIncludeErrorMessage)
                : base(exception, includeErrorDetail, negotiator, request, formatters)
            {
                _httpStatusCode = httpStatusCode;
                _shouldIncludeErrorMessage = shouldIncludeErrorMessage;
            }

            public override Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
            {
                HttpResponseMessage response = null;

                // Negotiates for HttpError when details are included and for StringContent
                // otherwise. If no formatter matches, response stays null and the task completes
                // with null.
                var negotatiationResult = this.ContentNegotiator.Negotiate(this.IncludeErrorDetail ? typeof(HttpError) : typeof(StringContent), this.Request, this.Formatters);
                if (negotatiationResult != null)
                {
                    var statusCode = _httpStatusCode;

                    try
                    {
                        if (!this.IncludeErrorDetail)
                        {
                            // With details off, the message is either the exception's own text or
                            // the localized generic error, depending on the flag.
                            var error = _shouldIncludeErrorMessage ? this.Exception.Message : ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.ErrorException, ApplicationResourceManager.ApplicationResourceDeployment.API);

                            response = this.Request.CreateErrorResponse(statusCode, error);
                        }
                        else
                        {
                            // With details on, the body is an HttpError built from the whole
                            // exception, using the negotiated formatter and media type, and the
                            // mapped status code is kept.
                            response = new HttpResponseMessage()
                            {
                                RequestMessage = this.Request,
                                StatusCode = statusCode,
                                Content = new ObjectContent<HttpError>(new HttpError(this.Exception, this.IncludeErrorDetail), negotatiationResult.Formatter, negotatiationResult.MediaType)
                            };
                        }
                    }
                    catch
                    {
                        // Releases any response already created before rethrowing.
                        if (response != null)
                        {
                            response.Dispose();

                        }

                        throw;
                    }
                }

                return Task.FromResult(response);
            }
        }
    }
}
