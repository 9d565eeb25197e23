/*
 * Returns the organization memberships linked to a group as a paged service-layer response. The
 * numeric Get builds a filter that matches one member number and passes it to the filter-based
 * Get. That overload runs these steps in order. It validates the filter, confirms the group exists
 * and checks the caller's view claim. It then records on the filter whether the caller holds the
 * manage permission and queries the membership repository. Every outcome, including an exception,
 * comes back as an informational result on a new response instead of being thrown.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.Groups
{
    public class GetGroupOrganizationMembershipsInteractor : IGetGroupOrganizationMembershipsInteractor
    {
        readonly IClaimsAuthorizer                                              _claimsAuthorizer;
		readonly IApplicationLicenseInteractor                                  _applicationLicenseInteractor;
		readonly IApplicationParameterInteractor                                _applicationParameterInteractor;
        readonly IGroupOrganizationMembershipRepository                         _organizationMembershipRepository;
        readonly IGroupRepository                                               _groupRepository;
        readonly ILogger<GetGroupOrganizationMembershipsInteractor>             _logger;
        readonly IValidator<OrganizationMembershipFilter>                       _filterValidator;

        public GetGroupOrganizationMembershipsInteractor(

                IClaimsAuthorizer                                   claimsAuthorizer,
                ILogger<GetGroupOrganizationMembershipsInteractor>  logger,
                IValidator<OrganizationMembershipFilter>            filterValidator,
				IApplicationLicenseInteractor                       applicationLicenseInteractor,
                IGroupOrganizationMembershipRepository              organizationMembershipRepository,
                IApplicationParameterInteractor                     applicationParameterInteractor,
                IGroupRepository                                    groupRepository)
        {
            // The claims authorizer, logger and license interactor are null-checked, so
            // construction fails at once if any is missing; the other four dependencies are stored
            // as given.
            _claimsAuthorizer               = claimsAuthorizer              ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
            _logger                         = logger                        ?? throw new ArgumentNullException(nameof(logger));
            _filterValidator                = filterValidator;
			_applicationLicenseInteractor   = applicationLicenseInteractor  ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
            _organizationMembershipRepository  = organizationMembershipRepository;
            _applicationParameterInteractor  = applicationParameterInteractor;
            _groupRepository = groupRepository;
        }

        public Task<PagedServiceLayerResponse<OrganizationMembership>> Get(int memberUserNumber, IUserIds initiatingUser)
        {
            // Filters on exactly one member number with an Equal match, and always starts at page
            // 1. The page size comes from the OrganizationMembershipListPageSize parameter and
            // falls back to 0.
            var filter = new OrganizationMembershipFilter
            {
                MemberUserNumber = new Models.Filters.FieldFilters.IntFilter
                {
                    Type = Models.Filters.FieldFilters.IntMatchType.Equal,
                    Values = new System.Collections.Generic.List<int> { memberUserNumber }
                },
                PageSize = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(ApplicationParameter.OrganizationMembershipListPageSize, 0, false),
                PageNumber = 1
            };

            return Get(filter, initiatingUser);
        }

        public async Task<PagedServiceLayerResponse<OrganizationMembership>> Get(OrganizationMembershipFilter filter, IUserIds initiatingUser)
        {
            try
            {
                // Validation runs first; if it reports errors, the validation response is returned
                // before any repository or authorization call.
                var response = await NewResponse().AddValidationAsync(_filterValidator, filter);

                if (response.HasErrors) { return response; }

                // The first MemberUserNumber value is used as the group id; if the filter or its
                // MemberUserNumber is null, the null-conditional chain yields 0.
                var groupId = (filter?.MemberUserNumber?.Values[0]).GetValueOrDefault();

                // Existence is checked before authorization, so an unknown id returns NotFound
                // whether or not the caller holds the view claim.
                if (await _groupRepository.DoesExist(groupId))
                {
                    if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewUserMemberGroups, initiatingUser))
                    {
                        // IsUserAdmin is written onto the caller's filter object before the query,
                        // so the repository receives it along with the paging and match settings.
                        filter.IsUserAdmin = _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUserMemberGroups);
                        var organizationMemberships = await _organizationMembershipRepository.GetOrganizationMemberships(filter, initiatingUser.Id);
                        var organizationMembershipList = organizationMemberships.Items;

                        // Paging information is built from the repository's TotalItems and the
                        // filter's page settings, and the items are attached as data on a new
                        // response.
                        return NewResponse().AddPagingInformation(organizationMemberships.TotalItems, filter).SetData(organizationMembershipList);
                    }

                    // User has no permissions
                    return NewResponse().AddInfo<Unauthorized>("User is not authorized to view organization memberships on the group");
                }

                return NewResponse().AddInfo<NotFound>($"Group ({groupId}) not found");
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown during validation or by a repository, is
                // logged and reported as a Failure info instead of reaching the caller.
                LogAdapter.Error(_logger, "A problem occurred while retrieving the Organization Memberships", ex);
                return NewResponse().AddInfo<Failure>("A problem occurred while retrieving the Organization Memberships");
            }
        }

        /// <summary>
        /// Each call creates a new empty response, so no response state is shared between outcomes
        /// or between calls.
        /// </summary>
        PagedServiceLayerResponse<OrganizationMembership> NewResponse() => new PagedServiceLayerResponse<OrganizationMembership>();
    }
}
