/*
 * Runs a paged group search in a fixed order: it fills in default paging, validates the filter,
 * then checks authorization. Users with the group-list claim search unrestricted. Otherwise, when
 * the subclass allows it, the filter is narrowed to the acting user's member organizations before
 * the search. Subclasses supply only the repository call and whether that fallback exists. The
 * filter object passed in is changed in place.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Groups;

/// <summary>
/// Paged group search shared by the group list and the share-with group pickers: validates the filter,
/// then lists every group for users allowed to list groups, or only the groups of the acting user's
/// organizations where the subclass allows that.
/// </summary>
public abstract class GroupSearchInteractor<TFilter, TFilterSorts, TResult>
    where TFilter : BaseGroupFilter<TFilterSorts>
    where TFilterSorts : Enum
    where TResult : class
{
    protected readonly ILogger Logger;
    protected readonly IApplicationLicenseInteractor ApplicationLicenseInteractor;
    protected readonly IUserRepository UserRepository;
    protected readonly IApplicationParameterInteractor ParameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IValidator<TFilter> _filterValidator;

    protected GroupSearchInteractor(
        IClaimsAuthorizer claimsAuthorizer,
        IApplicationLicenseInteractor applicationLicenseInteractor,
        IUserRepository userRepository,
        IApplicationParameterInteractor applicationParameterInteractor,
        IValidator<TFilter> groupFilterValidator,
        ILogger logger)
    {
        _claimsAuthorizer = claimsAuthorizer;
        ApplicationLicenseInteractor = applicationLicenseInteractor;
        UserRepository = userRepository;
        ParameterInteractor = applicationParameterInteractor;
        _filterValidator = groupFilterValidator;
        Logger = logger;
    }

    /// <summary>
    /// Subclasses return true to let users without the group-list claim see groups in their own
    /// organizations.
    /// </summary>
    protected virtual bool CanSeeGroupsInMemberOrganizationsEvenWithoutUserAdminPermission => false;

    /// <summary>
    /// Receives the filter after defaults and any organization narrowing have been applied.
    /// </summary>
    protected abstract Task<Paged<TResult>> CallRepositoryGetPaged(TFilter filter, string initiatingUserId);

    protected async Task<PagedServiceLayerResponse<TResult>> GetFilteredGroupList(IUserIds user, TFilter filter)
    {
        var response = new PagedServiceLayerResponse<TResult>(new List<TResult>());
        // Paging defaults come from the PageListSize parameter (0 when unset) and are set before
        // validation, so the validator checks the values actually used.
        filter.SetDefaultPagingIfNeeded(ParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0));
        await response.AddValidationAsync(_filterValidator, filter);
        if (!response.IsSuccess)
        {
            return response;
        }

        // Claim holders search with the filter exactly as given.
        if (await _claimsAuthorizer.Authorize(AuthorizationClaim.Groups_List, user))
        {
            return await AddPagedGroupsToResponse(filter, response, user.Id);
        }

        if (!CanSeeGroupsInMemberOrganizationsEvenWithoutUserAdminPermission)
        {
            return response.AddInfo<Unauthorized>("You do not have permission to view groups");
        }

        // Memberships are looked up by the user's number, so the user record is loaded first.
        var actingUser = await UserRepository.GetById(user.Id);
        var memberOrganizationIds = (await UserRepository.GetOrganizationMemberships(actingUser.UserNumber))
            .Select(membership => membership.Id)
            .ToList();

        if (filter.PrimaryOrganizationId == null)
        {
            // With no organization filter, the search is limited to every organization the user
            // belongs to.
            filter.PrimaryOrganizationId = new IntFilter { Type = IntMatchType.IsEqualTo, Values = memberOrganizationIds };
        }
        else
        {
            // The match type is forced to IsEqualTo and the requested ids are intersected with the
            // memberships. For example, requested [1, 5] for a member of [1, 2] leaves [1].
            filter.PrimaryOrganizationId.Type = IntMatchType.IsEqualTo;
            filter.PrimaryOrganizationId.Values = filter.PrimaryOrganizationId.Values.Where(memberOrganizationIds.Contains).ToList();
            if (filter.PrimaryOrganizationId.Values.Count == 0)
            {
                // When no requested organization is a membership, an empty page with total 0 is
                // returned without calling the repository.
                return response.AddPagingInformation(0, filter);
            }
        }

        return await AddPagedGroupsToResponse(filter, response, user.Id);
    }

    private async Task<PagedServiceLayerResponse<TResult>> AddPagedGroupsToResponse(
        TFilter filter,
        PagedServiceLayerResponse<TResult> response,
        string initiatingUserId)
    {
        // The page's items become the response data, and its total drives the paging information.
        var page = await CallRepositoryGetPaged(filter, initiatingUserId);
        response.SetData(page.Items);
        return response.AddPagingInformation(page.TotalItems, filter);
    }
}
