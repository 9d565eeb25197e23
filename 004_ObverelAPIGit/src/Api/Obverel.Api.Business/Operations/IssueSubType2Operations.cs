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
	/// Provides a parameterized means of calling the service life cycle methods of Issue SubType 2 data.
	/// Implements the <see cref="BusinessLayerOperations{IssueSubType2, ReadIssueSubType2DTO}" />
	///  Implements the <see cref="Obverel.BusinessLogic.IIssueSubType2BusinessLayerOperationsAsync" />
	/// </summary>
	/// <seealso cref="BusinessLayerOperations{IssueSubType2, ReadIssueSubType2DTO}" />
	/// <seealso cref="Obverel.BusinessLogic.IIssueSubType2BusinessLayerOperationsAsync" />
	public class IssueSubType2Operations : BusinessLayerOperations<IssueSubType2, ReadIssueSubType2DTO>, IIssueSubType2BusinessLayerOperationsAsync
	{
		#region Private Constants

		private static readonly TraceSource _traceSource = new TraceSource(typeof(IssueSubType2Operations).FullName);
		private static readonly string _filterCommandGetAllIssueSubTypes2Async =
			Utilities.GenerateFilterCommand<ReadIssueSubType2DTO>(d => d.IssueSubType2ID > 0);
		private static readonly string _sortCommandGetAllIssueTypes2Async =
			Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadIssueSubType2DTO>(x => x.IssueSubType2ID), Globals.SortDirection.Ascending);
		#endregion

		#region Private Fields

		private readonly IssueSubType2DataModelBuilder _issueSubType2DataModelBuilder;

		[UsedImplicitly]
		private bool _isDisposed;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="IssueSubType2Operations"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		public IssueSubType2Operations(IBusinessOperationsDependencyContainer<IssueSubType2, ReadIssueSubType2DTO> container) : base(container)
		{
			_issueSubType2DataModelBuilder = container.DataModelBuilder as IssueSubType2DataModelBuilder;
		}

		#endregion

		#region Public Data Access Methods

		/// <summary>
		/// Fetches asynchronously Issue SubType 2 for issue sub type2 identifier.
		/// </summary>
		/// <param name="issueSubType2ID">The issue sub type2 identifier.</param>
		/// <returns>ReadIssueSubType2DTO.</returns>
		public async Task<ReadIssueSubType2DTO> FetchIssueSubType2ForIssueSubType2IDAsync(int issueSubType2ID)
		{
			var p = new QueryDataModelParameters<ReadIssueSubType2DTO>(_traceSource,
					async () => await _issueSubType2DataModelBuilder.ValidateDataModelAsync(new ReadIssueSubType2DTO() { IssueSubType2ID = issueSubType2ID }, Globals.ValidationContext.Read),
					ApplicationResourceManager.ResourceString.DataModelNotFoundRulesetName, // Validation Rule Set: DataModelNotFoundRulesetName; Message ID: 84
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => issueSubType2ID.ToString(CultureInfo.InvariantCulture),
					async () => await _issueSubType2DataModelBuilder.FetchAsync(issueSubType2 => issueSubType2.IssueSubType2ID == issueSubType2ID),
					queryResult => queryResult == null, // Is Null Criteria
					ApplicationResourceManager.ResourceString.DataModelNotFoundRulesetName, // Validation Rule Set: DataModelNotFoundRulesetName; Message ID: 84
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => issueSubType2ID.ToString(CultureInfo.InvariantCulture),
					"IssueSubType2 for IssueSubType2 ID");

			return await QueryDataModelWithTracingAsync(p);
		}

		/// <summary>
		/// Gets the All IssueSubTypes asynchronously.
		/// </summary>
		/// <returns>QueryResultsContainer&lt;ReadIssueSubType2DTO&gt;.</returns>
		public async Task<ObveRel.Common.QueryResultsContainer<ReadIssueSubType2DTO>> GetAllIssueSubTypes2Async()
		{
			var p = new QueryDataModelParameters<IEnumerable<ReadIssueSubType2DTO>>(_traceSource,
					null,
					ApplicationResourceManager.ResourceString.FetchDataModelRulesetName, // Validation Rule Set Name: FetchDataModelRulesetName; Message ID: 77
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => typeof(IssueSubType2).Name,
					async () => await _issueSubType2DataModelBuilder.QueryAllAsync(query => query.OrderBy(x => x.IssueSubType2ID)),
					queryResult => queryResult == null || !queryResult.Any(), // Is Null Criteria
					ApplicationResourceManager.ResourceString.EmptyListRulesetName, // Validation Rule Set: EmptyListRulesetName; Message ID: 7 
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => typeof(IssueSubType2).Name,
					"All IssueSubTypes2");

			var r = await QueryDataModelWithTracingAsync(p);

			return ObveRel.Common.QueryResultsContainer<ReadIssueSubType2DTO>.CreateForFullResultsQuery(r,
						_filterCommandGetAllIssueSubTypes2Async,
						_sortCommandGetAllIssueTypes2Async);
		}

		#endregion

		#region Explicit Private Methods

		/// <summary>
		/// <para>Releases the unmanaged resources used by the
		/// <see cref="IssueSubType2Operations"/> and optionally releases the managed resources.</para>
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
