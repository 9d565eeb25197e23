/*
 * Business-layer operations for priority records: fetch one priority by ID, or list all priorities
 * ordered by ID. Both methods pass a parameter object to the inherited
 * QueryDataModelWithTracingAsync. That object bundles an optional validation step, the query
 * against the data model builder, a check that marks the result as a failure, and the resource
 * strings and subjects used for error messages. The builder is taken from the dependency container
 * once, in the constructor, and every query uses it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.PriorityModels;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
#pragma warning disable 1591
	public class PriorityOperations : BusinessLayerOperations<Priority, ReadPriorityDTO>, IPriorityBusinessLayerOperationsAsync
	{
		#region Fields

		/// <summary>
		/// Named after the class's full type name and shared by all instances; it is handed to
		/// every traced query.
		/// </summary>
		private static readonly TraceSource _traceSource = new TraceSource(typeof(PriorityOperations).FullName);

		/// <summary>
		/// Static, so the filter text for the full-list query is built once per type, from the
		/// predicate PriorityID &gt; 0.
		/// </summary>
		private static readonly string _filterCommandGetAllPrioritiesAsync = Utilities.GenerateFilterCommand<ReadPriorityDTO>(d => d.PriorityID > 0);

		private static readonly string _sortCommandGetAllPrioritiesAsync = Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadPriorityDTO>(x => x.PriorityID), Globals.SortDirection.None);

		private readonly PriorityDataModelBuilder _priorityDataModelBuilder;

		[UsedImplicitly] private bool _isDisposed;

		#endregion Fields

		#region Constructors

		public PriorityOperations(IBusinessOperationsDependencyContainer<Priority, ReadPriorityDTO> container)
			: base(container)
		{
			// The 'as' cast gives null if the container's builder is not a
			// PriorityDataModelBuilder, so the container must supply that type or both query
			// methods will fail when they use the builder.
			_priorityDataModelBuilder = container.DataModelBuilder as PriorityDataModelBuilder;
		}

		#endregion Constructors

		#region Public Methods

		/// <exception cref="BusinessLogicException" accessor="get">Thrown if no <see cref="Priority"/> entity exists with a priorityID equal to priorityID.</exception>
		public async Task<ReadPriorityDTO> FetchPriorityForPriorityIDAsync(int priorityID)
		{
			// The validation step wraps only the ID in a DTO and validates it in the
			// DTOBusinessLogic context. A null fetch result counts as failure. Invariant culture
			// makes ID 1234 appear as "1234" in messages under any locale.
			ReadPriorityDTO result = await QueryDataModelWithTracingAsync(new QueryDataModelParameters<ReadPriorityDTO>(
				_traceSource, // source
				() => _priorityDataModelBuilder.ValidateDataModelAsync(new ReadPriorityDTO {PriorityID = priorityID}, Globals.ValidationContext.DTOBusinessLogic), // validationSource
				ApplicationResourceManager.ResourceString.errorMessagePriorityLabelFull,
				DTOValidationResult.Categories.Retrieval,
				() => priorityID.ToString(CultureInfo.InvariantCulture), // validationSubjectSource
				() => _priorityDataModelBuilder.FetchAsync(priority => priority.PriorityID == priorityID), // queryFunction
				(ReadPriorityDTO queryResult) => queryResult == null, // queryResultFailureCheckFunction
				ApplicationResourceManager.ResourceString.errorMessagePriorityLabelFull,
				DTOValidationResult.Categories.Retrieval,
				() => priorityID.ToString(CultureInfo.InvariantCulture), // failureConditionParameterSource
				"Priority for Priority ID"), // invalidParameters arguments
				"FetchPriorityForPriorityIDAsync");

			return result;
		}

		/// <exception cref="BusinessLogicException" accessor="get">Thrown if no <see cref="Priority"/> can be found.</exception>
		public async Task<QueryResultsContainer<ReadPriorityDTO>> GetAllPrioritiesAsync()
		{
			// There is no input to validate, so the validation source is null. An empty sequence
			// counts as failure, the same as null, so an empty table never yields an empty list.
			IEnumerable<ReadPriorityDTO> result = await QueryDataModelWithTracingAsync(new QueryDataModelParameters<IEnumerable<ReadPriorityDTO>>(
				_traceSource,
				null, // validationSource
				ApplicationResourceManager.ResourceString.errorMessageModelFullCollectionFormat,
				DTOValidationResult.Categories.Retrieval,
				() => typeof(Priority).Name, // validationSubjectSource
				() => _priorityDataModelBuilder.QueryAllAsync(query => query.OrderBy(x => x.PriorityID)), // queryFunction
				queryResult => (queryResult == null || !queryResult.Any()), // queryResultFailureCheckFunction
				ApplicationResourceManager.ResourceString.errorMessageUnableToRetrieveAllModelFormat,
				DTOValidationResult.Categories.Retrieval,
				() => typeof(Priority).Name, // failureConditionParameterSource
				"All Priorities"), // invalidParameters arguments
				"GetAllPrioritiesAsync");
			
			// Wraps the ID-ordered results together with the precomputed static filter and sort
			// commands.
			return QueryResultsContainer<ReadPriorityDTO>.CreateForFullResultsQuery(result, _filterCommandGetAllPrioritiesAsync, _sortCommandGetAllPrioritiesAsync);
		}

		#endregion Public Methods

		#region Disposal

		/// <summary>
		/// The flag is set before base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_isDisposed = true;

			base.Dispose(disposing);
		}

		#endregion Disposal
	}
#pragma warning restore 1591
}
