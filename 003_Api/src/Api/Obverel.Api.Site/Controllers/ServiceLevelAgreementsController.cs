/*
 * Provides read-only HTTP access to service level agreements through the generic
 * BaseEntityQueryController. The controller has one GET endpoint for a single agreement by integer
 * ID and one that lists them all. Both call base-class helpers that do the fetch and tracing, and
 * each passes its own method name as the step name. Any exception is caught and rethrown as the
 * result of GenerateHttpResponseException, tagged with EntityName.ServiceLevelAgreement. The
 * constructor only forwards its dependencies to the base, and the controller holds no fields.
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
using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;

namespace Obverel.API.Controllers
{
    [APIAuthorization]
    public class ServiceLevelAgreementsController : BaseEntityQueryController<ServiceLevelAgreement, int, ReadServiceLevelAgreementDTO>
    {
        /// <summary>
        /// Receives the generic int-keyed query operations for this entity and keeps no reference
        /// of its own; the base class owns them.
        /// </summary>
        public ServiceLevelAgreementsController(ILogger<ServiceLevelAgreementsController> logger, IEntityQueryOperations<ServiceLevelAgreement, int, ReadServiceLevelAgreementDTO> entityQueryOperations) : base(logger, entityQueryOperations)
        {}

        /// <summary>
        /// The int route constraint comes from the parameter type; values that do not bind as int
        /// are rejected before this action runs.
        /// </summary>
        [HttpGet, Route("v1/serviceLevelAgreements/{serviceLevelAgreementID}")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryServiceLevelAgreementGetDTOForEntityWithIDAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesServiceLevelAgreementGetDTOForEntityWithIDAsync), ParameterDescription("serviceLevelAgreementID", ApplicationResourceManager.ResourceString.ParameterDescriptionServiceLevelAgreementGetDTOForEntityWithIDAsync)]
        public async Task<ReadServiceLevelAgreementDTO> GetServiceLevelAgreementForServiceLevelAgreementIDAsync(int serviceLevelAgreementID)
        {
            try
            {
                // The base helper looks up the agreement by ID and maps it to the read DTO,
                // tracing under this method's name.
                return await FetchEntityDTOInstanceForSpecifiedEntityIDWithTracingAndDisposalAsync(serviceLevelAgreementID, nameof(GetServiceLevelAgreementForServiceLevelAgreementIDAsync));
            }
            catch (Exception caughtException)
            {
                // A missing agreement and any other error both go through the same fatal resource
                // string for this entity.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.ServiceLevelAgreement, null, caughtException);
            }
        }

        [HttpGet, Route("v1/serviceLevelAgreements/")]
        [RequestLoggingFilter, MethodSummary(ApplicationResourceManager.ResourceString.MethodSummaryServiceLevelAgreementGetDTOForEntityAsync), MethodImplementationNotes(ApplicationResourceManager.ResourceTextFile.MethodNotesServiceLevelAgreementGetDTOForEntityAsync)]
        public async Task<ObveRel.Common.QueryResultsContainer<ReadServiceLevelAgreementDTO>> GetAllServiceLevelAgreementsAsync()
        {
            try
            {
                // The list endpoint takes no filter or paging input, so the three leading
                // arguments to the base helper are all null.
                return await GetAllEntityDTOInstanceWithTracingAndDisposalAsync(null, null, null, nameof(GetAllServiceLevelAgreementsAsync));
            }
            catch (Exception caughtException)
            {
                // Uses the same entity tag as the single-item action, so errors from both
                // endpoints carry the same entity.
                throw GenerateHttpResponseException(ApplicationResourceManager.ResourceString.ApiFatalException, Globals.EntityName.ServiceLevelAgreement, null, caughtException);
            }
        }
    }
}
