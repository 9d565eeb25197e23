/*
 * Runs paged user searches whose result type and query execution come from subclasses. A request
 * first gets default paging and validation, then an unconditional subclass hook, and then
 * authorization sets the scope. A caller allowed to view any user gets the filter as given. A
 * caller allowed only to see users in their member organizations has the filter rewritten to that
 * scope before the subclass runs it. Callers with neither right get an Unauthorized response, and
 * exceptions are logged and reported as a generic Error.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Users;

public abstract class UserSearchInteractor<TFilter, TFilterSorts, TResult>
    where TFilter : BaseUserFilter<TFilterSorts> 
    where TFilterSorts : Enum
    where TResult : class
{
    protected readonly ILogger<UserSearchInteractor<TFilter, TFilterSorts, TResult>> Logger;
    private readonly IValidator<TFilter> _filterValidator;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    protected readonly IUserRepository UserRepository;
    protected readonly IApplicationParameterInteractor ParameterInteractor;

    protected UserSearchInteractor(
        ILogger<UserSearchInteractor<TFilter, TFilterSorts, TResult>> logger,
        IValidator<TFilter> filterValidator,
        IUserRepository userRepository,
        IApplicationParameterInteractor parameterInteractor,
        IClaimsAuthorizer claimsAuthorizer)
    {
        Logger = logger;
        _filterValidator = filterValidator;
        UserRepository = userRepository;
        ParameterInteractor = parameterInteractor;
        _claimsAuthorizer = claimsAuthorizer;
    }

    public async Task<PagedServiceLayerResponse<TResult>> GetPagedApiUsers(TFilter filter, IUserIds user)
    {
        return await GetPaged(filter, Permission.IsApiExecUser, user);
    }
    public async Task<PagedServiceLayerResponse<TResult>> GetPaged(TFilter filter, IUserIds user)
    {
        return await GetPaged(filter, Permission.NONE, user);
    }
    public async Task<PagedServiceLayerResponse<TResult>> GetPaged(TFilter filter, Permission permission, IUserIds user)
    {
        // Data is set to an empty sequence up front, so every early return, including the error
        // and unauthorized ones, carries an empty list rather than null data.
        var response = new PagedServiceLayerResponse<TResult>().SetData(new List<TResult>().AsEnumerable());
        try
        {
            await ValidateFilter(filter, response);
            // This hook runs even when validation has just failed, because the success check comes
            // after it.
            PerformUnconditionalFilterModifications(filter);

            if (response.IsSuccess)
            {
                if (await _claimsAuthorizer.Authorize(AuthorizationClaim.User_ViewAnyUser, user))
                {
                    // Permission.NONE selects the overload without a permission argument;
                    // GetPagedApiUsers passes IsApiExecUser and so takes the other branch.
                    return permission > Permission.NONE
                        ? await AddPagedUsersToResponse(filter, permission, response, user.Id)
                        : await AddPagedUsersToResponse(filter, response, user.Id);
                }

                // A subclass that overrides the property to return true skips this claim lookup;
                // if neither grants access, control falls through to the Unauthorized response at
                // the end.
                var allAllowedToViewNonAdminUsersInMemberOrganizations = CanSeeUsersInMemberOrganizationsEvenWithoutUserAdminPermission ||
                        await _claimsAuthorizer.Authorize(AuthorizationClaim.User_ViewUserInMemberOrganizationEvenIfNotAdmin, user);
                
                if (allAllowedToViewNonAdminUsersInMemberOrganizations)
                {
                    var actingUser = await UserRepository.GetById(user.Id);

                    if (!await IsFilterValidAfterTransformationRestrictingToVisibleUsers(
                        actingUser,
                        filter))
                    {
                        // A filter that cannot match any visible user gets a successful, empty
                        // page rather than an error.
                        return response.AddPagingInformation(0, filter);
                    }
                            
                    return permission > Permission.NONE
                        ? await AddPagedUsersToResponse(filter, permission, response, user.Id)
                        : await AddPagedUsersToResponse(filter, response, user.Id);
                }
            }
            else
            {
                return response;
            }
        }
        catch (Exception ex)
        {
            LogAdapter.Error(Logger, ex);
            return response.AddInfo<Error>("Something went wrong searching for users");
        }
        // Reached only when validation passed but the caller holds neither viewing right.
        return response.AddInfo<Unauthorized>("You do not have permission to view users");
    }

    protected virtual bool CanSeeUsersInMemberOrganizationsEvenWithoutUserAdminPermission => false;

    protected abstract Task<PagedServiceLayerResponse<TResult>> AddPagedUsersToResponse(
        TFilter filter,
        PagedServiceLayerResponse<TResult> response,
        string initiatingUserId);

    protected abstract Task<PagedServiceLayerResponse<TResult>> AddPagedUsersToResponse(
        TFilter filter,
        Permission permission,
        PagedServiceLayerResponse<TResult> response,
        string initiatingUserId);

    protected virtual void PerformUnconditionalFilterModifications(TFilter filter)
    {
        // default to no modifications
    }

    private async Task ValidateFilter<T>(
        TFilter filter,
        T response)
        where T : ServiceLayerResponse<IEnumerable<TResult>>
    {
        // The "PageListSize" application parameter, or 0 when it is absent, is handed to the
        // filter so it can fill paging it lacks; validation runs afterwards and so sees those
        // defaults.
        filter.SetDefaultPagingIfNeeded(ParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
            "PageListSize", 0));
        await response.AddValidationAsync(_filterValidator, filter);
    }

    protected virtual async Task<bool> IsFilterValidAfterTransformationRestrictingToVisibleUsers(User actingUser, TFilter filter)
    {
        // For a non-agent acting user, an explicit IsNotEqualTo agent filter makes the search
        // invalid, and any other agent filter is replaced by a plain IsEqualTo one.
        if (!actingUser.IsAgent)
        {
            if (filter.IsAgent != null && filter.IsAgent.Type == BooleanMatchType.IsNotEqualTo)
            {
                return false;
            }

            filter.IsAgent = new BooleanFilter {Type = BooleanMatchType.IsEqualTo};
        }
        
        // The sys-admin filter is treated the same way for every acting user, agent or not.
        if (filter.IsSysAdmin != null && filter.IsSysAdmin.Type == BooleanMatchType.IsNotEqualTo)
        {
            return false;
        }
        
        filter.IsSysAdmin = new BooleanFilter {Type = BooleanMatchType.IsEqualTo};

        var usersOrganizationMemberships = await GetOrganizationMembershipIds(actingUser.UserNumber);
        
        if (filter.PrimaryOrganizationId == null)
        {
            // With no organization filter, the search is limited to every organization the acting
            // user belongs to.
            filter.PrimaryOrganizationId = new IntFilter {Type = IntMatchType.IsEqualTo, Values = usersOrganizationMemberships};
        }
        else
        {
            // An empty Values list also lands here, since All is true for an empty sequence.
            // Example: with memberships [3, 7], requested ids [7, 9] are narrowed to [7], while
            // [9] alone returns false.
            if (filter.PrimaryOrganizationId.Values.All(id => !usersOrganizationMemberships.Contains(id)))
            {
                return false;
            }
            
            // The match type is forced to IsEqualTo, so a caller-supplied type for this field is
            // discarded.
            filter.PrimaryOrganizationId.Type = IntMatchType.IsEqualTo;
            filter.PrimaryOrganizationId.Values = filter.PrimaryOrganizationId.Values.Where(usersOrganizationMemberships.Contains).ToList();

        }
        return true;
    }

    /// <summary>
    /// Only the membership ids are kept, in the order the repository returns them, for use as
    /// organization filter values.
    /// </summary>
    protected virtual async Task<List<int>> GetOrganizationMembershipIds(int actingUserNumber)
    {
        return (await UserRepository.GetOrganizationMemberships(actingUserNumber))
                .Select(membership => membership.Id)
                .ToList();
    }
}
