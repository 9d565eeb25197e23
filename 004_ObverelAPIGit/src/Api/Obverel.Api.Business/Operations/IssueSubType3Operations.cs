#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;

#endregion

namespace Obverel.BusinessLogic
{
	/// <summary>
	/// Provides a parameterized means of calling the service life cycle methods of Issue SubType 3 data.
	/// Implements the <see cref="BusinessLayerOperations{IssueSubType3, ReadIssueSubType3DTO}" />
	///  Implements the <see cref="Obverel.BusinessLogic.IIssueSubType3BusinessLayerOperationsAsync" />
	/// </summary>
	/// <seealso cref="BusinessLayerOperations{IssueSubType3, ReadIssueSubType3DTO}" />
	/// <seealso cref="Obverel.BusinessLogic.IIssueSubType3BusinessLayerOperationsAsync" />
	public class IssueSubType3Operations : BusinessLayerOperations<IssueSubType3, ReadIssueSubType3DTO>, IIssueSubType3BusinessLayerOperationsAsync
	{
		#region Private Constants

		private static readonly TraceSource _traceSource = new TraceSource(typeof(IssueSubType3Operations).FullName);
		private static readonly string _filterCommandGetAllIssueSubTypes3Async =
			Utilities.GenerateFilterCommand<ReadIssueSubType3DTO>(d => d.IssueSubType3ID > 0);
		private static readonly string _sortCommandGetAllIssueTypes3Async =
			Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadIssueSubType3DTO>(x => x.IssueSubType3ID), Globals.SortDirection.Ascending);
		#endregion

		#region Private Fields

		private readonly IssueSubType3DataModelBuilder _issueSubType3DataModelBuilder;

		[UsedImplicitly]
		private bool _isDisposed;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="IssueSubType3Operations"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		public IssueSubType3Operations(IBusinessOperationsDependencyContainer<IssueSubType3, ReadIssueSubType3DTO> container) : base(container)
		{
			_issueSubType3DataModelBuilder = container.DataModelBuilder as IssueSubType3DataModelBuilder;
		}

		#endregion

		#region Public Data Access Methods

		/// <summary>
		/// Fetches asynchronously Issue SubType 3 for issue sub type3 identifier.
		/// </summary>
		/// <param name="issueSubType3ID">The issue sub type3 identifier.</param>
		/// <returns>ReadIssueSubType3DTO.</returns>
		public async Task<ReadIssueSubType3DTO> FetchIssueSubType3ForIssueSubType3IDAsync(int issueSubType3ID)
		{
			var p = new QueryDataModelParameters<ReadIssueSubType3DTO>(_traceSource,
					async () => await _issueSubType3DataModelBuilder.ValidateDataModelAsync(new ReadIssueSubType3DTO() { IssueSubType3ID = issueSubType3ID }, Globals.ValidationContext.Read),
					ApplicationResourceManager.ResourceString.DataModelNotFoundRulesetName, // Validation Rule Set: DataModelNotFoundRulesetName; Message ID: 84
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => issueSubType3ID.ToString(CultureInfo.InvariantCulture),
					async () => await _issueSubType3DataModelBuilder.FetchAsync(issueSubType3 => issueSubType3.IssueSubType3ID == issueSubType3ID),
					queryResult => queryResult == null, // Is Null Criteria
					ApplicationResourceManager.ResourceString.DataModelNotFoundRulesetName, // Validation Rule Set: DataModelNotFoundRulesetName; Message ID: 84
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => issueSubType3ID.ToString(CultureInfo.InvariantCulture),
					"IssueSubType3 for IssueSubType3 ID");

			return await QueryDataModelWithTracingAsync(p);
		}

		/// <summary>
		/// Gets the All IssueSubTypes asynchronously.
		/// </summary>
		/// <returns>QueryResultsContainer&lt;ReadIssueSubType3DTO&gt;.</returns>
		public async Task<ObveRel.Common.QueryResultsContainer<ReadIssueSubType3DTO>> GetAllIssueSubTypes3Async()
		{
			var p = new QueryDataModelParameters<IEnumerable<ReadIssueSubType3DTO>>(_traceSource,
					null,
					ApplicationResourceManager.ResourceString.FetchDataModelRulesetName, // Validation Rule Set Name: FetchDataModelRulesetName; Message ID: 77
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => typeof(IssueSubType3).Name,
					async () => await _issueSubType3DataModelBuilder.QueryAllAsync(query => query.OrderBy(x => x.IssueSubType3ID)),
					queryResult => queryResult == null || !queryResult.Any(), // Is Null Criteria
					ApplicationResourceManager.ResourceString.EmptyListRulesetName, // Validation Rule Set: EmptyListRulesetName; Message ID: 7 
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => typeof(IssueSubType3).Name,
					"All IssueSubTypes3");

			var r = await QueryDataModelWithTracingAsync(p);

			return ObveRel.Common.QueryResultsContainer<ReadIssueSubType3DTO>.CreateForFullResultsQuery(r,
						_filterCommandGetAllIssueSubTypes3Async,
						_sortCommandGetAllIssueTypes3Async);
		}

		#endregion

		#region Explicit Private Methods

		/// <summary>
		/// <para>Releases the unmanaged resources used by the
		/// <see cref="IssueSubType3Operations"/> and optionally releases the managed resources.</para>
		/// </summary>
		/// <param name="disposing">
		/// <para><c>true</c> to release both managed and unmanaged resources; <c>false</c>
		/// to release only unmanaged resources.</para>
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// ReSharper disable once UnusedVariable
			var throwAway = _isDisposed;

			_isDisposed = true;

			base.Dispose(disposing);
		}

		#endregion
	}
}
