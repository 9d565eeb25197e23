/*
 * Paged search, create, update and delete for causes. Each operation checks the cached feature
 * state first and then the user's authorization claim. Create, update and delete then check their
 * input against the repository before writing. Refusals are returned as info entries on the
 * response (Conflict, Unauthorized, ValidationError, NotFound) rather than thrown. Any exception
 * is logged and becomes an Error entry. Create and Update read the stored cause back through
 * GetById so the response reflects what was saved.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Causes.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Causes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Causes;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Causes;

/// <summary>
/// Lists, adds, changes and deletes the issue causes, when causes are in use and the user may.
/// </summary>
public class CauseInteractor : ICauseInteractor
{
    private readonly ICauseRepository _causeRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ICachedParametersRepository _cachedParametersRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ILogger<CauseInteractor> _logger;

    public CauseInteractor(
        ICauseRepository causeRepository,
        IClaimsAuthorizer claimsAuthorizer,
        ICachedParametersRepository cachedParametersRepository,
        IApplicationParameterInteractor applicationParameterInteractor,
        ILogger<CauseInteractor> logger)
    {
        _causeRepository = causeRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _cachedParametersRepository = cachedParametersRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
        _logger = logger;
    }

    public async Task<PagedServiceLayerResponse<ViewCause>> Search(CauseFilter filter, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<ViewCause>(new List<ViewCause>());
        try
        {
            // The feature check comes before the claim check, so when causes are disabled even an
            // unauthorized user gets Conflict, not Unauthorized.
            if (!(await _cachedParametersRepository.GetApplicationFeatureState()).IsCausesEnabled)
            {
                return response.AddInfo<Conflict>("Causes are disabled");
            }

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CauseAll, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to view Causes");
            }

            // The default page size comes from the PageListSize application parameter, falling
            // back to 0.
            filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0, false));
            var causes = await _causeRepository.Search(filter);
            // The total count and the filter's paging values are attached so callers can page
            // beyond the returned items.
            return response.SetData(causes.Items).AddPagingInformation(causes.TotalItems, filter);
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while viewing Causes", ex);
            return response.AddInfo<Error>("A problem occurred while viewing Causes");
        }
    }

    public async Task<ServiceLayerResponse<ViewCause>> Create(CreateCause cause, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewCause>();
        try
        {
            // Deny returns null when the call may proceed; a non-null value is the already-filled
            // response and is returned as it is.
            var denied = await Deny(response, AuthorizationClaim.CauseCreate, initiatingUser, "create a Cause");
            if (denied != null)
            {
                return denied;
            }

            // Blank or whitespace names are rejected before the uniqueness lookup, so the
            // repository is never asked about an empty name.
            if (string.IsNullOrWhiteSpace(cause.Name) || !await _causeRepository.IsUnique(cause.Name))
            {
                return response.AddInfo<ValidationError>("A Cause needs a name that no other Cause has");
            }

            var id = await _causeRepository.Create(cause, initiatingUser.Id);
            // If the read-back finds no row, Single throws and the catch below turns it into an
            // Error response.
            return response.SetData(await GetById(id)).AddInfo<Success>("Cause Added");
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while saving the Cause", ex);
            return response.AddInfo<Error>("A problem occurred while saving the Cause");
        }
    }

    public async Task<ServiceLayerResponse<ViewCause>> Update(UpdateCause viewCause, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewCause>();
        try
        {
            var denied = await Deny(response, AuthorizationClaim.CauseUpdate, initiatingUser, "update a Cause");
            if (denied != null)
            {
                return denied;
            }

            // Existence is checked before the name, so an unknown id reports NotFound even when
            // its name is also invalid.
            if (!await _causeRepository.DoAllExist([viewCause.Id]))
            {
                return response.AddInfo<NotFound>("Cause not found");
            }

            // Unlike Create, the two-argument IsUnique is given the cause's id along with the
            // name.
            if (string.IsNullOrWhiteSpace(viewCause.Name) || !await _causeRepository.IsUnique(viewCause.Id, viewCause.Name))
            {
                return response.AddInfo<ValidationError>("A Cause needs a name that no other Cause has");
            }

            await _causeRepository.Update(viewCause, initiatingUser.Id);
            return response.SetData(await GetById(viewCause.Id)).AddInfo<Success>("Cause Updated");
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while updating the Cause", ex);
            return response.AddInfo<Error>("A problem occurred while updating the Cause");
        }
    }

    public async Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewCause>();
        try
        {
            var denied = await Deny(response, AuthorizationClaim.CauseDelete, initiatingUser, "delete a Cause");
            if (denied != null)
            {
                return denied;
            }

            // Deleting an id that does not exist reports NotFound and writes nothing.
            if (!await _causeRepository.DoAllExist([id]))
            {
                return response.AddInfo<NotFound>("Cause not found");
            }

            await _causeRepository.Delete(id, initiatingUser.Id);
            return response.AddInfo<Success>("Cause Deleted");
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while deleting the Cause", ex);
            return response.AddInfo<Error>("A problem occurred while deleting the Cause");
        }
    }

    /// <summary>
    /// Shared gate for the write operations. It returns Conflict when causes are disabled,
    /// Unauthorized when the claim fails, and null when allowed. For example, action "delete a
    /// Cause" yields the message "User is not authorized to delete a Cause".
    /// </summary>
    private async Task<ServiceLayerResponse<ViewCause>> Deny(ServiceLayerResponse<ViewCause> response, AuthorizationClaim claim, IUserIds initiatingUser, string action)
    {
        if (!(await _cachedParametersRepository.GetApplicationFeatureState()).IsCausesEnabled)
        {
            return response.AddInfo<Conflict>("Causes are disabled");
        }

        return await _claimsAuthorizer.Authorize(claim, initiatingUser)
            ? null
            : response.AddInfo<Unauthorized>($"User is not authorized to {action}");
    }

    /// <summary>
    /// Reads one cause through the search path with an exact-match id filter and a page of one
    /// item.
    /// </summary>
    private async Task<ViewCause> GetById(int id)
    {
        var result = await _causeRepository.Search(new CauseFilter
        {
            Id = new IntFilter { Type = IntMatchType.ExactlyMatches, Values = [id] },
            PageSize = 1,
            PageNumber = 1
        });
        // Single throws when nothing matches, so callers rely on the row existing.
        return result.Items.Single();
    }
}
