/*
 * Provides read-only HTTP access to service levels through the generic BaseEntityQueryController.
 * The controller has two GET endpoints, one fetching a single service level by integer ID and one
 * returning the full list. Both call base-class helpers that do the fetch and the tracing, and
 * each passes its own method name as the step name. Any exception is caught and rethrown through
 * GenerateHttpResponseException, tagged with EntityName.ServiceLevel. The class holds no state;
 * its constructor only forwards dependencies to the base.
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
using Obverel.API.Data.Models.Models.ServiceLevelModels;

namespace Obverel.API.Controllers
{
    [APIAuthorization]
    public class ServiceLevelsController : BaseEntityQueryController<ServiceLevel, int, ReadServiceLevelDTO>
    {
        /// <summary>
        /// The generic int-keyed query operations go straight to the base class, which performs
        /// every lookup.
        /// </summary>
        public ServiceLevelsController(ILogger<ServiceLevelsController> logger, IEntityQueryOperations<ServiceLevel, int, ReadServiceLevelDTO> entityQueryOperations) : base(logger, entityQueryOperations)
        {}

        [HttpGet, Route("v1/serviceLevels/{serviceLevelID}")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryServiceLevelGetDTOForEntityWithIDAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesServiceLevelGetDTOForEntityWithIDAsync), ParameterDescription("serviceLevelID", ApplicationResourceManager.ResourceString.ParameterDescriptionServiceLevelGetDTOForEntityWithIDAsync)]
        public async Task<ReadServiceLevelDTO> GetServiceLevelForServiceLevelIDAsync(int serviceLevelID)
        {
            try
            {
                // The base helper fetches the service level with this ID and returns its read DTO,
                // tracing under this method's name.
                return await FetchEntityDTOInstanceForSpecifiedEntityIDWithTracingAndDisposalAsync(serviceLevelID, nameof(GetServiceLevelForServiceLevelIDAsync));
            }
            catch (Exception caughtException)
            {
                // Failures of every kind are reported with the fatal resource string for the
                // service level entity.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.ServiceLevel, null, caughtException);
            }
        }

        [HttpGet, Route("v1/serviceLevels/")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryServiceLevelGetDTOForEntityAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesServiceLevelGetDTOForEntityAsync)]
        public async Task<ObveRel.Common.QueryResultsContainer<ReadServiceLevelDTO>> GetAllServiceLevelsAsync()
        {
            try
            {
                // The list endpoint takes no input, so all three leading arguments to the base
                // helper are passed as null.
                return await GetAllEntityDTOInstanceWithTracingAndDisposalAsync(null, null, null, nameof(GetAllServiceLevelsAsync));
            }
            catch (Exception caughtException)
            {
                // Uses the same entity tag as the single-item action, so both endpoints report
                // errors for the same entity.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.ServiceLevel, null, caughtException);
            }
        }
    }
}
