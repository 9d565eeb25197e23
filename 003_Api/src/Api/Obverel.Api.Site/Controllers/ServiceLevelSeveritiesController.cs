/*
 * Provides read-only HTTP access to service level severities through the generic
 * BaseEntityQueryController. The controller has a GET for one severity by integer ID and a GET
 * that lists them all. Both hand the work to base-class helpers, passing their own method name as
 * the tracing step name. Any exception is caught and rethrown through
 * GenerateHttpResponseException with EntityName.ServiceLevelSeverity. The constructor only
 * forwards the logger and query operations, and the class stores nothing itself.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using ExtensionMethods = Obverel.Domain.Common.ExtensionMethods.ExtensionMethods;
using Obverel.Resources.Globalization;
using Utilities = Obverel.Domain.Common.Utilities.Utilities;
using Obverel.Domain.Common.Validation;
using Microsoft.Extensions.Logging;
using Obverel.API.Infrastructure;
using Obverel.API.Security;
using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;

namespace Obverel.API.Controllers
{
    [APIAuthorization]
    public class ServiceLevelSeveritiesController : BaseEntityQueryController<ServiceLevelSeverity, int, ReadServiceLevelSeverityDTO>
    {
        /// <summary>
        /// Receives the int-keyed generic query operations for severities; all lookups go through
        /// the base class that receives them.
        /// </summary>
        public ServiceLevelSeveritiesController(ILogger<ServiceLevelSeveritiesController> logger, IEntityQueryOperations<ServiceLevelSeverity, int, ReadServiceLevelSeverityDTO> entityQueryOperations) : base(logger, entityQueryOperations)
        {}

        /// <summary>
        /// The route prefix is all lower case, unlike the camel-cased prefixes of the sibling
        /// controllers.
        /// </summary>
        [HttpGet, Route("v1/servicelevelseverities/{severityID}")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryServiceLevelSeverityGetDTOForEntityWithIDAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesServiceLevelSeverityGetDTOForEntityWithIDAsync), ParameterDescription("severityID", ApplicationResourceManager.ResourceString.MethodSummaryServiceLevelSeverityGetDTOForEntityWithIDAsync)]
        public async Task<ReadServiceLevelSeverityDTO> GetServiceLevelSeverityForServiceLevelSeverityIDAsync(int severityID)
        {
            try
            {
                // The base helper fetches and maps the severity with this ID, tracing under this
                // method's name.
                return await FetchEntityDTOInstanceForSpecifiedEntityIDWithTracingAndDisposalAsync(severityID, nameof(GetServiceLevelSeverityForServiceLevelSeverityIDAsync));
            }
            catch (Exception caughtException)
            {
                // Every failure here, not-found included, is reported with the fatal resource
                // string for the severity entity.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.ServiceLevelSeverity, null, caughtException);
            }
        }

        [HttpGet, Route("v1/servicelevelseverities/")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryServiceLevelSeverityGetDTOForEntityAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesServiceLevelSeverityGetDTOForEntityAsync)]
        public async Task<ObveRel.Common.QueryResultsContainer<ReadServiceLevelSeverityDTO>> GetAllServiceLevelSeveritiesAsync()
        {
            try
            {
                // The request supplies no filter or paging values, so all three leading arguments
                // to the base helper are null.
                return await GetAllEntityDTOInstanceWithTracingAndDisposalAsync(null, null, null, nameof(GetAllServiceLevelSeveritiesAsync));
            }
            catch (Exception caughtException)
            {
                // Uses the same entity tag as the single-item action, so both endpoints report
                // errors for the same entity.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.ServiceLevelSeverity, null, caughtException);
            }
        }
    }
}
