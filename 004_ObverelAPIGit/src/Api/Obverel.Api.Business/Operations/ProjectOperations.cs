/*
 * Serves project lookups for the business layer, one project by ID or the full list. Both go
 * through the inherited QueryDataModelWithTracingAsync helper. The queries themselves do not use
 * the data model builder; they call the injected project repository's Search and map the
 * ViewProject items to ReadProjectDTO with the shared mapper. The builder is used only to validate
 * the requested ID before fetching a single project.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.ProjectModels;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Projects;
using Obverel.Resources.Globalization;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
#pragma warning disable 1591
	public class ProjectOperations : BusinessLayerOperations<Project, ReadProjectDTO>, IProjectBusinessLayerOperationsAsync
	{
		#region Fields

		private static readonly TraceSource _traceSource = new TraceSource(typeof (ProjectOperations).FullName);

		/// <summary>
		/// Built once per type. It describes the full-list query as ProjectID &gt; 0 and is
		/// reported alongside the results rather than applied by Search.
		/// </summary>
		private static readonly string _filterCommandGetAllProjectsAsync = Utilities.GenerateFilterCommand<ReadProjectDTO>(d => d.ProjectID > 0);

		/// <summary>
		/// Sorts on ProjectID with SortDirection.None. This string is also only reported with the
		/// results.
		/// </summary>
		private static readonly string _sortCommandGetAllProjectsAsync = Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadProjectDTO>(x => x.ProjectID), Globals.SortDirection.None);

		private readonly ProjectDataModelBuilder _projectDataModelBuilder;

		private readonly IProjectRepository _projectRepository;

		[UsedImplicitly] private bool _isDisposed;

		#endregion Fields

		#region Constructors

		public ProjectOperations(IBusinessOperationsDependencyContainer<Project, ReadProjectDTO> container, IProjectRepository projectRepository)
			: base(container)
		{
			// The container's builder must be a ProjectDataModelBuilder, or this field is null and
			// ID validation fails.
			_projectDataModelBuilder = container.DataModelBuilder as ProjectDataModelBuilder;
			_projectRepository = projectRepository;
		}

		#endregion Constructors

		#region Public Methods

		/// <exception cref="BusinessLogicException" accessor="get">Thrown if no <see cref="Project"/> entity exists with a projectID equal to projectID.</exception>
		public async Task<ReadProjectDTO> FetchProjectForProjectIDAsync(int projectID)
		{
			// Validation uses a DTO holding only ProjectID, in the DTOBusinessLogic context. A
			// null mapped result, meaning no project was found, counts as a failure.
			ReadProjectDTO result = await QueryDataModelWithTracingAsync(new QueryDataModelParameters<ReadProjectDTO>(
				_traceSource,
				() => _projectDataModelBuilder.ValidateDataModelAsync(new ReadProjectDTO { ProjectID = projectID }, Globals.ValidationContext.DTOBusinessLogic),
				ApplicationResourceManager.ResourceString.errorMessagePriorityLabelFull,
				DTOValidationResult.Categories.Retrieval,
				() => projectID.ToString(CultureInfo.InvariantCulture),
				() => GetProjectUsingDapperRepositoryByProjectID(projectID),
				(ReadProjectDTO queryResult) => queryResult == null,
				ApplicationResourceManager.ResourceString.errorMessagePriorityLabelFull,
				DTOValidationResult.Categories.Retrieval,
				() => projectID.ToString(CultureInfo.InvariantCulture),
				"Project for Project ID"),
				"FetchProjectForProjectIDAsync");

			return result;
		}

		/// <exception cref="BusinessLogicException" accessor="get">Thrown if no <see cref="Project"/> can be found.</exception>
		public async Task<QueryResultsContainer<ReadProjectDTO>> GetAllProjectsAsync()
		{
			IEnumerable<ReadProjectDTO> result = await QueryDataModelWithTracingAsync(new QueryDataModelParameters<IEnumerable<ReadProjectDTO>>(
				_traceSource,
				null, //there's no validation logic in the repo requiring a search parameter
				ApplicationResourceManager.ResourceString.errorMessageModelFullCollectionFormat,
				DTOValidationResult.Categories.Retrieval,
				() => typeof(Project).Name,
				() => GetAllProjectUsingDapperRepository(),
				queryResult => (queryResult == null || !queryResult.Any()),
				ApplicationResourceManager.ResourceString.errorMessageUnableToRetrieveAllModelFormat,
				DTOValidationResult.Categories.Retrieval,
				() => typeof(Project).Name,
				"All Projects"),
				"GetAllProjectsAsync");

			// Wraps the full list together with the fixed filter and sort strings computed once
			// above.
			return QueryResultsContainer<ReadProjectDTO>.CreateForFullResultsQuery(result, _filterCommandGetAllProjectsAsync, _sortCommandGetAllProjectsAsync);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Searches with an ID filter and a default visibility filter. SingleOrDefault yields null
		/// when nothing matches, and it throws InvalidOperationException when more than one item
		/// comes back.
		/// </summary>
		private async Task<ReadProjectDTO> GetProjectUsingDapperRepositoryByProjectID(int projectId)
		{
			ProjectFilter projectFilter = new ProjectFilter { Id = projectId };
			ProjectVisibilityFilter projectVisibilityFilter = new ProjectVisibilityFilter();

			Paged<ViewProject> projectsFound = await _projectRepository.Search(projectFilter, projectVisibilityFilter);

			return DataModelMappingConfiguration.CurrentMapper.Map<ReadProjectDTO>(projectsFound.Items.SingleOrDefault());
		}

		private async Task<IEnumerable<ReadProjectDTO>> GetAllProjectUsingDapperRepository()
		{
			ProjectVisibilityFilter projectVisibilityFilter = new ProjectVisibilityFilter();

			// An empty ProjectFilter sets no ID restriction, so the visibility filter is the only
			// other input passed to Search.
			Paged<ViewProject> projectsFound = await _projectRepository.Search(new ProjectFilter(), visibilityFilter: projectVisibilityFilter);

			// Only the Items of the paged result are mapped, so any paging data on it is dropped.
			return DataModelMappingConfiguration.CurrentMapper.Map<IEnumerable<ReadProjectDTO>>(projectsFound.Items);
		}

		#endregion Private Methods

		#region Disposal

		protected override void Dispose(bool disposing)
		{
			// The flag is set before the base class disposes.
			_isDisposed = true;

			base.Dispose(disposing);
		}

		#endregion Disposal
	}
#pragma warning restore 1591
}
