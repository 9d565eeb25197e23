using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web.Http;
using ObveRel.API.Core;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using Microsoft.Extensions.Logging;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    ///     Base controller type.
    /// </summary>
    public class BaseController : ApiController
    {
        protected readonly ILogger<BaseController> Logger;
        #region Private Fields

        /// <summary>
        ///     Value giving the default count of disposable instances for derived controllers.
        /// </summary>
        private const int _defaultCountOfDisposableInstancesForDerivedControllers = 1;

        /// <summary>
        ///     The lazy initializer for the DisposeableInstanceCollection data member.
        /// </summary>
        protected readonly Lazy<IList<IDisposable>> DisposeableInstanceCollectionLazyInitializer =
            new Lazy<IList<IDisposable>>(() => new List<IDisposable>(_defaultCountOfDisposableInstancesForDerivedControllers));

        private bool _hasDisposeBeenCalled;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="logger">  The logger. </param>
        public BaseController(ILogger<BaseController> logger)
        {
            Logger = logger;
        }

        #endregion Public Constructors

        #region Protected Properties

        /// <summary>
        ///     Gets the collection of IDisposable objects which will be disposed when this instance is disposed.
        /// </summary>
        protected IList<IDisposable> DisposeableInstanceCollection =>
            DisposeableInstanceCollectionLazyInitializer.Value;

        #endregion Protected Properties

        #region Protected Methods

        /// <summary>
        ///     Asynchronous task which executes a provided step, step description with pre-and post execution
        ///     tracing.
        /// </summary>
        /// <typeparam name="TResult">    Generic type parameter. </typeparam>
        /// <param name="traceSource">           The source instance to use for tracing. </param>
        /// <param name="stepAsync">             Asynchronous step to execute. </param>
        /// <param name="stepDescription">       Description of the step. </param>
        /// <param name="callingMemberName">     (Optional)  Name of the calling member function
        ///                                      (referencing this method) . </param>
        /// <param name="sourceFilePath">        (Optional)  Full pathname of the file referencing this
        ///                                      method. </param>
        /// <param name="sourceLineNumber">      (Optional)  The source line number referencing this
        ///                                      method. </param>
        /// <returns>
        ///     An asynchronous result that yields the execute step with tracing asynchronous.
        /// </returns>
        protected async Task<TResult> ExecuteStepWithTracingAsync<TResult>(TraceSource traceSource,
                                                                           Func<Task<TResult>> stepAsync,
                                                                           string stepDescription = null,
                                                                           [CallerMemberName] string callingMemberName = "Unknown Calling Member",
                                                                           [CallerFilePath] string sourceFilePath = "",
                                                                           [CallerLineNumber] int sourceLineNumber = 0)
            => await   TracingUtilities.TraceBeforeAndAfterStepAsync(traceSource,
                                                                          stepAsync,
                                                                          stepDescription ?? callingMemberName,
                                                                          callingMemberName,
                                                                          sourceFilePath,
                                                                          sourceLineNumber);

        /// <summary>
        ///     Generate an HttpResponseException instance in response to a given resource ID resource
        ///     string identifier,  possible entity name, optional http status code, optional triggering  exception,
        ///     and optional information errorText.
        /// </summary>
        /// <param name="resourceStringID">        Identifier for the resource string. </param>
        /// <param name="entityName">              Name of the entity. </param>
        /// <param name="httpStatusCode">          (Optional)  The http status code. </param>
        /// <param name="triggeringException">     (Optional)  The triggering exception. </param>
        /// <param name="additionalInformation">   (Optional)  Array of information strings . </param>
        /// <returns>
        ///     A HttpResponseException instance which can be used/thrown in response to the
        ///     given exception condition.
        /// </returns>
        protected virtual HttpResponseException GenerateHttpResponseException(ApplicationResourceManager.ResourceString resourceStringID,
                                                                              Globals.EntityName entityName,
                                                                              HttpStatusCode? httpStatusCode = null,
                                                                              Exception triggeringException = null,
                                                                              string[] additionalInformation = null)
        {
            var mainErrorDescription =
                ApplicationResourceManager.GetFormattedResourceString(resourceStringID,
                                                                      ApplicationResourceManager.ApplicationResourceDeployment.API,
                                                                      (additionalInformation ?? new[] {entityName.ToString()}));

            string additionalErrorDescription = null;

            var additionalErrorDescriptionSuffix = additionalInformation == null
                                                                    ? string.Empty
                                                                    : " " + string.Join(" ", additionalInformation);

            if(triggeringException != null)
            {
                GlobalExceptionHandler.LogException(triggeringException);

                additionalErrorDescription = " " + triggeringException.Message;

                if((triggeringException is ModelValidationException modelValidationException) &&
                    !httpStatusCode.HasValue &&
                     (modelValidationException.Category == DTOValidationResult.Categories.NoEntityInstanceExists))
                {
                    httpStatusCode = HttpStatusCode.NotFound;
                }
                else if((triggeringException is System.IO.FileNotFoundException) && !httpStatusCode.HasValue)
                {
                    httpStatusCode = HttpStatusCode.NotFound;
                }
            }

            var completedErrorDescription = mainErrorDescription +
                                            additionalErrorDescriptionSuffix +
                                            (additionalErrorDescription ?? string.Empty);

            if(!httpStatusCode.HasValue)
            {
                httpStatusCode = HttpStatusCode.BadRequest;
            }

            if(Request == null)
            {
                return new HttpResponseException(httpStatusCode.Value);
            }

            var httpResponseMessage = Request.CreateErrorResponse(httpStatusCode.Value,
                                                                  completedErrorDescription);
            return new HttpResponseException(httpResponseMessage);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the System.Web.Http.ApiController and
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="isDisposing">  true to release both managed and unmanaged resources; false to
        ///                             release only unmanaged resources. </param>
        protected override void Dispose(bool isDisposing)
        {
            if(_hasDisposeBeenCalled)
            {
                return;
            }

            if(isDisposing && DisposeableInstanceCollectionLazyInitializer.IsValueCreated)
            {
                DisposeableInstanceCollection.ForEachIfNonEmpty((disposableInstance, index) =>
                                                                {
                                                                    disposableInstance?.Dispose();
                                                                });
            }

            base.Dispose(isDisposing);

            _hasDisposeBeenCalled = true;
        }

        #endregion Protected Methods
    }
}
