/*
 * Reads and writes the per-issue substatus history. Search builds one SqlKata query over the
 * duration view, joining substatus names and pause rules. It then narrows the query with the
 * caller's filter, pages it, and maps each row through a decoding transform. SaveSubstatusHistory
 * first looks up the issue's latest history row and, if there is one, runs the update stored
 * procedure on it. It then inserts the new row and returns the scalar the insert produces.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Issues.History
{
    public class IssueSubstatusHistoryRepository : DapperRepository, IIssueSubstatusHistoryRepository
    {

        public IssueSubstatusHistoryRepository(IDbConnection connection, ILogger<IssueSubstatusHistoryRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Order matters: filters are applied to the base query before paging, so the page and
        /// TotalItems reflect the filtered set.
        /// </summary>
        public async Task<Paged<ViewSubstatusHistory>> Search(IssueSubstatusHistoryRootFilter filter)
        {
            var query = GetBaseQuery()
                .AddAdvancedFilter(filter.Filter, AddFilters)
                .AddPaging(filter);
            SqlResult result = Compile(query);
            // Rows are read as PagedSubstatusHistory so the paging helper can read TotalItems,
            // then each is converted to a plain ViewSubstatusHistory by the decode transform.
            return await _connection.QueryPagedResourceAsync<PagedSubstatusHistory, ViewSubstatusHistory>(result, SubstatusHistoryDecodeTransform);
        }
        /// <summary>
        /// Maps each filter field to its view or joined column, passing filter.IsOr to every call
        /// so that all conditions share the same AND or OR mode.
        /// </summary>
        static private Query AddFilters(Query query, IssueSubstatusHistoryFilter filter)
            => query
                .DefaultIntFilter(filter.Id, "IAH.SubstatHistID", filter.IsOr)
                    .DefaultIntFilter(filter.IssueIid, "IAH.IssueNbr", filter.IsOr)
                .DefaultIntFilter(filter.SubstatusIid, "IAH.SubstatusID", filter.IsOr)
                .DefaultStringFilter(filter.SubstatusName, "S.Substatus", filter.IsOr)
                .DefaultIntFilter(filter.DurationMinutes, "IAH.CalculatedDurationMinutes", filter.IsOr)
                .DefaultFloatFilter(filter.DurationHours, "IAH.CalculatedDurationHours", filter.IsOr)
                .DefaultFloatFilter(filter.DurationDays, "IAH.CalculatedDurationDays", filter.IsOr)
                .NullBooleanFilter(filter.ShouldPause, "SR.SubstatusRulePause", filter.IsOr)
                .DefaultStringFilter(filter.ModifiedById, "IAH.SubstatHistModBy", filter.IsOr)
                .DefaultDateFilter(filter.ModifiedDate, "IAH.SubstatHistModStartDate", filter.IsOr);

        /// <summary>
        /// The SubstatusRules join keeps only rules whose SubstatusConditionId is null, so
        /// ShouldPause comes from those rules and is null when none exist. Distinct collapses rows
        /// that the joins repeat with identical values.
        /// </summary>
        static private Query GetBaseQuery()
            => new Query("vwSubstatusHistoryWithDuration AS IAH")
                .Select([
                    "IAH.SubstatHistID AS Id",
                        "IAH.IssueNbr AS IssueIid",
                        "IAH.SubstatusID AS SubstatusIid",
                        "S.Substatus AS SubstatusName",
                        "IAH.SubstatHistModBy AS ModifiedById",
                        "IAH.SubstatHistModStartDate AS ModifiedDate",
                        "IAH.CalculatedDurationMinutes AS DurationMinutes",
                        "IAH.CalculatedDurationHours AS DurationHours",
                        "IAH.CalculatedDurationDays AS DurationDays",
                        "SR.SubstatusRulePause AS ShouldPause"
                ])
                .Distinct()
                .LeftJoin("SubstatusRules AS SR", join => join.On("IAH.SubstatusID", "SR.SubstatusID").WhereNull("SR.SubstatusConditionId"))
                .LeftJoin("Substatus AS S", "IAH.SubstatusID", "S.SubstatusID");

        /// <summary>
        /// Only the two text columns, SubstatusName and ModifiedById, go through LegacyEncoding
        /// decoding; ids, durations, flags and dates are copied as they are.
        /// </summary>
        private static ViewSubstatusHistory? SubstatusHistoryDecodeTransform(PagedSubstatusHistory encodedSubstatusHistory)
        {
            // A row whose Id is 0 yields null instead of a view object.
            if (encodedSubstatusHistory.Id == 0)
            {
                return null;
            }
            return new ViewSubstatusHistory
            {
                Id = encodedSubstatusHistory.Id,
                IssueIid = encodedSubstatusHistory.IssueIid,
                SubstatusIid = encodedSubstatusHistory.SubstatusIid,
                SubstatusName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedSubstatusHistory.SubstatusName),
                DurationMinutes = encodedSubstatusHistory.DurationMinutes,
                DurationHours = encodedSubstatusHistory.DurationHours,
                DurationDays = encodedSubstatusHistory.DurationDays,
                ShouldPause = encodedSubstatusHistory.ShouldPause,
                ModifiedById = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedSubstatusHistory.ModifiedById),
                ModifiedDate = encodedSubstatusHistory.ModifiedDate
            };

        }

        /// <summary>
        /// Returns the scalar produced by the insert, which is requested with the returnId flag of
        /// AsInsert.
        /// </summary>
        public async Task<int> SaveSubstatusHistory(SubstatusHistory newHistory, string initiatingUserId)
        {
            // Takes the issue's newest history row by highest SubstatHistID, so that the previous
            // entry is handled before the new one is added.
            var query = new Query("IssuesSubstatusHistory as ish")
                .Select(["ish.SubstatHistID AS Id", "ish.SubstatusID AS SubstatusIid"])
                .Where("ish.IssueNbr", newHistory.IssueIid)
                .OrderByDesc(["ish.SubstatHistID"])
                .Limit(1);
            SqlResult result = Compile(query);
            var lastHistory = await _connection.QueryFirstOrDefaultAsync<ViewSubstatusHistory>(result.Sql, result.NamedBindings);
            // When the issue has no history yet, lastHistory is null, the comparison is false, and
            // only the insert runs.
            if (lastHistory?.Id != null)
            {
                DynamicParameters updateParameters = new DynamicParameters();
                updateParameters.Add("@IssueNbr", newHistory.IssueIid, DbType.Int32, ParameterDirection.Input);
                // The procedure receives the previous row's SubstatusID, not the new one.
                updateParameters.Add("@SubstatusID", lastHistory.SubstatusIid, DbType.Int32, ParameterDirection.Input);
                _ = await _connection.ExecuteAsync("sp_SubstatusHistory_Upd", updateParameters, null, null, CommandType.StoredProcedure);
            }

            // insert
            query = new Query("IssuesSubstatusHistory")
                .AsInsert(new
                {
                    IssueNbr = newHistory.IssueIid,
                    SubstatusID = newHistory.SubstatusIid ?? 0,
                    SubstatHistModBy = newHistory.ModifiedById ?? initiatingUserId,
                    SubstatHistModStartDate = newHistory.ModifiedStartDate ?? DateTime.Now
                }, true);
            result = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
        }

        /// <summary>
        /// Adds the TotalItems column that the paged query returns alongside each row.
        /// </summary>
        private class PagedSubstatusHistory : ViewSubstatusHistory, IPagedSql
        {
            public int TotalItems { get; set; }
        }

    }
}
