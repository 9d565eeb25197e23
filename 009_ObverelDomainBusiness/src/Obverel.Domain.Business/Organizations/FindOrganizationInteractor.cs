/*
 * Looks up a single organization matching a filter and returns it only if the requesting user may
 * view it. Find fills in default paging from the application's PageListSize and validates the
 * filter. It then queries the repository, keeps the first item, and checks the View_Organization
 * entity claim on that organization's id. A missing organization and one the user may not see both
 * produce the same response with no organization set.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations
{
    public class FindOrganizationInteractor : IFindOrganizationInteractor
    {
        private readonly ILogger<FindOrganizationInteractor> _logger;
        private readonly IEntityClaimsAuthorizer _claimsAuthorizer;
        private readonly IOrganizationRepository _organizationRepository;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly IValidator<OrganizationFilter> _orgFilterValidator;
        public FindOrganizationInteractor(
            ILogger<FindOrganizationInteractor> logger,
            IEntityClaimsAuthorizer claimsAuthorizer,
            IOrganizationRepository organizationRepository,
            IApplicationParameterInteractor applicationParameterInteractor,
            IValidator<OrganizationFilter> orgFilterValidator
            )
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _organizationRepository = organizationRepository;
            _applicationParameterInteractor = applicationParameterInteractor;
            _orgFilterValidator = orgFilterValidator;
        }

        /// <summary>
        /// Entity-level check: the claim is evaluated against this specific organization, passed as
        /// its id in string form, e.g. 17 becomes "17".
        /// </summary>
        private async Task<bool> CanViewOrganization(int orgId, IUserIds initiatingUser)
        {
            return await _claimsAuthorizer.Authorize(
                EntityType.Organization,
                EntityClaim.View_Organization,
                orgId.ToString(),
                initiatingUser
            );
        }

        public async Task<ServiceLayerResponse<ExistingOrganization>> Find(
            OrganizationFilter filter,
            IUserIds initiatingUser)
        {
            try
            {
                // Runs before validation, so the validator sees the filter after any default
                // paging has been applied.
                filter.SetDefaultPagingIfNeeded(
                    (await _applicationParameterInteractor.GetApplicationFeatureState()).PageListSize
                );

                var response = await new ServiceLayerResponse<ExistingOrganization>()
                    .AddValidationAsync(_orgFilterValidator, filter);

                if (response.IsValidationError) return response;

                // Only the first item of the page is used; any other matches the filter returns
                // are ignored.
                var org = (await _organizationRepository
                    .GetPaged(filter))
                    .Items
                    .FirstOrDefault();

                if (org != null && await CanViewOrganization(org.Id, initiatingUser))
                    return new ServiceLayerResponse<ExistingOrganization>(org);

                // Reached when nothing matched or the claim check failed; this is the response
                // from validation, with no organization set here.
                return response;
            }
            catch (Exception ex)
            {
                _logger.Error(
                    "A problem occurred while trying to find an organization.",
                    ex
                );
                // Reports an Error entry, unlike the Failure entries used by the create and delete
                // interactors.
                return new ServiceLayerResponse<ExistingOrganization>()
                    .AddInfo<Error>("A problem occurred while trying to find an organization.");
            }
        }
    }
}
