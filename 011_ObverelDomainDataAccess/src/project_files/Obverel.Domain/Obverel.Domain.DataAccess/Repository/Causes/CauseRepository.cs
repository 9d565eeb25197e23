/*
 * Reads and writes the Causes table through Dapper, building most SQL with SqlKata queries that
 * the inherited Compile turns into SQL text and named bindings before they run on the shared
 * connection. Cause names are stored encoded with LegacyEncoding.StringAsDoubledApostropheHtml.
 * Every insert, update and name comparison encodes its input, and search rows are decoded back in
 * CauseDecodeTransform. Search builds its filtered query with GetBaseQueryWithFilters, adds paging
 * and sorting, and reads rows into PagedQueriedCause before mapping them. Delete uses hand-written
 * SQL so the deleted keys can reach an audit stored procedure in the same batch.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Causes;
using Obverel.Domain.DataAccess.Repository.Causes.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Causes;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Causes
{
    public class CauseRepository : DapperRepository, ICauseRepository
    {
        public CauseRepository(IDbConnection connection, ILogger<CauseRepository> logger)
            : base(connection, logger)
        {
        }

        public async Task<Paged<ViewCause>> Search(CauseFilter filter)
        {
            // Maps each sort option to a column alias or to raw SQL. Id and Iid both sort by the
            // Id alias. ModifiedDateOrCreatedDate is raw SQL, so a row whose ModifiedDate is null
            // sorts by its CreatedDate.
            var sortMappings = new Dictionary<CauseSortOptions, SortMapping>
            {
                { CauseSortOptions.Id, new SortMapping { SortValue = "Id", IsRaw = false } },
                { CauseSortOptions.Iid, new SortMapping { SortValue = "Id", IsRaw = false } },
                { CauseSortOptions.ModifiedDateOrCreatedDate, new SortMapping { SortValue = "CASE WHEN [ModifiedDate] IS NULL THEN [CreatedDate] ELSE [ModifiedDate] END", IsRaw = true } },
            };

            var query = GetBaseQueryWithFilters(filter)
                .AddPaging(filter, sortMappings);

            var compiledResult = Compile(query);
            // Each row passes through CauseDecodeTransform, so callers get decoded names rather
            // than the stored encoded form.
            return await _connection.QueryPagedResourceAsync<PagedQueriedCause, ViewCause>(compiledResult, CauseDecodeTransform);
        }

        public async Task<int> Create(CreateCause cause, string initiatingUserId)
        {
            // The second AsInsert argument asks SqlKata to return the inserted id, which
            // ExecuteScalarAsync reads as the new CauseID.
            var query = new Query("Causes")
                .AsInsert(new
                {
                    Cause = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(cause.Name),
                    cause.DisplayOrder,
                    CreatedBy = initiatingUserId,
                    CreatedDate = System.DateTime.Now,
                },
                true);

            var compiledResult = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings);
        }

        public async Task Update(UpdateCause cause, string initiatingUserId)
        {
            // This matches by CauseID only. If no row matches, nothing changes and no error is
            // raised.
            var query = new Query("Causes")
                .AsUpdate(new
                {
                    Cause = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(cause.Name),
                    cause.DisplayOrder,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = System.DateTime.Now
                })
                .Where("CauseID", cause.Id);

            var compiledResult = Compile(query);
            await _connection.ExecuteAsync(compiledResult.Sql, compiledResult.NamedBindings);
        }

        public async Task Delete(int id, string initiatingUserId)
        {
            // poor peoples transaction to make sure we update the foreign table first
            // or get the generated @rowKeysDeleted right, now matter how it's done.
            var sql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [Causes]
                OUTPUT 'Causes' AS ChangedTable, [DELETED].[CauseID] AS RowKey INTO @rowKeysDeleted
                WHERE [Causes].[CauseID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

            await _connection.ExecuteAsync(sql, new { id, initiatingUserId });
        }

        public async Task<bool> DoAllExist(List<int> ids)
        {
            var query = new Query("Causes")
                .AsCount()
                .WhereIn("CauseID", ids);

            var compiledResult = Compile(query);
            // The matched row count is compared with the list length, so duplicate ids give false
            // even when every id exists. For example, [3, 3] matches 1 row against a count of 2.
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings) == ids.Count;
        }

        public async Task<bool> IsUnique(string name)
        {
            // The name is encoded before comparison because stored names are encoded. The result
            // is true when no row holds it.
            var query = new Query("Causes")
                .AsCount()
                .Where("Cause", LegacyEncoding.StringAsDoubledApostropheHtml.Encode(name));

            var compiledResult = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings) == 0;
        }

        public async Task<bool> IsUnique(int id, string name)
        {
            // The row with the given id is excluded, so a cause being updated can keep its own
            // name.
            var query = new Query("Causes")
                .AsCount()
                .Where("Cause", LegacyEncoding.StringAsDoubledApostropheHtml.Encode(name))
                .WhereNot("CauseID", id);

            var compiledResult = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings) == 0;
        }

        private ViewCause CauseDecodeTransform(PagedQueriedCause pagedQueriedCause)
        {
            // Rows with a zero Id are treated as absent and mapped to null.
            if (pagedQueriedCause == null || pagedQueriedCause.Id == 0)
                return null;

            return new ViewCause
            {
                Id = pagedQueriedCause.Id,
                Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedQueriedCause.Name),
                DisplayOrder = pagedQueriedCause.DisplayOrder,
                CreatedDate = pagedQueriedCause.CreatedDate,
                ModifiedDate = pagedQueriedCause.ModifiedDate,
                CreatedBy = pagedQueriedCause.CreatedBy,
                CreatedByUserIid = pagedQueriedCause.CreatedByUserIid,
                ModifiedBy = pagedQueriedCause.ModifiedBy,
                ModifiedByUserIid = pagedQueriedCause.ModifiedByUserIid,
            };
        }

        private Query GetBaseQueryWithFilters(CauseFilter filter)
        {
            // The column aliases match the property names Dapper binds on QueriedCause. The name
            // filter uses the same encoder as storage, so search text compares against the stored
            // form.
            return new Query("Causes AS c")
                .Select("c.{CauseID AS Id, Cause AS Name, DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
                .WithCreatedByUserNumber("c.CreatedBy", "CreatedByUserIid")
                .WithModifiedByUserNumber("c.ModifiedBy", "ModifiedByUserIid")
                .DefaultIntFilter(filter.Id, "c.CauseID", false)
                .DefaultStringFilter(filter.Name, "c.Cause", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, false)
                .DefaultFloatFilter(filter.DisplayOrder, "c.DisplayOrder", false)
                .DefaultDateFilter(filter.CreatedDate, "c.CreatedDate", false)
                .DefaultDateFilter(filter.ModifiedDate, "c.ModifiedDate", false)
                .WithCreatedByFilter(filter.CreatedByUserIid, false)
                .WithModifiedByFilter(filter.ModifiedByUserIid, false);
        }

        /// <summary>
        /// Adds the TotalItems member that IPagedSql requires to the queried row shape.
        /// </summary>
        internal class PagedQueriedCause : QueriedCause, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
