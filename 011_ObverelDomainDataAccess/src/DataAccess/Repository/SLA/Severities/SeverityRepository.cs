/*
 * Stores and reads service-level severity rows in the ServiceLevelSeverities table through Dapper,
 * building most statements with SqlKata and turning them into SQL with the base class's Compile.
 * Name and description are HTML-encoded with one legacy encoder on each write, uniqueness check
 * and search filter, and decoded again when search rows are mapped back, so stored text and
 * compared values share one form. Search chains GetBaseQuery, AddFilters through the
 * advanced-filter extension, and paging, then reads PagedSeverities rows that carry a total count.
 * Delete uses raw SQL so it can hand the removed keys to an audit procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.Severities;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Encoding;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.SLA.Severities
{
    public class SeverityRepository : DapperRepository, ISeverityRepository
    {
        public SeverityRepository(IDbConnection connection, ILogger<SeverityRepository> logger)
            : base(connection, logger)
        {
        }

        public async Task<Paged<ViewSeverity>> Search(SeverityRootFilter filter)
        {

            // Both the Id and Iid sort options map to the Id alias selected in GetBaseQuery, so
            // sorting by either one orders by SeverityID.
            Dictionary<SeveritySortOptions, string> sortMappings = new Dictionary<SeveritySortOptions, string> { { (SeveritySortOptions)SeveritySortOptions.Id, "Id" }, { SeveritySortOptions.Iid, "Id" } };

            // AddFilters receives the base query with its s alias, which is why its column names
            // carry the s. prefix; paging and the sort mapping are added after the filters.
            Query query = GetBaseQuery()
                .AddAdvancedFilter(filter.Filter, AddFilters)
                .AddPaging(filter, sortMappings);

            SqlResult queryResult = Compile(query);

            // Rows are read as PagedSeverities so each can carry TotalItems, then each is passed
            // through SeverityDecodeTransform to produce the decoded ViewSeverity results.
            return await _connection.QueryPagedResourceAsync<PagedSeverities, ViewSeverity>(queryResult, SeverityDecodeTransform);
        }

        public async Task<int> Create(CreateSeverity severity, string initiatingUserId)
        {
            // Name and description are encoded before insert so they match the encoded values that
            // IsUnique and the search filters compare against; DateTime.Now records server local
            // time. returnId: true makes the compiled statement yield the new key, which
            // ExecuteScalarAsync reads back as the result.
            Query query = new Query("ServiceLevelSeverities")
                .AsInsert(
                    new
                    {
                        Severity = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(severity.Name),
                        severity.DisplayOrder,
                        SeverityDescription = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(severity.Description),
                        CreatedBy = initiatingUserId,
                        CreatedDate = DateTime.Now
                    }, returnId: true
                    );

            SqlResult compiledSql = Compile(query);

            int id = await _connection.ExecuteScalarAsync<int>(compiledSql.Sql, compiledSql.NamedBindings);

            return id;
        }

        public async Task Update(UpdateSeverity updateSeverity, string initiatingUserId)
        {
            // Writes the same encoded form as Create and stamps ModifiedBy and ModifiedDate;
            // CreatedBy and CreatedDate are left as they were.
            Query query = new Query("ServiceLevelSeverities")
                .AsUpdate(
                    new
                    {
                        Severity = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(updateSeverity.Name),
                        SeverityDescription = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(updateSeverity.Description),
                        updateSeverity.DisplayOrder,
                        ModifiedBy = initiatingUserId,
                        ModifiedDate = DateTime.Now
                    }
                )
                .Where("SeverityID", updateSeverity.Id);

            SqlResult compiledSql = Compile(query);

            // The affected-row count is discarded, so an Id with no matching row completes without
            // error.
            await _connection.ExecuteAsync(compiledSql.Sql, compiledSql.NamedBindings);
        }

        public async Task Delete(int id, string initiatingUserId)
        {
            // The batch deletes the row, captures its key through OUTPUT into a table variable of
            // the audit row-key type, then passes those keys with the initiating user to the audit
            // procedure. Both steps must stay in one batch because the table variable exists only
            // within it; an id with no row leaves the variable empty.
            string sql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [ServiceLevelSeverities]
                OUTPUT 'ServiceLevelSeverities' AS ChangedTable, [DELETED].[SeverityID] AS RowKey INTO @rowKeysDeleted
                WHERE [ServiceLevelSeverities].[SeverityID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

            // Dapper binds @id and @initiatingUserId from the anonymous object's property names,
            // so those names must match the SQL parameters.
            await _connection.ExecuteAsync(sql, new { id, initiatingUserId });
        }

        public async Task<bool> DoAllExist(List<int> severityIds)
        {
            // A null or empty list returns false without querying.
            if (severityIds == null || severityIds.Count == 0)
            {
                return false;
            }

            Query query = new Query("ServiceLevelSeverities")
                .AsCount()
                .WhereIn("SeverityID", severityIds);

            SqlResult compiledSql = Compile(query);

            int count = await _connection.ExecuteScalarAsync<int>(compiledSql.Sql, compiledSql.NamedBindings);

            // Compares the number of matching rows with the list length: for ids 1, 2, 3 where
            // only 1 and 3 exist, count is 2 and the result is false. A repeated id such as 5, 5
            // matches one row, so count 1 differs from length 2 and the result is also false.
            return count == severityIds.Count;
        }

        public async Task<bool> IsUnique(string name)
        {
            // Encodes the name as Create does so the comparison is against the stored form; any
            // existing row with that name makes it non-unique.
            Query query = new Query("ServiceLevelSeverities")
                .AsCount()
                .Where("Severity", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name));

            SqlResult compiledSql = Compile(query);

            int count = await _connection.ExecuteScalarAsync<int>(compiledSql.Sql, compiledSql.NamedBindings);

            return count == 0;
        }

        public async Task<bool> IsUnique(int id, string name)
        {
            // Excludes the row with the given id so a severity being updated does not clash with
            // its own current name.
            Query query = new Query("ServiceLevelSeverities")
                .AsCount()
                .Where("Severity", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name))
                .WhereNot("SeverityID", id);

            SqlResult compiledSql = Compile(query);

            int count = await _connection.ExecuteScalarAsync<int>(compiledSql.Sql, compiledSql.NamedBindings);

            return count == 0;
        }

        private static ViewSeverity SeverityDecodeTransform(PagedSeverities encodedSeverity)
        {
            // A row whose Id is 0 is mapped to null instead of a severity.
            if (encodedSeverity.Id == 0)
            {
                return null;
            }

            // Name and Description are decoded to reverse the write-time encoding; every other
            // field is copied as read.
            return new ViewSeverity
            {
                Id = encodedSeverity.Id,
                Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedSeverity.Name),
                Description = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedSeverity.Description),
                DisplayOrder = encodedSeverity.DisplayOrder,
                CreatedBy = encodedSeverity.CreatedBy,
                CreatedByUserIid = encodedSeverity.CreatedByUserIid,
                CreatedDate = encodedSeverity.CreatedDate,
                ModifiedBy = encodedSeverity.ModifiedBy,
                ModifiedByUserIid = encodedSeverity.ModifiedByUserIid,
                ModifiedDate = encodedSeverity.ModifiedDate
            };
        }

        private static Query GetBaseQuery()
        {
            // Columns are aliased to the ViewSeverity property names so Dapper can map each row by
            // name; the two user-number helpers add CreatedByUserIid and ModifiedByUserIid for the
            // CreatedBy and ModifiedBy ids.
            return new Query("ServiceLevelSeverities AS s")
                .Select("s.{SeverityID AS Id, Severity AS Name, SeverityDescription AS Description, DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
                .WithCreatedByUserNumber("s.CreatedBy", "CreatedByUserIid")
                .WithModifiedByUserNumber("s.ModifiedBy", "ModifiedByUserIid");
        }

        private static Query AddFilters(Query query, SeverityFilter filter)
        {
            // Id and Iid both filter SeverityID. String filter values pass through the same
            // encoder as stored text so comparisons match, and every filter receives filter.IsOr
            // to choose how it combines with the others.
            return query
                .DefaultIntFilter(filter.Id, "s.SeverityID", filter.IsOr)
                .DefaultIntFilter(filter.Iid, "s.SeverityID", filter.IsOr)
                .DefaultStringFilter(filter.Name, "s.Severity", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
                .DefaultStringFilter(filter.Description, "s.SeverityDescription", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
                .DefaultFloatFilter(filter.DisplayOrder, "s.DisplayOrder", filter.IsOr)
                .DefaultDateFilter(filter.CreatedDate, "s.CreatedDate", filter.IsOr)
                .DefaultDateFilter(filter.ModifiedDate, "s.ModifiedDate", filter.IsOr)
                .WithCreatedByFilter(filter.CreatedByUserIid, filter.IsOr)
                .WithModifiedByFilter(filter.ModifiedByUserIid, filter.IsOr);
        }

        /// <summary>
        /// Extends ViewSeverity with TotalItems so the paged query can return the overall match
        /// count alongside each row; it serves only as the intermediate row type for Search.
        /// </summary>
        private class PagedSeverities : ViewSeverity, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
