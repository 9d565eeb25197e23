/*
 * Applies a list of patch operations to one organization. The caller is checked for the
 * organization-modify claim, the operations and id are wrapped into a request and validated, and
 * only a valid request reaches the repository. The repository's returned organization becomes the
 * response data. Any exception on the way is logged with the organization id and turned into an
 * Error response instead of propagating.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations;

public class PatchOrganizationInteractor : IPatchOrganizationInteractor
{
    private readonly IValidator<PatchOrganizationRequest> _validator;
    private readonly IOrganizationRepository _organizationRepository;
    private readonly ILogger<PatchOrganizationInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;

    public PatchOrganizationInteractor(IValidator<PatchOrganizationRequest> validator, IOrganizationRepository organizationRepository, ILogger<PatchOrganizationInteractor> logger, IClaimsAuthorizer claimsAuthorizer)
    {
        _validator = validator;
        _organizationRepository = organizationRepository;
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
    }

    public async Task<ServiceLayerResponse<ExistingOrganization>> Patch(int organizationId, IEnumerable<PatchRequest> patches, Users.Interfaces.IUserIds initiatingUser)
    {
        try
        {
            // Authorization runs before validation or any repository call, so an unauthorized
            // caller gets an Unauthorized response and nothing is read or written.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationModify, initiatingUser))
            {
                return new ServiceLayerResponse<ExistingOrganization>().AddInfo<Unauthorized>("User is not authorized to update an Organization");
            }
            // The patches are copied into the request's Operations so the validator and the
            // repository see the same operations.
            var request = new PatchOrganizationRequest { Operations = [.. patches], OrganizationId = organizationId };
            // When validation flags an error, the response built here is returned as is, carrying
            // the validation details and no data.
            var response = await new ServiceLayerResponse<ExistingOrganization>().AddValidationAsync(_validator, request);
            if (response.IsValidationError)
            {
                return response;
            }
            // The initiating user's Id is passed so the repository can attribute the change to
            // that user.
            var result = await _organizationRepository.Patch(request, initiatingUser.Id);
            return response.SetData(result);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occurred while updating organization {organizationId}", organizationId);
            return new ServiceLayerResponse<ExistingOrganization>().AddInfo<Error>("Error occurred while updating organization");
        }
    }
}
