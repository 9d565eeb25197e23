/*
 * Runs paged searches over issue audit history. Search builds a SqlKata query from GetBaseQuery,
 * lets AddAdvancedFilter apply the caller's filter tree through AddFilters, adds paging, compiles
 * it, and hands the SQL to QueryPagedResourceAsync with AuditHistoryDecodeTransform as the mapper
 * for each row. Rows are read into the private PagedAuditHistory shape, whose extra columns carry
 * the total count and the joined user data, and are decoded into ViewAuditHistory objects. The
 * column aliases in GetBaseQuery must match the property names of PagedAuditHistory, and the IAH
 * table alias must match the column strings used in AddFilters.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.History
{
    /// <summary>
    /// Repository for retrieving issue audit history from the database.
    /// </summary>
    public class IssueAuditHistoryRepository : DapperRepository, IIssueAuditHistoryRepository
    {
        public IssueAuditHistoryRepository(IDbConnection connection, ILogger<IssueAuditHistoryRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Builds, filters and pages the query in one chain, compiles it once into SQL and
        /// bindings, then executes it and maps each row through AuditHistoryDecodeTransform.
        /// </summary>
        public async Task<Paged<ViewAuditHistory>> Search(
            AdvancedAuditHistoryRootFilter filter)
        {
            var sqlResult = Compile(
                GetBaseQuery()
                .AddAdvancedFilter(
                    filter.Filter,
                    AddFilters)
                .AddPaging(
                    filter));

            return await _connection.QueryPagedResourceAsync<PagedAuditHistory, ViewAuditHistory>(
                sqlResult,
                AuditHistoryDecodeTransform);
        }

        /// <summary>
        /// HTML-decodes every text column with the same legacy encoder, while Id, IssueIid,
        /// ModifiedDate and ModifiedByUserIid are copied unchanged.
        /// </summary>
        private static ViewAuditHistory? AuditHistoryDecodeTransform(PagedAuditHistory encodedAuditHistory)
        {
            // A row whose Id is 0 produces null rather than a view object.
            if (encodedAuditHistory.Id == 0)
            {
                return null;
            }

            // ModifiedByUser is assembled from three columns: the decoded raw ModifiedBy value as
            // Id, plus the joined user's number and decoded display name.
            return new ViewAuditHistory
            {
                Id = encodedAuditHistory.Id,
                IssueIid = encodedAuditHistory.IssueIid,
                Type = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAuditHistory.Type),
                OldValue = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAuditHistory.OldValue),
                NewValue = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAuditHistory.NewValue),
                ModifiedDate = encodedAuditHistory.ModifiedDate,
                ModifiedByUser = new ReferencedEntityStringId
                {
                    Iid = encodedAuditHistory.ModifiedByUserIid,
                    Id = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAuditHistory.ModifiedBy),
                    Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedAuditHistory.ModifiedByUserName)
                }
            };
        }

        /// <summary>
        /// Because of the left join, each audit row is kept even when ModifiedBy matches no UserID
        /// in Users, and ModifiedByUserName is then null for that row. Each alias equals a property
        /// name of PagedAuditHistory, so Dapper can map the columns by name.
        /// </summary>
        private static Query GetBaseQuery()
        {
            return new Query("IssueAuditHistory as IAH")
                .Select(
                "IAH.AuditID as Id",
                "IAH.IssueNbr as IssueIid",
                "IAH.Type as Type",
                "IAH.OldValue as OldValue",
                "IAH.NewValue as NewValue",
                "IAH.ModifiedBy as ModifiedBy",
                "IAH.ModifiedDate as ModifiedDate",
                "MBU.UserNbr as ModifiedByUserIid",
                "MBU.DisplayName as ModifiedByUserName"
                )
                .LeftJoin("Users AS MBU", "MBU.UserID", "IAH.ModifiedBy", "=");
        }

        /// <summary>
        /// Each filter property becomes a condition on its IAH column, and every condition uses the
        /// same filter.IsOr flag. ModifiedByUserIid goes through WithModifiedByFilter instead of a
        /// default int filter.
        /// </summary>
        private static Query AddFilters(Query query, AdvancedAuditHistoryFilter filter)
            => query
                // Integer filters
                .DefaultIntFilter(
                    filter.Id,
                    "IAH.AuditID",
                    filter.IsOr)
                .DefaultIntFilter(
                    filter.IssueIid,
                    "IAH.IssueNbr",
                    filter.IsOr)

                // String filters
                .DefaultStringFilter(
                    filter.Type,
                    "IAH.Type",
                    filter.IsOr)

               .DefaultStringFilter(
                    filter.OldValue,
                    "IAH.OldValue",
                    filter.IsOr)

               .DefaultStringFilter(
                    filter.NewValue,
                    "IAH.NewValue",
                    filter.IsOr)

                .DefaultStringFilter(
                    filter.ModifiedBy,
                    "IAH.ModifiedBy",
                    filter.IsOr)

                // Special filters
                .WithModifiedByFilter(
                    filter.ModifiedByUserIid,
                    filter.IsOr);

        /// <summary>
        /// This is the row shape read by the query: the view model plus the TotalItems required by
        /// IPagedSql and the raw user columns that AuditHistoryDecodeTransform folds into
        /// ModifiedByUser.
        /// </summary>
        private class PagedAuditHistory : ViewAuditHistory, IPagedSql
        {
            public int TotalItems { get; set; }
            public string ModifiedBy { get; set; }
            public int ModifiedByUserIid { get; set; }
            public string ModifiedByUserName { get; set; }
        }
    }
}
