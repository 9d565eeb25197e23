/*
 * Reads and writes issue assignment history rows through Dapper, with queries built as SqlKata
 * objects and compiled by the base repository. A search starts from a base select over the history
 * table. It then adds the caller's advanced filter and paging, runs the result as a paged query
 * and decodes the stored text of each row into a view model. Saving builds one insert, fills in
 * defaults for missing assignment details and returns the new row's key.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Issues.History;

public class IssueAssignmentHistoryRepository(
    IDbConnection connection,
    ILogger<IssueAssignmentHistoryRepository> logger) : DapperRepository(connection, logger), IIssueAssignmentHistoryRepository
{
    /// <summary>
    /// Filters are added before paging, so the page is cut from the filtered rows, and the decode
    /// transform below is passed in to turn the row type into the view.
    /// </summary>
    public async Task<Paged<ViewAssignmentHistory?>> Search(IssueAssignmentHistoryRootFilter filter)
        => await _connection.QueryPagedResourceAsync<PagedAssignmentHistory, ViewAssignmentHistory>(
            Compile(GetBaseQuery()
                .AddAdvancedFilter(filter.Filter, AddFilters)
                .AddPaging(filter)),
            AssignmentHistoryDecodeTransform);
    
    /// <summary>
    /// Every criterion uses the same IsOr flag, so one filter node is either all AND or all OR, and
    /// each column name must use the IAH alias set in the base query.
    /// </summary>
    private static Query AddFilters(Query query, IssueAssignmentHistoryFilter filter)
        => query
            .DefaultIntFilter(filter.Id, "IAH.IssueAssignmentID", filter.IsOr)
            .DefaultIntFilter(filter.IssueIid, "IAH.IssueNbr", filter.IsOr)
            .DefaultStringFilter(filter.AssignedToId, "IAH.AssignedTo", filter.IsOr)
            .DefaultDateFilter(filter.AssignedDate, "IAH.AssignedDate", filter.IsOr)
            .DefaultStringFilter(filter.AssignedById, "IAH.AssignedBy", filter.IsOr)
            .DefaultStringFilter(filter.AutoAssignType, "IAH.AutoAssignType", filter.IsOr);

    /// <summary>
    /// Each column is aliased to the matching ViewAssignmentHistory property name so Dapper can map
    /// result columns to the row type by name.
    /// </summary>
    private static Query GetBaseQuery()
        => new Query("IssueAssignmentHistory AS IAH")
            .Select(
                "IAH.IssueAssignmentID AS Id",
                "IAH.IssueNbr AS IssueIid",
                "IAH.AssignedTo AS AssignedToId",
                "IAH.AssignedDate AS AssignedDate",
                "IAH.AssignedBy AS AssignedById",
                "IAH.AutoAssignType AS AutoAssignType");
    
    /// <summary>
    /// A null row, or one whose Id is null or 0, yields null. The three text columns are
    /// HTML-decoded with the legacy encoder, while Id, IssueIid and AssignedDate are copied
    /// unchanged.
    /// </summary>
    private static ViewAssignmentHistory? AssignmentHistoryDecodeTransform(PagedAssignmentHistory? encodedAssignmentHistory)
        => encodedAssignmentHistory?.Id is null or 0
            ? null
            : new ViewAssignmentHistory
            {
                Id = encodedAssignmentHistory.Id,
                IssueIid = encodedAssignmentHistory.IssueIid,
                AssignedToId = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAssignmentHistory.AssignedToId),
                AssignedDate = encodedAssignmentHistory.AssignedDate,
                AssignedById = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAssignmentHistory.AssignedById),
                AutoAssignType = HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAssignmentHistory.AutoAssignType)
            };

    /// <summary>
    /// Row type for the paged query: the view shape plus TotalItems so it satisfies IPagedSql, kept
    /// private because callers receive only the decoded view.
    /// </summary>
    private class PagedAssignmentHistory : ViewAssignmentHistory, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    public async Task<int> SaveAssignmentHistory(CreateAssignmentHistory history, string initiatingUserId)
    {
        // Missing values fall back: AssignedDate to local DateTime.Now, AssignedBy to the
        // initiating user and AutoAssignType to an empty string. returnId makes SqlKata return the
        // generated key.
        var query = new Query("IssueAssignmentHistory")
            .AsInsert(new 
            {
                IssueNbr = history.IssueIid,
                AssignedTo = history.AssignedToId,
                AssignedDate = history.AssignedDate ?? DateTime.Now,
                AssignedBy = history.AssignedById ?? initiatingUserId,
                AutoAssignType = history.AutoAssignType ?? string.Empty,
            }, returnId: true);
        
        var compiled = Compile(query);
        
        // The scalar result is the generated key, read as an int and returned.
        return await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);

    }
}
