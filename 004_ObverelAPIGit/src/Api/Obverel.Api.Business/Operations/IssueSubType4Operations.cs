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
	/// Provides a parameterized means of calling the service life cycle methods of Issue SubType 4 data.
	/// Implements the <see cref="BusinessLayerOperations{IssueSubType4, ReadIssueSubType4DTO}" />
	///  Implements the <see cref="Obverel.BusinessLogic.IIssueSubType4BusinessLayerOperationsAsync" />
	/// </summary>
	/// <seealso cref="BusinessLayerOperations{IssueSubType4, ReadIssueSubType4DTO}" />
	/// <seealso cref="Obverel.BusinessLogic.IIssueSubType4BusinessLayerOperationsAsync" />
	public class IssueSubType4Operations : BusinessLayerOperations<IssueSubType4, ReadIssueSubType4DTO>, IIssueSubType4BusinessLayerOperationsAsync
	{
		#region Private Constants

		private static readonly TraceSource _traceSource = new TraceSource(typeof(IssueSubType4Operations).FullName);
		private static readonly string _filterCommandGetAllIssueSubTypes4Async =
			Utilities.GenerateFilterCommand<ReadIssueSubType4DTO>(d => d.IssueSubType4ID > 0);
		private static readonly string _sortCommandGetAllIssueTypes4Async =
			Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadIssueSubType4DTO>(x => x.IssueSubType4ID), Globals.SortDirection.Ascending);
		#endregion

		#region Private Fields

		private readonly IssueSubType4DataModelBuilder _issueSubType4DataModelBuilder;

		[UsedImplicitly]
		private bool _isDisposed;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="IssueSubType4Operations"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		public IssueSubType4Operations(IBusinessOperationsDependencyContainer<IssueSubType4, ReadIssueSubType4DTO> container) : base(container)
		{
			_issueSubType4DataModelBuilder = container.DataModelBuilder as IssueSubType4DataModelBuilder;
		}

		#endregion

		#region Public Data Access Methods

		/// <summary>
		/// Fetches asynchronously Issue SubType 4 for issue sub type4 identifier.
		/// </summary>
		/// <param name="issueSubType4ID">The issue sub type4 identifier.</param>
		/// <returns>ReadIssueSubType4DTO.</returns>
		public async Task<ReadIssueSubType4DTO> FetchIssueSubType4ForIssueSubType4IDAsync(int issueSubType4ID)
		{
			var p = new QueryDataModelParameters<ReadIssueSubType4DTO>(_traceSource,
					async () => await _issueSubType4DataModelBuilder.ValidateDataModelAsync(new ReadIssueSubType4DTO() { IssueSubType4ID = issueSubType4ID }, Globals.ValidationContext.Read),
					ApplicationResourceManager.ResourceString.DataModelNotFoundRulesetName, // Validation Rule Set: DataModelNotFoundRulesetName; Message ID: 84
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => issueSubType4ID.ToString(CultureInfo.InvariantCulture),
					async () => await _issueSubType4DataModelBuilder.FetchAsync(issueSubType4 => issueSubType4.IssueSubType4ID == issueSubType4ID),
					queryResult => queryResult == null, // Is Null Criteria
					ApplicationResourceManager.ResourceString.DataModelNotFoundRulesetName, // Validation Rule Set: DataModelNotFoundRulesetName; Message ID: 84
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => issueSubType4ID.ToString(CultureInfo.InvariantCulture),
					"IssueSubType4 for IssueSubType4 ID");

			return await QueryDataModelWithTracingAsync(p);
		}

		/// <summary>
		/// Gets the All IssueSubTypes asynchronously.
		/// </summary>
		/// <returns>QueryResultsContainer&lt;ReadIssueSubType4DTO&gt;.</returns>
		public async Task<ObveRel.Common.QueryResultsContainer<ReadIssueSubType4DTO>> GetAllIssueSubTypes4Async()
		{
			var p = new QueryDataModelParameters<IEnumerable<ReadIssueSubType4DTO>>(_traceSource,
					null,
					ApplicationResourceManager.ResourceString.FetchDataModelRulesetName, // Validation Rule Set Name: FetchDataModelRulesetName; Message ID: 77
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => typeof(IssueSubType4).Name,
					async () => await _issueSubType4DataModelBuilder.QueryAllAsync(query => query.OrderBy(x => x.IssueSubType4ID)),
					queryResult => queryResult == null || !queryResult.Any(), // Is Null Criteria
					ApplicationResourceManager.ResourceString.EmptyListRulesetName, // Validation Rule Set: EmptyListRulesetName; Message ID: 7 
					DTOValidationResult.Categories.Cache | DTOValidationResult.Categories.DataAnnotations,
					() => typeof(IssueSubType4).Name,
					"All IssueSubTypes4");

			var r = await QueryDataModelWithTracingAsync(p);

			return ObveRel.Common.QueryResultsContainer<ReadIssueSubType4DTO>.CreateForFullResultsQuery(r,
						_filterCommandGetAllIssueSubTypes4Async,
						_sortCommandGetAllIssueTypes4Async);
		}

		#endregion

		#region Explicit Private Methods

		/// <summary>
		/// <para>Releases the unmanaged resources used by the
		/// <see cref="IssueSubType4Operations"/> and optionally releases the managed resources.</para>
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
