/*
 * Provides a paged search over task group items, read through the predefined task repository.
 * Search starts the response with an empty list, applies default paging and validates the filter,
 * and only then checks the SearchTaskGroupItems claim. Invalid filters are therefore reported
 * whether or not the user holds the permission. Only authorized callers reach GetPaged. Unlike the
 * task group operations, there is no TasksEnabled check here.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Tasks.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Tasks;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Tasks;

public class TaskGroupItemsInteractor : ITaskGroupItemsInteractor
{
    private readonly IPredefinedTaskRepository _predefinedTaskRepository;
    private readonly IUserRepository _userRepository;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ILogger<TaskGroupItemsInteractor> _logger;
    private readonly IValidator<TaskGroupItemFilter> _taskGroupItemFilterValidator;

    public TaskGroupItemsInteractor(
        IPredefinedTaskRepository predefinedTaskRepository,
        IUserRepository userRepository,
        IApplicationParameterInteractor parameterInteractor,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<TaskGroupItemFilter> taskGroupItemFilterValidator,
        ILogger<TaskGroupItemsInteractor> logger)
    {
        // Only the predefined task repository, the authorizer and the validator are rejected when
        // null; the other dependencies are stored as given.
        _predefinedTaskRepository = predefinedTaskRepository ?? throw new ArgumentNullException(nameof(predefinedTaskRepository));
        _userRepository = userRepository;
        _parameterInteractor = parameterInteractor;
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer)); ;
        _logger = logger;
        _taskGroupItemFilterValidator = taskGroupItemFilterValidator ?? throw new ArgumentNullException(nameof(taskGroupItemFilterValidator));
    }

    public async Task<PagedServiceLayerResponse<TaskGroupItem>> Search(TaskGroupItemFilter filter, IUserIds initiatingUser)
    {
        try
        {
            // Starting with an empty list means the validation-failure and unauthorized responses
            // still carry non-null data.
            var response = new PagedServiceLayerResponse<TaskGroupItem>().SetData(new List<TaskGroupItem>().AsEnumerable());

            // Validation runs before authorization, and it also modifies the filter by filling in
            // default paging.
            ValidateTaskGroupItemFilter(filter, response);

            if (!response.IsSuccess)
                return response;

            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchTaskGroupItems, initiatingUser);

            // Unauthorized callers fall through to the Unauthorized entry and keep the empty list
            // as data.
            if (authorized)
            {
                var result = await _predefinedTaskRepository.GetPaged(filter);
                return response.SetData(result.Items.AsEnumerable())
                    .AddPagingInformation(result.TotalItems, filter);
            }

            return response.AddInfo<Unauthorized>("You do not have permission to view task group items");
        }
        catch (Exception ex)
        {
            // A fresh response is built here because the original one exists only inside the try
            // block, so any messages it had gathered are dropped.
            _logger.Error(ex.Message, ex);
            return new PagedServiceLayerResponse<TaskGroupItem>()
                .AddInfo<Failure>("Error getting task group data.");
        }
    }

    /// <summary>
    /// The generic constraint lets the paged response be passed in while the validation entries are
    /// still added to it directly. The filter is changed in place, so the caller sees the paging
    /// defaults.
    /// </summary>
    private void ValidateTaskGroupItemFilter<T>(TaskGroupItemFilter filter, T response) where T : ServiceLayerResponse<IEnumerable<TaskGroupItem>>
    {
        filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

        // The synchronous AddValidation is used here, unlike the async validation in
        // TaskGroupInteractor.
        response.AddValidation(_taskGroupItemFilterValidator, filter);
    }
}
