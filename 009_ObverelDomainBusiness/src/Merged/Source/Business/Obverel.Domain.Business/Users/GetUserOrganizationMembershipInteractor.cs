/*
 * Returns one page of organization memberships for a single user, after the filter passes
 * validation and the caller passes an authorization check. Get runs the validator first, then
 * takes one of two paths. A caller with the view-all claim only needs the target user to exist. A
 * caller with the limited claim also needs a per-user entity claim on that user. Both paths end in
 * GenerateResponseFromRetrievedOrgMemberships, which writes the caller's admin permission onto the
 * filter before it queries the repository. Any exception is logged and becomes a Failure response.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users;

public class GetUserOrganizationMembershipInteractor : Interfaces.IGetUserOrganizationMembershipsInteractor
{
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly IOrganizationMembershipRepository _organizationMembershipRepository;
    private readonly IUserRepository _userRepository;
    private readonly ILogger<GetUserOrganizationMembershipInteractor> _logger;
    private readonly FluentValidation.IValidator<OrganizationMembershipFilter> _filterValidator;

    public GetUserOrganizationMembershipInteractor(
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        IClaimsAuthorizer claimsAuthorizer,
        ILogger<GetUserOrganizationMembershipInteractor> logger,
        FluentValidation.IValidator<OrganizationMembershipFilter> filterValidator,
        IApplicationLicenseInteractor applicationLicenseInteractor,
        IOrganizationMembershipRepository organizationMembershipRepository,
        IUserRepository userRepository)
    {
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
        _claimsAuthorizer = claimsAuthorizer;
        // Only the logger and the license interactor are null-checked here; the other dependencies
        // are stored as given.
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _applicationLicenseInteractor = applicationLicenseInteractor ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
        _organizationMembershipRepository = organizationMembershipRepository;
        _userRepository = userRepository;
        _filterValidator = filterValidator;
    }

    public async Task<PagedServiceLayerResponse<OrganizationMembership>> Get(OrganizationMembershipFilter filter, Interfaces.IUserIds initiatingUser)
    {
        try
        {
            // The response that carries the validation results is returned as-is when it has
            // errors, so the caller sees those messages and no data.
            var validationResponse = await NewResponse().AddValidationAsync(_filterValidator, filter);

            if (validationResponse.HasErrors)
            {
                return validationResponse;
            }

            // Only the first member user number counts; with Values [42, 7] the target is 42, and
            // a null filter or null MemberUserNumber gives 0.
            var userIid = filter?.MemberUserNumber?.Values[0] ?? 0;

            // The view-all claim is checked first, so a caller holding it never reaches the
            // limited-claim checks below.
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewAllOrgUsers, initiatingUser))
            {
                // On this path a missing user gives NotFound carrying the id instead of an empty
                // page.
                if (!await _userRepository.DoesExist(userIid))
                {
                    return GenerateUserNotFoundResponse(userIid);
                }

                return await GenerateResponseFromRetrievedOrgMemberships(filter, initiatingUser.Id);
            }

            // A caller with neither view claim gets Unauthorized.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewLimitedOrgUsers, initiatingUser))
            {
                return NewResponse().AddInfo<Unauthorized>("User is not authorized to view organization memberships");
            }

            // The entity check receives the first member user number as a string id.
            if (!await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.ViewUser, filter.MemberUserNumber.Values.First().ToString(), initiatingUser))
            {
                // A denied per-user check returns the same NotFound as a missing user, so the
                // caller cannot tell a hidden user from one that does not exist.
                return GenerateUserNotFoundResponseInsteadOfUnauthorizedToLimitKnowledgeOfExistenseOfUnviewableUser(userIid);
            }

            return await GenerateResponseFromRetrievedOrgMemberships(filter, initiatingUser.Id);
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex.Message, ex);
        }
        return NewResponse().AddInfo<Failure>("A problem occurred trying to get organization memberships for user");

    }

    private PagedServiceLayerResponse<OrganizationMembership> GenerateUserNotFoundResponse(int userIid)
    {
        return NewResponse().AddInfo<NotFound>($"User ({userIid}) not found");
    }
    private PagedServiceLayerResponse<OrganizationMembership> GenerateUserNotFoundResponseInsteadOfUnauthorizedToLimitKnowledgeOfExistenseOfUnviewableUser(int userIid)
    {
        return GenerateUserNotFoundResponse(userIid);
    }
    /// <summary>
    /// Writes IsUserAdmin onto the caller's filter object, so the repository query and the paging
    /// step both see that flag.
    /// </summary>
    private async Task<PagedServiceLayerResponse<OrganizationMembership>> GenerateResponseFromRetrievedOrgMemberships(OrganizationMembershipFilter filter, string requestingUserId)
    {
        filter.IsUserAdmin = _applicationLicenseInteractor.DoesUserHavePermission(requestingUserId, UserPermissions.UserAdmin);

        var orgMemberships = await _organizationMembershipRepository.GetOrganizationMemberships(filter, requestingUserId);

        // Paging details come from the repository's TotalItems and the filter's own paging values.
        return NewResponse().SetData(orgMemberships.Items).AddPagingInformation(orgMemberships.TotalItems, filter);
    }

    private PagedServiceLayerResponse<OrganizationMembership> NewResponse()
    {
        return new();
    }
}
