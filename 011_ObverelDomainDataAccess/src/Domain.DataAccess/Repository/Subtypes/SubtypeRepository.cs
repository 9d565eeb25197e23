/*
 * Stores and queries a four-level hierarchy of subtypes kept in one table per level: the first
 * level points at an issue type, and each deeper level points at a row one level up through a
 * parent column. The Build* helpers turn a SubtypeLevel into table and column names. The public
 * methods build SqlKata queries from those names, compile them through the base class and run them
 * with Dapper on the shared connection. Names are HTML-encoded before they are written or
 * compared, and decoded on read in SubTypeDecodeTransform. Delete walks down the levels
 * breadth-first through Search, deleting each row and logging the initiating user to the audit
 * history.
 */
using System.Data;
using Dapper;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Subtypes;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Subtypes
{
    /// <summary>
    /// Repository for every subtype level. The level passed in, or carried on the model, picks
    /// which table each query touches.
    /// </summary>
    public class SubtypeRepository : DapperRepository, ISubtypeRepository
    {
        public SubtypeRepository(IDbConnection connection, ILogger<SubtypeRepository> logger) : base(connection,
            logger)
        {
        }

        /// <summary>
        /// Inserts one subtype into its level's table and returns the new row's id. Passing true to
        /// AsInsert asks SqlKata to append the identity lookup, which ExecuteScalarAsync reads
        /// back.
        /// </summary>
        public async Task<int> Create(CreateSubType subtypeBase, string initiatingUserId)
        {
            var query = new Query(BuildTableName(subtypeBase.Level)).AsInsert(
                BuildSubTypeCreateObject(subtypeBase, initiatingUserId),
                true);
            var queryResult = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(queryResult.Sql,
                (Dictionary<string, object>)queryResult.NamedBindings);
        }

        public async Task<Paged<ViewSubtype>> Search(SubtypeRootFilter filter, SubtypeLevel level)
        {
            // Only Id is mapped as a sort column, so the paging step can resolve no other
            // SubtypeSortOptions value here.
            var sortLookUp = new Dictionary<SubtypeSortOptions, string>
            {
                { SubtypeSortOptions.Id, "Id" }
            };

            // Filters from the request are applied through a closure that holds the level, so each
            // filter field is matched against that level's column names.
            var query = GetBaseQuery(level)
                .AddAdvancedFilter(filter.Filter, GetVisibilityFilterFunc(level))
                .AddPaging(filter, sortLookUp);

            var queryResult = Compile(query);
            return await _connection.QueryPagedResourceAsync<PagedSubtypes, ViewSubtype>(queryResult,
                SubTypeDecodeTransform);
        }

        public async Task Update(UpdateSubtype subtype, string initiatingUserId)
        {
            // The row is found by the level's id column and subtype.Id. All mutable columns are
            // overwritten with the values built for that level.
            var (sql, namedBindings) = Compile(new Query(BuildTableName(subtype.Level))
                .Where(BuildID(subtype.Level), subtype.Id)
                .AsUpdate(BuildSubTypeUpdateObject(subtype, initiatingUserId)));

            await _connection.ExecuteAsync(sql, namedBindings);
        }

        /// <summary>
        /// Deletes a subtype and all its descendants. Uses a queue, so rows are removed one level
        /// at a time (breadth-first). Each row's children are found before the row itself is
        /// deleted. They are found by searching the next level for a matching parent id. This
        /// relies on Search setting Level on each result.
        /// </summary>
        public async Task Delete(int id, SubtypeLevel level, string initiatingUserId)
        {
            var subordinates = new Queue<ViewSubtype>();
            subordinates.Enqueue(new ViewSubtype
            {
                Id = id,
                Level = level
            });

            while (subordinates.Any())
            {
                var current = subordinates.Dequeue();

                // Fourth-level rows have no deeper table, so the child lookup stops there.
                if (current.Level != SubtypeLevel.FourthLevel)
                {
                    // current.Level + 1 is the next enum value. From FirstLevel this searches the
                    // second-level table, where ParentIid maps to the ParentID column.
                    var results = await Search(new SubtypeRootFilter
                    {
                        Filter = new SubtypeFilter()
                        {
                            ParentIid = new IntFilter()
                            {
                                Type = IntMatchType.ExactMatch,
                                Values = new List<int> { current.Id }
                            }
                        }
                    }, current.Level + 1);

                    foreach (var subordinate in results.Items)
                    {
                        subordinates.Enqueue(subordinate);
                    }
                }

                // The table and id names come only from the Build* helpers. The row id and user id
                // are passed as parameters. The OUTPUT clause records the deleted key and table
                // name in the audit table variable. The stored procedure then links those keys to
                // the initiating user.
                var sql =
                    $@"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [{BuildTableName(current.Level)}]
                OUTPUT '{BuildTableName(current.Level)}' AS ChangedTable, [DELETED].[{BuildID(current.Level)}] AS RowKey INTO @rowKeysDeleted
                WHERE [{BuildTableName(current.Level)}].[{BuildID(current.Level)}] = @Id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

                await _connection.ExecuteAsync(sql, new { Id = current.Id, initiatingUserId });
            }
        }

        /// <summary>
        /// Removes every first-level subtype under the given issue type, along with its
        /// descendants. It finds them by searching first-level rows whose IssueTypeID equals id,
        /// then calls Delete on each.
        /// </summary>
        public async Task DeleteByIssueTypeId(int id, string initiatingUserId)
        {
            var searchResults = await Search(new SubtypeRootFilter
            {
                Filter = new SubtypeFilter()
                {
                    ParentIid = new IntFilter()
                    {
                        Type = IntMatchType.ExactMatch,
                        Values = new List<int> { id }
                    }
                }
            }, SubtypeLevel.FirstLevel);

            foreach (var firstLevelSubtype in searchResults.Items)
            {
                await Delete(firstLevelSubtype.Id, firstLevelSubtype.Level, initiatingUserId);
            }
        }

        /// <summary>
        /// Duplicates are removed first so the row count can be compared with the number of
        /// distinct ids. For example, [3, 3, 5] becomes [3, 5], and the result is true only if the
        /// query counts 2 rows. An empty list returns false rather than true.
        /// </summary>
        public async Task<bool> DoAllExist(List<int> ids, SubtypeLevel level)
        {
            ids = ids.Distinct().ToList();

            if (ids.IsNullOrEmpty())
            {
                return false;
            }

            var query = new Query(BuildTableName(level)).AsCount().WhereIn(BuildID(level), ids);

            var queryResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(queryResult.Sql,
                (Dictionary<string, object>)queryResult.NamedBindings);

            return result == ids.Count;
        }

        /// <summary>
        /// True only when exactly one row has this id and its parent column equals parentIid. At
        /// the first level the parent column is IssueTypeID, so there parentIid is an issue type
        /// id.
        /// </summary>
        public async Task<bool> HasValidParentId(int subtypeIid, int parentIid, SubtypeLevel level)
        {
            var query = new Query(BuildTableName(level)).AsCount()
                .Where(BuildID(level), subtypeIid)
                .Where(BuildParentID(level), parentIid);

            var queryResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(queryResult.Sql,
                (Dictionary<string, object>)queryResult.NamedBindings);

            return result == 1;
        }

        /// <summary>
        /// The name is encoded the same way as on insert, because the stored values are encoded.
        /// The result is true when no row at this level has that name.
        /// </summary>
        public async Task<bool> IsUnique(string name, SubtypeLevel level)
        {
            var query = new Query(BuildTableName(level)).AsCount()
                .Where(BuildSubTypeName(level), LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name));

            var queryResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(queryResult.Sql,
                (Dictionary<string, object>)queryResult.NamedBindings);

            return result == 0;
        }

        /// <summary>
        /// Same check as the overload above, but excludes the row with the given id, so a subtype
        /// can keep its own name when it is updated.
        /// </summary>
        public async Task<bool> IsUnique(int id, string name, SubtypeLevel level)
        {
            var query = new Query(BuildTableName(level)).AsCount()
                .Where(BuildSubTypeName(level), LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name))
                .WhereNot(BuildID(level), id);

            var queryResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<int>(queryResult.Sql,
                (Dictionary<string, object>)queryResult.NamedBindings);

            return result == 0;
        }

        /// <summary>
        /// Turns a row from the paged query into a ViewSubtype. A row whose Id is 0 becomes null.
        /// Only Name is decoded; Tooltip and the other columns are copied as they are.
        /// </summary>
        private static ViewSubtype? SubTypeDecodeTransform(PagedSubtypes encodedSubtype)
        {
            if (encodedSubtype.Id == 0)
            {
                return null;
            }

            return new ViewSubtype
            {
                Id = encodedSubtype.Id,
                Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(
                    encodedSubtype.Name),
                DisplayOrder = encodedSubtype.DisplayOrder,
                ParentIid = encodedSubtype.ParentIid,
                CreatedBy = encodedSubtype.CreatedBy,
                CreatedByUserIid = encodedSubtype.CreatedByUserIid,
                CreatedDate = encodedSubtype.CreatedDate,
                ModifiedBy = encodedSubtype.ModifiedBy,
                ModifiedByUserIid = encodedSubtype.ModifiedByUserIid,
                ModifiedDate = encodedSubtype.ModifiedDate,
                Tooltip = encodedSubtype.Tooltip,
                TooltipIsAgentOnly = encodedSubtype.TooltipIsAgentOnly,
                IsActive = encodedSubtype.IsActive,
                Level = encodedSubtype.Level
            };
        }

        /// <summary>
        /// Aliases each level's id, name and parent columns to shared names (Id, Name, ParentIid),
        /// so one result type fits every table. The sT.{a, b} form is SqlKata's column expansion.
        /// Inactive^1 flips the stored bit, so 0 reads as IsActive 1. The level is added as a
        /// constant column so callers such as Delete know which table each row came from.
        /// </summary>
        private static Query GetBaseQuery(SubtypeLevel level)
        {
            return new Query($"{BuildTableName(level)} AS sT")
                .Select($"sT.{{{BuildID(level)} AS Id, {BuildSubTypeName(level)} AS Name, {BuildParentID(level)} AS ParentIid}}")
                .Select("sT.{DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate, TrakTip AS Tooltip, TrakTipAdvancedOnly AS TooltipIsAgentOnly}")
                .SelectRaw("sT.Inactive^1 AS IsActive")
                .WithCreatedByUserNumber("sT.CreatedBy", "CreatedByUserIid")
                .WithModifiedByUserNumber("sT.ModifiedBy", "ModifiedByUserIid")
                .SelectRaw($"{(int)level} AS Level");
        }

        /// <summary>
        /// Captures the level so the advanced-filter step can call AddFilters with only a query and
        /// a filter.
        /// </summary>
        private static Func<Query, SubtypeFilter, Query> GetVisibilityFilterFunc(SubtypeLevel level)
        {
            return (query, filter) => AddFilters(query, filter, level);
        }

        /// <summary>
        /// Maps each filter field to its column under the sT alias, and combines the conditions
        /// with AND or OR according to filter.IsOr. The Name filter value is encoded before
        /// comparison to match stored names. IsActive is checked as the inverse of the Inactive
        /// column.
        /// </summary>
        private static Query AddFilters(Query query, SubtypeFilter filter, SubtypeLevel level)
        {
            return query.DefaultIntFilter(filter.Iid, "sT." + BuildID(level), filter.IsOr)
                .DefaultStringFilter(filter.Name, "sT." + BuildSubTypeName(level), LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
                .DefaultIntFilter(filter.ParentIid, "sT." + BuildParentID(level), filter.IsOr)
                .DefaultFloatFilter(filter.DisplayOrder, "sT.DisplayOrder", filter.IsOr)
                .DefaultDateFilter(filter.CreatedDate, "sT.CreatedDate", filter.IsOr)
                .DefaultDateFilter(filter.ModifiedDate, "sT.ModifiedDate", filter.IsOr)
                .DefaultStringFilter(filter.Tooltip, "sT.TrakTip", filter.IsOr)
                .DefaultBooleanFilter(filter.TooltipIsAgentOnly, "sT.TrakTipAdvancedOnly", filter.IsOr)
                .DefaultInverseBooleanFilter(filter.IsActive, "sT.Inactive", filter.IsOr)
                .WithCreatedByFilter(filter.CreatedByUserIid, filter.IsOr)
                .WithModifiedByFilter(filter.ModifiedByUserIid, filter.IsOr);
        }

        /// <summary>
        /// Any level below SecondLevel uses the table without a suffix. Higher levels add the
        /// level's numeric value to the name. The same rule shapes BuildSubTypeName and BuildID.
        /// </summary>
        private static string BuildTableName(SubtypeLevel level)
        {
            if (level < SubtypeLevel.SecondLevel)
            {
                return "IssueSubTypes";
            }

            return $"IssueSubTypes{(int)level}";
        }

        /// <summary>
        /// The column names written in BuildSubTypeUpdateObject and BuildSubTypeCreateObject
        /// (IssueSubType2 and so on) must match what this returns for the same level. Otherwise
        /// searches and uniqueness checks would look at a different column from the one being
        /// written.
        /// </summary>
        private static string BuildSubTypeName(SubtypeLevel level)
        {
            if (level < SubtypeLevel.SecondLevel)
            {
                return "IssueSubType";
            }

            return $"IssueSubType{(int)level}";
        }

        /// <summary>
        /// First-level rows point at an issue type through IssueTypeID. Deeper levels point at the
        /// level above through ParentID.
        /// </summary>
        private static string BuildParentID(SubtypeLevel level)
        {
            if (level < SubtypeLevel.SecondLevel)
            {
                return "IssueTypeID";
            }

            return "ParentID";
        }

        private static string BuildID(SubtypeLevel level)
        {
            if (level < SubtypeLevel.SecondLevel)
            {
                return "IssueSubTypeID";
            }

            return $"IssueSubType{(int)level}ID";
        }

        /// <summary>
        /// The anonymous object's property names become the column names in the UPDATE. Each level
        /// has its own name column, so each level needs its own object. ModifiedDate uses local
        /// time. Inactive is stored as the inverse of IsActive. Any other level value throws
        /// ArgumentException before a query is built.
        /// </summary>
        private static object BuildSubTypeUpdateObject(UpdateSubtype subtype, string initiatingUserId)
        {
            return subtype.Level switch
            {
                SubtypeLevel.FirstLevel => new
                {
                    IssueTypeID = subtype.ParentIid,
                    IssueSubType = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtype.Name),
                    DisplayOrder = subtype.DisplayOrder,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                    TrakTip = subtype.Tooltip,
                    TrakTipAdvancedOnly = subtype.TooltipIsAgentOnly,
                    Inactive = !subtype.IsActive
                },
                SubtypeLevel.SecondLevel => new
                {
                    IssueSubType2 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtype.Name),
                    ParentID = subtype.ParentIid,
                    DisplayOrder = subtype.DisplayOrder,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                    TrakTip = subtype.Tooltip,
                    TrakTipAdvancedOnly = subtype.TooltipIsAgentOnly,
                    Inactive = !subtype.IsActive
                },
                SubtypeLevel.ThirdLevel => new
                {
                    IssueSubType3 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtype.Name),
                    ParentID = subtype.ParentIid,
                    DisplayOrder = subtype.DisplayOrder,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                    TrakTip = subtype.Tooltip,
                    TrakTipAdvancedOnly = subtype.TooltipIsAgentOnly,
                    Inactive = !subtype.IsActive
                },
                SubtypeLevel.FourthLevel => new
                {
                    IssueSubType4 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtype.Name),
                    ParentID = subtype.ParentIid,
                    DisplayOrder = subtype.DisplayOrder,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = DateTime.Now,
                    TrakTip = subtype.Tooltip,
                    TrakTipAdvancedOnly = subtype.TooltipIsAgentOnly,
                    Inactive = !subtype.IsActive
                },
                _ => throw new ArgumentException("Invalid SubtypeLevel")
            };
        }

        /// <summary>
        /// Only the name, parent, display order and creation fields are set. Tooltip and active
        /// flags are not written on insert. Any other level value throws ArgumentException.
        /// </summary>
        private object BuildSubTypeCreateObject(CreateSubType subtypeBase, string initiatingUserId)
        {
            return subtypeBase.Level switch
            {
                SubtypeLevel.FirstLevel => new
                {
                    IssueTypeID = subtypeBase.ParentIid,
                    IssueSubType = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtypeBase.Name),
                    DisplayOrder = subtypeBase.DisplayOrder,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now,
                },
                SubtypeLevel.SecondLevel => new
                {
                    IssueSubType2 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtypeBase.Name),
                    ParentID = subtypeBase.ParentIid,
                    DisplayOrder = subtypeBase.DisplayOrder,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now,
                },
                SubtypeLevel.ThirdLevel => new
                {
                    IssueSubType3 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtypeBase.Name),
                    ParentID = subtypeBase.ParentIid,
                    DisplayOrder = subtypeBase.DisplayOrder,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now,
                },
                SubtypeLevel.FourthLevel => new
                {
                    IssueSubType4 = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(subtypeBase.Name),
                    ParentID = subtypeBase.ParentIid,
                    DisplayOrder = subtypeBase.DisplayOrder,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now,
                },
                _ => throw new ArgumentException("Invalid SubtypeLevel")
            };
        }

        /// <summary>
        /// Row type for the paged search. It adds the TotalItems property that IPagedSql needs on
        /// top of the ViewSubtype columns.
        /// </summary>
        private class PagedSubtypes : ViewSubtype, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
