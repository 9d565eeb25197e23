/*
 * Reads and writes the history of an issue's next-action assignments. Search chains GetBaseQuery,
 * AddAdvancedFilter with AddFilters, and AddPaging, then runs the compiled SQL through
 * QueryPagedResourceAsync, mapping each PagedNextActionHistory row through
 * NextActionHistoryDecodeTransform. SaveNextActionHistory inserts one history row, fills missing
 * fields with defaults, and returns the new row's id.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.History
{
	public class IssueNextActionHistoryRepository : DapperRepository, IIssueNextActionHistoryRepository
	{
		public IssueNextActionHistoryRepository(IDbConnection connection, ILogger<IssueNextActionHistoryRepository> logger) : base(connection, logger)
		{
		}

		/// <summary>
		/// Filtering and paging are added to the base query before a single compile, and each
		/// returned row is decoded into a ViewNextActionHistory.
		/// </summary>
		public async Task<Paged<ViewNextActionHistory>> Search(
			IssueNextActionHistoryRootFilter filter)
		{
			var sqlResult = Compile(
				GetBaseQuery()
				.AddAdvancedFilter(
					filter.Filter,
					AddFilters)
				.AddPaging(filter));

			return await _connection.QueryPagedResourceAsync<PagedNextActionHistory, ViewNextActionHistory>(
				sqlResult,
				NextActionHistoryDecodeTransform);
		}

		/// <summary>
		/// The column strings use the IAH alias set in GetBaseQuery, so renaming that alias means
		/// changing every string here; all conditions share filter.IsOr.
		/// </summary>
		private static Query AddFilters(
			Query query,
			IssueNextActionHistoryFilter filter)
			=> query
				.DefaultIntFilter(
					filter.Id,
					"IAH.IssueNextActionID",
					filter.IsOr)
				.DefaultIntFilter(
					filter.IssueIid,
					"IAH.IssueNbr",
					filter.IsOr)
				.DefaultStringFilter(
					filter.AssignedToId,
					"IAH.AssignedTo",
					filter.IsOr)
				.DefaultDateFilter(
					filter.AssignedDate,
					"IAH.AssignedDate",
					filter.IsOr)
				.DefaultStringFilter(
					filter.AssignedById,
					"IAH.AssignedBy",
					filter.IsOr);

		private static Query GetBaseQuery()
		{
			// The aliases match ViewNextActionHistory property names, so Dapper fills
			// PagedNextActionHistory by name. There is no user join here, so AssignedTo and
			// AssignedBy stay raw ids.
			return new Query("IssueNextActionHistory AS IAH")
				.Select(
					"IAH.IssueNextActionID AS Id",
					"IAH.IssueNbr AS IssueIid",
					"IAH.AssignedTo AS AssignedToId",
					"IAH.AssignedDate AS AssignedDate",
					"IAH.AssignedBy AS AssignedById");
		}

		/// <summary>
		/// The two text ids are HTML-decoded with the legacy encoder, and a row whose Id is 0
		/// yields null instead of a view object.
		/// </summary>
		private static ViewNextActionHistory? NextActionHistoryDecodeTransform(
			PagedNextActionHistory encodedNextActionHistory)
		{
			if (encodedNextActionHistory.Id == 0)
			{
				return null;
			}

			return new ViewNextActionHistory
			{
				Id = encodedNextActionHistory.Id,
				IssueIid = encodedNextActionHistory.IssueIid,
				AssignedToId = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedNextActionHistory.AssignedToId),
				AssignedDate = encodedNextActionHistory.AssignedDate,
				AssignedById = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedNextActionHistory.AssignedById)
			};
		}

		/// <summary>
		/// Missing fields are defaulted: AssignedToId becomes an empty string, AssignedDate becomes
		/// the server's local current time, and AssignedById falls back to initiatingUserId. For
		/// example, a history with only IssueIid 42 set and saved by "u1" stores assignedTo "",
		/// assignedBy "u1" and the current time.
		/// </summary>
		public async Task<int> SaveNextActionHistory(
			CreateNextActionHistory history,
			string initiatingUserId)
		{
			var query = new Query("IssueNextActionHistory")
				.AsInsert(
					new
					{
						issueNbr = history.IssueIid,
						assignedTo = history.AssignedToId ?? string.Empty,
						assignedDate = history.AssignedDate ?? DateTime.Now,
						assignedBy = history.AssignedById ?? initiatingUserId
					},
					returnId: true);

			var sqlResult = Compile(query);

			// With returnId set, the compiled insert also selects the generated identity, so
			// ExecuteScalarAsync returns the new row's id as an int.
			return await _connection.ExecuteScalarAsync<int>(
				sqlResult.Sql,
				sqlResult.NamedBindings);
		}

		/// <summary>
		/// Adds the TotalItems required by IPagedSql to the view shape, so one row type carries
		/// both the data and the total count.
		/// </summary>
		private class PagedNextActionHistory : ViewNextActionHistory, IPagedSql
		{
			public int TotalItems { get; set; }
		}
	}
}
