using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Infrastructure;
using Obverel.BusinessLogic;
using Obverel.Domain.Common;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;

namespace Obverel.API.Controllers
{

    /// <summary>
    /// Defines an abstract base controller for any APIController that wants to implement best-practice for automatically
    /// performing required business logic along with EntityFramework operations.
    /// </summary>
    /// <typeparam name="TEntity">The EF Entity model.</typeparam>
    /// <typeparam name="TDataModel">The Data Model that maps to the EF entity model.</typeparam>
    public abstract class BaseBusinessOperationsController<TEntity, TDataModel> : BaseController
        where TEntity : Entity
        where TDataModel : DataModels.DTOs.DTOBase, new()
    {

        /// <summary>
        /// The DataModelOperations property/field.
        /// </summary>
		protected readonly IDataModelOperationsAsync<TEntity, TDataModel> DataModelOperations;

        /// <summary>
        /// The constructor.  Takes in the required dependencies.
        /// </summary>
        /// <param name="logger">An ILogger.</param>
        /// <param name="dataModelOperations">An IDataModelOperationAsync.</param>
		protected BaseBusinessOperationsController(ILogger<BaseBusinessOperationsController<TEntity, TDataModel>> logger, IDataModelOperationsAsync<TEntity, TDataModel> dataModelOperations)
            : base(logger)
        {
            
            DataModelOperations = dataModelOperations;
			// Registers the operations object in DisposeableInstanceCollection, so it is tracked
			// there alongside the controller rather than released by this class.
			DisposeableInstanceCollection.Add(this.DataModelOperations);

        }

        /// <summary>
        /// A private static method used to generate a Tuple of type 'string' (key) and 'string' (value).  
        /// 
        /// The key will always be returned for this specific API as "Warning."
        /// The value will always be return in a format expected by the HTTP Protocol.
        /// 
        /// The value of the tuple Generated are in this format:
        /// [warningCode] [RequestUri.Host] "[warningText]"
        /// </summary>
        /// <param name="requestUri">The Uri of the Http Request whose host is placed in the warning value.</param>
        /// <param name="warningText">The warning text contained with in the warning header.</param>
        /// <param name="warningCode">The warningCode for the warning message.  299 represents a warning that is sent along with a message
        /// that did not generate an 'error' or 'fail' HTTP code..</param>
        /// <returns>A new Tuple.</returns>
        private static Tuple<string, string> GenerateWarningHttpResponseHeaderTuple(Uri requestUri, string warningText = "", int warningCode = Common.DefaultWarningCodeForWarningHeader)
	    {
	        // Builds a Warning header value, e.g. code 299, host "server1" and text "Name is
	        // empty" give: 299 server1 "Name is empty". The text is placed between the quotes
	        // unchanged.
	        return Tuple.Create("Warning", $"{warningCode} {requestUri.Host} \"{warningText}\"");
        }

        /// <summary>
        /// A wrapper that throws a ModelValidationException if the passed dataModelToValidate parameter is null.
        /// </summary>
        /// <typeparam name="TDataModelToValidate">The type of data model to validate.</typeparam>
        /// <param name="dataModelToValidate">The data model to term 'null' check.</param>
	    protected void ThrowModelValidationExceptionIfDataModelIsNull<TDataModelToValidate>(TDataModelToValidate dataModelToValidate) where TDataModelToValidate : class
	    {

	        // Only null fails here; a non-null model passes without any content checks.
	        if (dataModelToValidate != null)
	            return;

	        // The message names the model by its short type name, without the namespace.
	        string errorMessage = ApplicationResourceManager.GetFormattedResourceString(ApplicationResourceManager.ResourceString.MODEL_IS_EMPTY, ApplicationResourceManager.ApplicationResourceDeployment.PUBLIC_API, typeof(TDataModelToValidate).Name);

	        throw new ModelValidationException(errorMessage);
	    }

        /// <summary>
        /// A protected method that generates a HttpResponseMessage.
        /// </summary>
        /// <typeparam name="TDataModelForWarningValidation">A Data Model type needed for generating warning messages.</typeparam>
        /// <param name="httpResponseMessageGeneratorDelegate">A delegate method used to generate the HttpResponseMessage.</param>
        /// <param name="dataModelForResponseValidation">The data model instance used for warning response validation.</param>
        /// <returns>A HttpResponseMessage.</returns>
        protected HttpResponseMessage GenerateHttpResponseMessageWithWarningHeaderGeneration<TDataModelForWarningValidation>(Func<HttpResponseMessage> httpResponseMessageGeneratorDelegate, TDataModelForWarningValidation dataModelForResponseValidation) where TDataModelForWarningValidation : class
        {
            // The delegate runs first, so warnings are only attached to a response that already
            // exists. Exceptions from the delegate propagate unchanged.
            HttpResponseMessage httpResponseMessage = httpResponseMessageGeneratorDelegate();

            // A null response gets no warning headers and is passed back as null.
            if (httpResponseMessage != null)
            {
                // Each warning text becomes its own Warning header. If DataModelOperations is
                // null, the whole chain is skipped and no warnings are added.
                this.DataModelOperations?.GenerateDataModelWarningTextSet(dataModelForResponseValidation).ForEachIfNonEmpty(
                    (warningText, index) =>
                    {

                        Tuple<string, string> responseHttpHeaderTuple =
                            GenerateWarningHttpResponseHeaderTuple(this.Request?.RequestUri,
                                warningText /* 299 is the default warning code */);

                        // Add appends rather than replaces, so several warnings produce several
                        // Warning headers on one response.
                        httpResponseMessage.Headers.Add(responseHttpHeaderTuple.Item1, responseHttpHeaderTuple.Item2);


                    });

            }


            // Returned as produced by the delegate, with any warning headers added.
            return httpResponseMessage;

        }


    }


}
