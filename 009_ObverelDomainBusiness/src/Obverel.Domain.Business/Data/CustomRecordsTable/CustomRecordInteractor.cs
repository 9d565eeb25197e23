/*
 * Provides read access to custom record tables through a paged search over existing records and a
 * fetch of the table definitions. Both methods require the same view claim and return a
 * service-layer response instead of throwing. Search also defaults its paging from the
 * PageListSize application parameter and validates the filter before authorizing.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.CustomRecordTables.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.CustomRecordTables.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.CustomRecordTable;
using Obverel.Domain.Models.Filters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.CustomRecordTable
{
    public class CustomRecordInteractor
        (
            ILogger<CustomRecordInteractor> logger,
            IValidator<CustomRecordsFilter> customRecordTableFilterValidator,
            IApplicationParameterInteractor parameterInteractor,
            IClaimsAuthorizer claimsAuthorizer,
            ICustomRecordRepository customRecordRepository
        ) : ICustomRecordInteractor
    {
        private readonly ILogger<CustomRecordInteractor> _logger = logger;
        private readonly IValidator<CustomRecordsFilter> _customRecordTableFilterValidator = customRecordTableFilterValidator;
        private readonly IApplicationParameterInteractor _parameterInteractor = parameterInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer;
        private readonly ICustomRecordRepository _customRecordRepository = customRecordRepository;

        public async Task<PagedServiceLayerResponse<ExistingCustomRecords>> Search(CustomRecordsFilter filter, IUserIds initiatingUser)
        {
            PagedServiceLayerResponse<ExistingCustomRecords> response = new PagedServiceLayerResponse<ExistingCustomRecords>();

            try
            {
                // Assures a default page size
                filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

                // Check for general request issues
                await response.AddValidationAsync(_customRecordTableFilterValidator, filter);

                // The whole filter, paging included, goes to the validator after the default
                // paging has been applied, so the defaulted values are what get validated.
                if (response.IsSuccess)
                {
                    // Validation precedes authorization, so an invalid filter yields validation
                    // infos even for a caller lacking the claim.
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CustomRecordTable_ViewCustomRecordTable, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to view Custom Record Table");

                    var result = await _customRecordRepository.Search(filter);

                    // The repository's total item count and the filter's paging feed
                    // AddPagingInformation, while Items become the response data.
                    return response.SetData(result.Items)
                        .AddPagingInformation(result.TotalItems, filter);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("A problem occurred while viewing Custom Record Table", ex);
                response.AddInfo<Error>("A problem occurred while viewing Custom Record Table");
            }
            return response;
        }

        /// <summary>
        /// Takes no input besides the user, so there is nothing to validate. The view claim is the
        /// only gate, and the repository's definitions are returned as they come.
        /// </summary>
        public async Task<ServiceLayerResponse<CustomRecordsDefinitions>> GetCustomRecordTableDefinitions(IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<CustomRecordsDefinitions>();

            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CustomRecordTable_ViewCustomRecordTable, initiatingUser))
                    return response.AddInfo<Unauthorized>("User is not authorized to view Custom Record Table");

                var result = await _customRecordRepository.GetCustomRecordsDefinitions();

                return response.SetData(result);
            }
            catch (Exception ex)
            {
                // Exceptions from the authorizer or the repository are logged with their detail,
                // while the caller receives only the generic Error info and no data.
                _logger.Error("A problem occurred while viewing Custom Record Table Definitions", ex);
                response.AddInfo<Error>("A problem occurred while viewing Custom Record Table Definitions");
            }
            return response;
        }
    }
}
