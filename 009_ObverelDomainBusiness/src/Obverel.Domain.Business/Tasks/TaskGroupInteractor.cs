/*
 * Runs the service-layer operations for task groups: search, create, update, delete and listing
 * the entities that depend on a group. Each public method follows the same order. It first checks
 * the TasksEnabled application parameter, then the operation's own authorization claim for the
 * initiating user, then validates the input where a validator exists, and only then calls the
 * repository or orchestrator. Problems come back as entries on the returned response rather than
 * as exceptions. Any exception is logged and turned into a Failure entry. Create and Update read
 * the saved group back through Search, so callers get the same view shape that search results
 * have.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Tasks.Interfaces;
using Obverel.Domain.Business.Tasks.Orchestrators.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Dependencies;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks.TaskGroups;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Tasks;

public class TaskGroupInteractor : ITaskGroupInteractor, IEntityDependencies<int>
{
    private readonly ILogger<TaskGroupInteractor> _logger;

    private readonly ITaskGroupRepository _taskGroupRepository;
    private readonly IValidator<CreateTaskGroup> _createValidator;
    private readonly IValidator<UpdateTaskGroup> _updateValidator;
    private readonly IValidator<AdvancedTaskGroupFilter> _filterValidator;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ICachedParametersRepository _parametersRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ITaskGroupOrchestrator _taskGroupOrchestrator;
    private readonly ILabelTranslator _labelTranslator;

    public TaskGroupInteractor(ILogger<TaskGroupInteractor> logger,
        ITaskGroupRepository taskGroupRepository,
        IValidator<CreateTaskGroup> createValidator,
        IValidator<UpdateTaskGroup> updateValidator,
        IValidator<AdvancedTaskGroupFilter> filterValidator,
        IClaimsAuthorizer claimsAuthorizer,
        ICachedParametersRepository parametersRepository,
        IApplicationParameterInteractor applicationParameterInteractor,
        ILabelTranslator labelTranslator,
        ITaskGroupOrchestrator taskGroupOrchestrator)
    {
        _logger = logger;
        _taskGroupRepository = taskGroupRepository;
        _createValidator = createValidator;
        _updateValidator = updateValidator;
        _filterValidator = filterValidator;
        _claimsAuthorizer = claimsAuthorizer;
        _parametersRepository = parametersRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
        _labelTranslator = labelTranslator;
        _taskGroupOrchestrator = taskGroupOrchestrator;
    }

    public async Task<PagedServiceLayerResponse<ViewTaskGroup>> Search(AdvancedTaskGroupFilter filter, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<ViewTaskGroup>();
        try
        {
            // A missing parameter counts as false, so the feature stays off unless it is switched
            // on explicitly.
            var tasksEnabled = await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.TasksEnabled, defaultValue: false);
            if (!tasksEnabled)
                return response.AddInfo<Conflict>("Tasks are not enabled.");

            // Searching needs the administrative search claim, which is separate from the create,
            // update and delete claims used below.
            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.SearchTaskGroupsAdministrative, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to search for Task Groups.");
            }

            // Default paging from the PageListSize parameter is applied before validation, so the
            // validator checks the page values that will actually be used.
            filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

            await response.AddValidationAsync(_filterValidator, filter);

            // Validation errors leave IsSuccess false, so the repository is never queried and the
            // response carries only the validation messages.
            if (response.IsSuccess)
            {
                var taskGroups = await _taskGroupRepository.Search(filter);
                // The total item count comes from the repository result and the page position
                // comes from the filter, so callers can work out how many pages exist.
                response.SetData(taskGroups)
                        .AddPagingInformation(taskGroups.TotalItems, filter);
            }
        }
        catch (Exception ex)
        {
            // The exception goes only to the log; the caller receives a generic message without
            // its details.
            _logger.Error("An error occurred when searching for Task Groups.", ex);
            response.AddInfo<Failure>("An error occurred when searching for Task Groups.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<ViewTaskGroup>> Create(CreateTaskGroup taskGroup, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewTaskGroup>();
        try
        {
            var tasksEnabled = await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.TasksEnabled, defaultValue: false);
            if (!tasksEnabled)
                return response.AddInfo<Conflict>("Tasks are not enabled.");

            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.CreateTaskGroup, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to create a Task Group.");
            }

            await response.AddValidationAsync(_createValidator, taskGroup);

            if (response.IsSuccess)
            {
                // The repository returns the identifier of the newly stored group, which is needed
                // to read it back.
                var iid = await _taskGroupRepository.Create(taskGroup, initiatingUser.Id);

                // This filter matches a single id: an InList match whose list holds only the new
                // identifier, so Search yields at most that one group.
                var getByIdFilter = new AdvancedTaskGroupFilter
                {
                    Filter = new TaskGroupFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.InList,
                            Values = new List<int> { iid }
                        }
                    }
                };

                // If the read-back finds no rows, First throws and the catch below reports a
                // Failure, even though the insert has already happened.
                var viewTaskGroup = (await _taskGroupRepository.Search(getByIdFilter)).Items.First();
                response.SetData(viewTaskGroup);
            }
        }
        catch (Exception ex)
        {
            _logger.Error("An error occurred when creating a Task Group.", ex);
            response.AddInfo<Failure>("An error occurred when creating a Task Group.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<ViewTaskGroup>> Update(UpdateTaskGroup taskGroup, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewTaskGroup>();
        try
        {
            var tasksEnabled = await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.TasksEnabled, defaultValue: false);
            if (!tasksEnabled)
                return response.AddInfo<Conflict>("Tasks are not enabled.");

            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateTaskGroup, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to update a Task Group.");
            }

            await response.AddValidationAsync(_updateValidator, taskGroup);

            if (response.IsSuccess)
            {
                // The update is written first, and the group is then re-read by its Iid so the
                // response reflects the stored state and not the request object.
                await _taskGroupRepository.Update(taskGroup, initiatingUser.Id);

                var getByIdFilter = new AdvancedTaskGroupFilter
                {
                    Filter = new TaskGroupFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.InList,
                            Values = new List<int> { taskGroup.Iid }
                        }
                    }
                };

                var viewTaskGroup = (await _taskGroupRepository.Search(getByIdFilter)).Items.First();
                response.SetData(viewTaskGroup);
            }
        }
        catch (Exception ex)
        {
            _logger.Error("An error occurred when updating a Task Group.", ex);
            response.AddInfo<Failure>("An error occurred when updating a Task Group.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser)
    {
        // A generic response is built but returned through the non-generic return type; no data is
        // ever set on it.
        var response = new ServiceLayerResponse<ViewTaskGroup>();
        try
        {
            var tasksEnabled = await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.TasksEnabled, defaultValue: false);
            if (!tasksEnabled)
                return response.AddInfo<Conflict>("Tasks are not enabled.");

            var authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.DeleteTaskGroup, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to delete a Task Group.");
            }

            // No validation runs before this check, so it only reflects what the earlier steps may
            // have added to the response.
            if (response.IsSuccess)
            {
                // The initiating user's Id is passed along here, as it is in Create and Update.
                await _taskGroupRepository.Delete(id, initiatingUser.Id);
            }
        }
        catch (Exception ex)
        {
            _logger.Error("An error occurred when deleting a Task Group.", ex);
            response.AddInfo<Failure>("An error occurred when deleting a Task Group.");
        }

        return response;
    }

    public async Task<ServiceLayerResponse<IEnumerable<DependentEntity>>> GetDependencies(int taskGroupIid, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<IEnumerable<DependentEntity>>();

        try
        {
            var tasksEnabled = await _parametersRepository.GetParameterValueAsBool(Globals.ApplicationParameter.TasksEnabled, defaultValue: false);
            if (!tasksEnabled)
                return response.AddInfo<Conflict>("Tasks are not enabled.");

            bool authorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.GetTaskGroupDependencies, initiatingUser);

            if (!authorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to retrieve Task Group dependencies.");
            }

            // Finding the dependencies is delegated to the orchestrator, which also receives the
            // initiating user.
            var dependencies = await _taskGroupOrchestrator.GetDependencies(taskGroupIid, initiatingUser);

            // Translations must be set up before any TranslateLabels call below, otherwise the
            // labels would be translated without loaded data.
            await _labelTranslator.SetupTranslations();

            // The dependency objects are changed in place. ToList forces the Select to run here
            // inside the try, so translation errors are caught rather than surfacing later when
            // the caller enumerates.
            return response.SetData(dependencies
                .Select(x =>
                {
                    x.SingularLabel = _labelTranslator.TranslateLabels(x.SingularLabel);
                    x.PluralLabel = _labelTranslator.TranslateLabels(x.PluralLabel);
                    return x;
                })
                .ToList());
        }
        catch (Exception ex)
        {
            // Unlike the other methods, this one returns straight from the catch, because the try
            // block has no shared return at the end.
            _logger.Error("An error occurred when retrieving Task Group dependencies.", ex);
            return response.AddInfo<Failure>("An error occurred when retrieving Task Group dependencies.");
        }
    }
}
