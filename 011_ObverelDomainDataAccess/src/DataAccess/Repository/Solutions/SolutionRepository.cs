/*
 * Stores and reads solution rows in the Solutions table through Dapper, mostly with SqlKata
 * queries compiled by the base class. Name and description are encoded with the legacy
 * doubled-apostrophe HTML encoder on write and in search filters, and decoded when search rows are
 * mapped back. Name is held in the SolutionDesc column and Description in the Solution column, and
 * the insert, update, select and filter code all keep that pairing. Search builds on GetBaseQuery,
 * applies AddFilters through the advanced-filter extension, adds paging, and maps PagedSolutions
 * rows through SolutionDecodeTransform; Delete uses raw SQL to feed removed keys to an audit
 * procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Solutions.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Solutions;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Encoding;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Solutions
{
    public class SolutionRepository : DapperRepository, ISolutionRepository
    {
        public SolutionRepository(IDbConnection connection, ILogger<SolutionRepository> logger)
            : base(connection, logger)
        {
        }

        public async Task<Paged<ViewSolution>> Search(SolutionRootFilter filter)
        {

            // Only the Id sort option is mapped, to the Id alias selected in GetBaseQuery.
            Dictionary<SolutionSortOptions, string> sortMappings = new Dictionary<SolutionSortOptions, string> { { (SolutionSortOptions)SolutionSortOptions.Id, "Id" } };

            Query query = GetBaseQuery()
                .AddAdvancedFilter(filter.Filter, AddFilters)
                .AddPaging(filter, sortMappings);

            SqlResult queryResult = Compile(query);

            return await _connection.QueryPagedResourceAsync<PagedSolutions, ViewSolution>(queryResult, SolutionDecodeTransform);
        }

        public async Task<int> Create(SolutionBase solution, string initiatingUserId)
        {
            // Name goes to SolutionDesc and Description to Solution, both encoded so stored text
            // matches the encoded values the search filters use; returnId: true lets
            // ExecuteScalarAsync return the new SolutionID.
            Query query = new Query("Solutions")
                .AsInsert(
                    new
                    {
                        SolutionDesc = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(solution.Name),
                        Solution = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(solution.Description),
                        DisplayOrder = solution.DisplayOrder,
                        CreatedBy = initiatingUserId,
                        CreatedDate = DateTime.Now
                    }, returnId: true
                    );

            SqlResult compiledSql = Compile(query);

            int id = await _connection.ExecuteScalarAsync<int>(compiledSql.Sql, compiledSql.NamedBindings);

            return id;
        }

        public async Task Update(UpdateSolution solution, string initiatingUserId)
        {
            // Keeps the same column pairing and encoding as Create and sets only the modified
            // audit fields; the affected-row count from ExecuteAsync is ignored, so an unknown Id
            // completes without error.
            Query query = new Query("Solutions")
                .AsUpdate(
                    new
                    {
                        SolutionDesc = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(solution.Name),
                        Solution = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(solution.Description),
                        solution.DisplayOrder,
                        ModifiedBy = initiatingUserId,
                        ModifiedDate = DateTime.Now
                    }
                )
                .Where("SolutionID", solution.Id);

            SqlResult compiledSql = Compile(query);

            await _connection.ExecuteAsync(compiledSql.Sql, compiledSql.NamedBindings);
        }

        public async Task Delete(int id, string initiatingUserId)
        {
            // As in SeverityRepository.Delete, OUTPUT captures the removed SolutionID into a table
            // variable, which the audit procedure then reads together with the initiating user,
            // all within this one batch.
            string sql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [Solutions]
                OUTPUT 'Solutions' AS ChangedTable, [DELETED].[SolutionID] AS RowKey INTO @rowKeysDeleted
                WHERE [Solutions].[SolutionID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

            await _connection.ExecuteAsync(sql, new { id, initiatingUserId });
        }

        private static ViewSolution SolutionDecodeTransform(PagedSolutions encodedSolution)
        {
            // A row whose Id is 0 becomes null rather than a solution.
            if (encodedSolution.Id == 0)
            {
                return null;
            }

            // Decoding reverses the write-time encoding of Name and Description; the other fields
            // are copied as read.
            return new ViewSolution
            {
                Id = encodedSolution.Id,
                Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedSolution.Name),
                Description = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedSolution.Description),
                DisplayOrder = encodedSolution.DisplayOrder,
                CreatedBy = encodedSolution.CreatedBy,
                CreatedByUserIid = encodedSolution.CreatedByUserIid,
                CreatedDate = encodedSolution.CreatedDate,
                ModifiedBy = encodedSolution.ModifiedBy,
                ModifiedByUserIid = encodedSolution.ModifiedByUserIid,
                ModifiedDate = encodedSolution.ModifiedDate
            };
        }

        private static Query GetBaseQuery()
        {
            // Left joins to Users on UserID supply the creator's and modifier's UserNbr as the Iid
            // columns; being left joins, they keep solutions whose CreatedBy or ModifiedBy has no
            // Users row, with a null Iid. AddFilters refers to the CBU and MBU aliases, so they
            // must stay in step with this query.
            return new Query("Solutions AS s")
                .Select("s.{SolutionID AS Id, SolutionDesc AS Name, Solution AS Description,  DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
                .LeftJoin("Users AS CBU", "CBU.UserID", "s.CreatedBy")
                    .Select("CBU.UserNbr as CreatedByUserIid")
                .LeftJoin("Users AS MBU", "MBU.UserID", "s.ModifiedBy")
                    .Select("MBU.UserNbr as ModifiedByUserIid");
        }
        
        private static Query AddFilters(Query query, SolutionFilter filter)
        {
            // Id and Iid both filter SolutionID; name and description values are encoded to match
            // stored text, while CreatedBy and ModifiedBy compare the raw user id columns. The Iid
            // filters rely on the join aliases from GetBaseQuery.
            return query
                .DefaultIntFilter(filter.Id, "s.SolutionID", filter.IsOr)
                .DefaultIntFilter(filter.Iid, "s.SolutionID", filter.IsOr)
                .DefaultStringFilter(filter.Name, "s.SolutionDesc", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultStringFilter(filter.Description, "s.Solution", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
                .DefaultFloatFilter(filter.DisplayOrder, "s.DisplayOrder", filter.IsOr)
                .DefaultStringFilter(filter.CreatedBy, "s.CreatedBy", filter.IsOr)
                .DefaultDateFilter(filter.CreatedDate, "s.CreatedDate", filter.IsOr)
                .DefaultStringFilter(filter.ModifiedBy, "s.ModifiedBy", filter.IsOr)
                .DefaultDateFilter(filter.ModifiedDate, "s.ModifiedDate", filter.IsOr)
                .DefaultIntFilter(filter.CreatedByUserIid, "CBU.UserNbr", filter.IsOr)
                .DefaultIntFilter(filter.ModifiedByUserIid, "MBU.UserNbr", filter.IsOr);
        }

        /// <summary>
        /// Adds TotalItems so the paged query can return the overall match count with each row
        /// before it is mapped to ViewSolution.
        /// </summary>
        private class PagedSolutions : ViewSolution, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
