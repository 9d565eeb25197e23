/*
 * Runs before each action it decorates and, when model binding left errors, builds one text from
 * every model state key and its errors, logs it with the request URL, and answers 400 Bad Request
 * in place of the action. Error texts that name a known resource string are swapped for its
 * formatted, localized form.
 */
using Obverel.Resources.Globalization;
using NLog;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Linq;

namespace Obverel.API.Infrastructure
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ValidateModelFilter : ActionFilterAttribute
    {
        private static readonly char[] _modelStateKeySplitCharacters = { '.' };

        public ValidateModelFilter()
        {
            Logger = LogManager.GetCurrentClassLogger();
        }

        private Logger Logger { get; }

        public override async Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            if (!actionContext.ModelState.IsValid)
            {
                // Capacity is a rough guess of 500 characters per key, e.g. 3 keys reserve 1500.
                StringBuilder errorMessageBuilder = new StringBuilder(actionContext.ModelState.Keys.Count * 500);

                foreach (var key in actionContext.ModelState.Keys)
                {
                    var currentModelKeyState = actionContext.ModelState[key];

                    errorMessageBuilder.AppendLine(ApplicationResourceManager.GetFormattedResourceString(ApplicationResourceManager.ResourceString.ModelStateError, ApplicationResourceManager.ApplicationResourceDeployment.API, key));

                    foreach (var error in currentModelKeyState.Errors)
                    {
                        string knownError = null;
                        string unKnownError = null;

                        if (!string.IsNullOrEmpty(error.ErrorMessage))
                        {
                            // A key such as "order.Quantity" splits into instance "order" and
                            // property "Quantity", the format arguments below, with fallbacks when
                            // a segment is missing.
                            var keyNameSegments = key.Split(_modelStateKeySplitCharacters, StringSplitOptions.RemoveEmptyEntries);
                            ApplicationResourceManager.ResourceString knownResourceError;

                            // The error text is matched case-insensitively against resource string
                            // names; text that matches none is kept as written.
                            if (Enum.TryParse<ApplicationResourceManager.ResourceString>(error.ErrorMessage, true, out knownResourceError))
                            {
                                knownError = ApplicationResourceManager.GetFormattedResourceString(knownResourceError, ApplicationResourceManager.ApplicationResourceDeployment.API, keyNameSegments.ElementAtOrDefault(1) ?? "Unknown Property", keyNameSegments.ElementAtOrDefault(0) ?? "Unknown Instance");
                            }
                        }

                        // Covers binding errors that carry an exception, whose error text may be
                        // empty.
                        if (error.Exception != null)
                        {
                            unKnownError = error.Exception.Message;
                        }

                        // Errors are appended without line breaks, so all errors of one key share
                        // a line that the next key's header then continues.
                        errorMessageBuilder.AppendFormat(":  {0} {1}", knownError ?? error.ErrorMessage, unKnownError ?? string.Empty);
                    }
                }

                var errorMessage = errorMessageBuilder.ToString();

                Logger?.Error("{requestUrl}\n{errorMessage}", actionContext.Request.RequestUri, errorMessage);

                // Setting Response keeps Web API from running the action; the client gets the same
                // text that was logged.
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, errorMessage);
            }

            // Reached on both paths so the base synchronous OnActionExecuting hook still runs.
            await base.OnActionExecutingAsync(actionContext, cancellationToken);
        }
    }
}
