/*
 * Handles searching, creating and activating or deactivating tasks, returning each outcome in a
 * service-layer response instead of letting exceptions escape. Search and Create check their input
 * with a FluentValidation validator before the caller's claim. Create also checks the tasks
 * feature flag before validating. SetActiveStatus checks only the claim. A failed check returns
 * early with an Info entry such as Unauthorized or Conflict, and the repository is called only
 * after all checks pass. Any exception is logged and turned into an Error entry on the same
 * response, which is then returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Tasks.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Tasks
{
	public class TaskInteractor : ITaskInteractor, IActiveToggle
	{
		private readonly ILogger<TaskInteractor> _logger;
		/// <summary>
		/// Used only by Create; the filter validator below is used only by Search.
		/// </summary>
		private readonly IValidator<TaskBase> _taskBaseValidator;

		private readonly IValidator<TaskFilter> _taskFilterValidator;

		/// <summary>
		/// Supplies the default page size used by Search.
		/// </summary>
		private readonly IApplicationParameterInteractor _parameterInteractor;
		private readonly IClaimsAuthorizer _claimsAuthorizer;
		private readonly ITaskRepository _taskRepository;
		/// <summary>
		/// Read in Create for the feature flag that can block task creation.
		/// </summary>
		private readonly ICachedParametersRepository _cachedParametersRepository;

		public TaskInteractor(
			ILogger<TaskInteractor> logger,
			IValidator<TaskBase> taskBaseValidator,
			IValidator<TaskFilter> taskFilterValidator,
			IApplicationParameterInteractor parameterInteractor,
			IClaimsAuthorizer claimsAuthorizer,
			ITaskRepository taskRepository,
			ICachedParametersRepository cachedParametersRepository)
		{
			_logger = logger;
			_taskFilterValidator = taskFilterValidator;
			_taskBaseValidator = taskBaseValidator;
			_parameterInteractor = parameterInteractor;
			_claimsAuthorizer = claimsAuthorizer;
			_taskRepository = taskRepository;
			_cachedParametersRepository = cachedParametersRepository;
		}


		/// <summary>
		/// Fills in default paging from the PageListSize parameter, with 0 passed as the fallback,
		/// then validates the filter and checks the Tasks_View claim. It returns one page of items
		/// plus the total count. If validation fails, the response is returned with its validation
		/// entries and no data.
		/// </summary>
		public async Task<PagedServiceLayerResponse<ViewTask>> Search(TaskFilter filter, IUserIds initiatingUser)
		{
			var response = new PagedServiceLayerResponse<ViewTask>();

			try
			{
				//set the paging details if they were not provided
				var defaultPageSize = _parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0, false);

				// Runs before validation so that a filter without paging details is checked with
				// the defaults already applied.
				filter.SetDefaultPagingIfNeeded(defaultPageSize);

				//validate the filter before sending it to the data base
				await response.AddValidationAsync(_taskFilterValidator, filter);

				//data is good so we will invoke the data base
				if (response.IsSuccess)
				{
					// Authorization comes after validation, so an unauthorized caller with an
					// invalid filter gets validation entries rather than Unauthorized.
					if(await _claimsAuthorizer.Authorize(AuthorizationClaim.Tasks_View, initiatingUser) == false)
					{
						//user is not authorized to view tasks
						return response.AddInfo<Unauthorized>("User is not authorized to view Tasks");
					}

					var tasks = await _taskRepository.Search(filter);

					// Both the total match count and the filter's paging values are passed so that
					// the response carries paging metadata beside the page of items.
					return response.SetData(tasks.Items)
						.AddPagingInformation(tasks.TotalItems, filter);
				}
			}
			catch (Exception ex)
			{
				LogAdapter.Error(_logger, "A problem occurred while viewing Tasks", ex);
				response.AddInfo<Error>("A problem occurred while viewing Tasks");
			}

			return response;
		}

		/// <summary>
		/// The feature flag is checked before validation and authorization, so while tasks are
		/// disabled every caller gets Conflict, whatever their claims or input.
		/// </summary>
		public async Task<ServiceLayerResponse<ViewTask>> Create(TaskBase task, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse<ViewTask>();

			try
			{
				var appState = await _cachedParametersRepository.GetApplicationFeatureState();

				if(appState.IsTasksEnabled == false)
				{
					return response.AddInfo<Conflict>("Tasks are disabled");
				}

				await response.AddValidationAsync(_taskBaseValidator, task);

				if (response.IsSuccess)
				{
					if (await _claimsAuthorizer.Authorize(AuthorizationClaim.Tasks_Create, initiatingUser) == false)
					{
						//user is not authorized to create tasks
						return response.AddInfo<Unauthorized>("User is not authorized to create a Task");
					}

					//looks good so add it to the database
					var taskId = await _taskRepository.Create(task, initiatingUser.Id);

					// Reads the stored task back by its new id to return the ViewTask shape rather
					// than the input TaskBase.
					var tasks = await _taskRepository.Search(new TaskFilter()
					{
						Id = new IntFilter()
						{
							Type = IntMatchType.EqualTo,
							Values = new List<int> { taskId }
						}
					});

					// Single expects exactly one match; any other count throws and is reported by
					// the catch below, after the insert has already run.
					return response.SetData(tasks.Items.Single())
						.AddInfo<Success>("Task Created");
				}
			}
			catch (Exception ex)
			{
				LogAdapter.Error(_logger, "A problem occurred while saving the Task", ex);
				response.AddInfo<Error>("A problem occurred while saving the Task");
			}

			return response;
		}

		/// <summary>
		/// Unlike Create, this neither consults the feature flag nor validates the id; only the
		/// Tasks_Edit claim gates it.
		/// </summary>
		public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
		{
			var response = new ServiceLayerResponse<bool>();
			try
			{
				if (await _claimsAuthorizer.Authorize(AuthorizationClaim.Tasks_Edit, initiatingUser) == false)
				{
					//user is not authorized to edit tasks
					return response.AddInfo<Unauthorized>("User is not authorized to edit a Task");
				}

				var updated = await _taskRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

				// Success is added whatever the repository returns; Data carries its boolean
				// result for the caller to inspect.
				response.AddInfo<Success>("Task status updated")
					.SetData(updated);
			}
			catch (Exception ex)
			{
				LogAdapter.Error(_logger, "A problem occurred while updating the Task status", ex);
				response.AddInfo<Error>("A problem occurred while updating the Task status");
			}

			return response;
		}
	}
}
