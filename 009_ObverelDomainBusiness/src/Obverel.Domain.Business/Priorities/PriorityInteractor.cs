/*
 * Application-level service for priorities. Each operation follows the same pipeline: validate the
 * input, check the caller's claim with the authorizer, call the repository, then wrap the outcome
 * in a service response. Create and Update read the stored row back by Id through the repository's
 * Search, so callers receive a ViewPriority rather than their own input. Exceptions raised inside
 * each operation's try block are logged and turned into an Error entry instead of propagating, so
 * callers learn the outcome from the returned response.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Priorities.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Priorities;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Priorities;

public class PriorityInteractor : IPriorityInteractor
{
    #region Dependencies
    private readonly ILogger<PriorityInteractor> _logger;
    private readonly IValidator<CreatePriority> _basePriorityValidator;
    private readonly IValidator<UpdatePriority> _updatePriorityValidator;
    private readonly IValidator<PriorityFilter> _priorityFilterValidator;
    private readonly IClaimsAuthorizer _authorizer;
    private readonly IPriorityRepository _priorityRepository;
    /// <summary>
    /// Supplies the PageListSize application parameter that Search uses for its paging defaults.
    /// </summary>
    private readonly IApplicationParameterInteractor _parameterInteractor;
    public PriorityInteractor(ILogger<PriorityInteractor> logger,
        IValidator<CreatePriority> validatorBase,
        IValidator<UpdatePriority> updateValidator,
        IValidator<PriorityFilter> priorityFilterValidator,
        IClaimsAuthorizer authorizer,
        IPriorityRepository priorityRepository,
        IApplicationParameterInteractor parameterInteractor)
    {
        _logger = logger;
        _basePriorityValidator = validatorBase;
        _updatePriorityValidator = updateValidator;
        _priorityFilterValidator = priorityFilterValidator;
        _authorizer = authorizer;
        _priorityRepository = priorityRepository;
        _parameterInteractor = parameterInteractor;
    }
    #endregion

    public async Task<PagedServiceLayerResponse<ViewPriority>> Search(PriorityRootFilter filter, IUserIds initiatingUser)
    {
        PagedServiceLayerResponse<ViewPriority> response = new();
        try
        {
            // Paging defaults come from PageListSize, read as a 32-bit integer, and are applied
            // before the search. This way the repository query and AddPagingInformation below see
            // the same page settings. SetDefaultPagingIfNeeded decides whether values already on
            // the filter are kept.
            filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
            // Only the inner Filter is validated here, against the field-level PriorityFilter
            // rules. If validation fails, IsSuccess is false and the method falls through to
            // return the response with those entries, without touching the repository.
            await response.AddValidationAsync(_priorityFilterValidator, filter.Filter);
            if (response.IsSuccess)
            {
                // Authorization is checked only once the input is valid. A denied user gets an
                // Unauthorized entry and an early return, so no data is loaded.
                if (!await _authorizer.Authorize(AuthorizationClaim.Priority_ViewPriority, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to view Priorities");
                }

                var paged = await _priorityRepository.Search(filter);
                // The repository result carries both the page of Items and TotalItems, and both
                // are copied into the response together with the filter's paging settings.
                return response.SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
            }
        }
        catch (Exception exc)
        {
            // The same text goes to the log, with the exception, and to the caller as an Error
            // entry; only the log receives the exception details.
            LogAdapter.Error(_logger, $"A problem occurred while viewing Priorities", exc);
            response.AddInfo<Error>($"A problem occurred while viewing Priorities");
        }
        return response;
    }

    public async Task<ServiceLayerResponse<ViewPriority>> Create(CreatePriority priority, IUserIds initiatingUser)
    {
        ServiceLayerResponse<ViewPriority> response = new();
        try
        {
            await response.AddValidationAsync(_basePriorityValidator, priority);
            if (response.IsSuccess)
            {
                if (!await _authorizer.Authorize(AuthorizationClaim.Priority_CreatePriority, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to create a Priority");
                }

                // The repository returns the new Id. The row is then read back through Search with
                // an EqualTo filter on that Id, so the response holds the stored view of the new
                // priority.
                var savedId = await _priorityRepository.Create(priority, initiatingUser.Id);
                var priorityToCheck = await _priorityRepository.Search(new PriorityRootFilter()
                {
                    Filter = new()
                    {
                        Id = new()
                        {
                            Type = Models.Filters.FieldFilters.IntMatchType.EqualTo,
                            Values = new() { savedId }
                        }
                    }
                });
                // Single throws unless exactly one row matches the new Id. That exception lands in
                // the catch below and turns the response into an Error.
                response.SetData(priorityToCheck.Items.Single()).AddInfo<Success>("Priority Created");

            }
        }
        catch (Exception exc)
        {
            LogAdapter.Error(_logger, $"A problem has occurred while trying to create the Priority", exc);
            response.AddInfo<Error>($"A problem has occurred while trying to create the Priority");
        }
        return response;
    }

    public async Task<ServiceLayerResponse<ViewPriority>> Update(UpdatePriority priority, IUserIds initiatingUser)
    {
        ServiceLayerResponse<ViewPriority> response = new();
        try
        {
            await response.AddValidationAsync(_updatePriorityValidator, priority);
            if (response.IsSuccess)
            {
                if (!await _authorizer.Authorize(AuthorizationClaim.Priority_UpdatePriority, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to update a Priority");
                }
                // The repository update returns nothing, so the same Id lookup used by Create
                // fetches the stored state after the change.
                await _priorityRepository.Update(priority, initiatingUser.Id);
                var priorityToCheck = await _priorityRepository.Search(new PriorityRootFilter()
                {
                    Filter = new()
                    {
                        Id = new()
                        {
                            Type = Models.Filters.FieldFilters.IntMatchType.EqualTo,
                            Values = new() { priority.Id }
                        }
                    }
                });
                // As in Create, Single throws if the lookup finds zero rows or more than one, and
                // the catch reports it as an Error.
                return response.SetData(priorityToCheck.Items.Single()).AddInfo<Success>("Priority Updated");
            }
        }
        catch (Exception exc)
        {
            LogAdapter.Error(_logger, $"A problem has occurred while trying to update the Priority", exc);
            response.AddInfo<Error>($"A problem has occurred while trying to update the Priority");
        }
        return response;
    }

    public async Task<ServiceLayerResponse> Delete(int priorityId, IUserIds initiatingUser)
    {
        ServiceLayerResponse response = new();
        try
        {
            if (response.IsSuccess)
            {
                // Delete takes only an Id and runs no validator, so this claim check is the first
                // gate before the repository call.
                if (!await _authorizer.Authorize(AuthorizationClaim.Priority_DeletePriority, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>($"User is not authorized to delete Priorities");
                }
                await _priorityRepository.Delete(priorityId, initiatingUser.Id);
                // On success the response is returned with no info entry added, unlike Create and
                // Update, which add a Success message.
                return response;
            }
        }
        catch (Exception exc)
        {
            LogAdapter.Error(_logger, $"A problem has occurred while trying to delete a Priority", exc);
            response.AddInfo<Error>($"A problem has occurred while trying to delete a Priority");
        }
        return response;
    }

}
