/*
 * Reads and writes the Classes table through Dapper and SqlKata, following the same
 * compile-then-execute pattern on the inherited connection. Active state is stored inverted as the
 * Inactive column. GetBaseQuery flips it with a bitwise XOR, and AddFilters compares against it
 * with an inverse boolean filter. Names are encoded with
 * LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe on every
 * insert, update and name comparison, and decoded on every read. GetActiveClasses and Search both
 * start from GetBaseQuery and pass AddFilters to AddAdvancedFilter, but only Search adds paging.
 * SetActiveStatus writes the flag and then reads it back in a second statement.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Classes;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Classes
{
    public class ClassRepository : DapperRepository, IClassRepository, IActivatable
    {
        public ClassRepository(IDbConnection connection, ILogger<ClassRepository> logger)
            : base(connection, logger)
        {
        }

        public async Task<IEnumerable<ViewClass>> GetActiveClasses()
        {
            // The IsActive filter is routed by AddFilters to the inverted Inactive column, so the
            // condition is checked against the stored bit.
            var filter = new ClassRootFilter
            {
                Filter = new ClassFilter
                {
                    IsActive = new BooleanFilter
                    {
                        Type = BooleanMatchType.Equals
                    }
                },
                Sorts = new List<Sort<ClassSortOptions>>
                {
                    new Sort<ClassSortOptions>(ClassSortOptions.DisplayOrder, SortDirection.Ascending),
                    new Sort<ClassSortOptions>(ClassSortOptions.Name, SortDirection.Ascending)
                }
            };

            // Ordering is applied directly, by display order and then by the stored class name.
            var query = Compile(GetBaseQuery().AddAdvancedFilter(filter.Filter, AddFilters).OrderBy("c.DisplayOrder", "c.Class"));

            var classes = await _connection.QueryAsync<ViewClass>(query.Sql, query.NamedBindings);
            // Names arrive encoded, so each one is decoded in place. ToList runs the projection
            // once, so the caller does not repeat it on each enumeration.
            return classes.Select(c =>
            {
                c.Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(c.Name);
                return c;
            }).ToList();
        }

        public async Task<Paged<ViewClass>> Search(ClassRootFilter filter)
        {
            // Only Id and Iid have sort mappings, and both sort by the Id alias.
            var sortMappings = new Dictionary<ClassSortOptions, string>
            {
                { ClassSortOptions.Id, "Id" },
                { ClassSortOptions.Iid, "Id" }
            };

            var query = Compile(GetBaseQuery()
                .AddAdvancedFilter(filter.Filter, AddFilters)
                .AddPaging(filter, sortMappings));

            // Rows go through IssueClassDecodeTransform, which decodes names and drops zero-Id
            // rows.
            return await _connection.QueryPagedResourceAsync<PagedClasses, ViewClass>(query, IssueClassDecodeTransform);
        }

        public async Task<int> Create(CreateClass issueClass, string initiatingUserId)
        {
            var query = new Query("Classes")
                .AsInsert(new
                {
                    Class = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(issueClass.Name),
                    DisplayOrder = issueClass.DisplayOrder.GetValueOrDefault(),
                    CreatedBy = initiatingUserId,
                    CreatedDate = System.DateTime.Now,
                },
                true);

            var compiledResult = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings);
        }

        public async Task Update(UpdateClass issueClass, string initiatingUserId)
        {
            // Unlike Create, Update also writes Inactive from IsActive, so saving a class changes
            // its active state.
            var query = new Query("Classes")
                .AsUpdate(new
                {
                    Class = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(issueClass.Name),
                    DisplayOrder = issueClass.DisplayOrder,
                    Inactive = !issueClass.IsActive,
                    ModifiedBy = initiatingUserId,
                    ModifiedDate = System.DateTime.Now
                })
                .Where("ClassID", issueClass.Id);

            var compiledResult = Compile(query);
            await _connection.ExecuteAsync(compiledResult.Sql, compiledResult.NamedBindings);
        }

        public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
        {
            // The update and the read-back run as two separate statements, not in one transaction.
            var updateQuery = new Query("Classes")
                .AsUpdate(new { Inactive = !isActive, ModifiedBy = initiatingUserId, ModifiedDate = System.DateTime.Now   })
                .Where("ClassID", id);

            var compiledUpdateResult = Compile(updateQuery);
            await _connection.ExecuteAsync(compiledUpdateResult.Sql, compiledUpdateResult.NamedBindings);

            var outputQuery = new Query("Classes")
                .SelectRaw("1 ^ Inactive")
                .Where("ClassID", id);

            var compiledOutputResult = Compile(outputQuery);
            return await _connection.ExecuteScalarAsync<bool>(compiledOutputResult.Sql, compiledOutputResult.NamedBindings);
        }

        public async Task Delete(int id, string initiatingUserId)
        {
            // poor peoples transaction to make sure we update the foreign table first
            // or get the generated @rowKeysDeleted right, now matter how it's done.
            var sql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [Classes]
                OUTPUT 'Classes' AS ChangedTable, [DELETED].[ClassID] AS RowKey INTO @rowKeysDeleted
                WHERE [Classes].[ClassID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

            await _connection.ExecuteAsync(sql, new { id, initiatingUserId });
        }

        public async Task<bool> DoAllExist(List<int> ids)
        {
            // A null or empty list returns false without querying.
            if (ids == null || ids.Count == 0)
                return false;

            var query = new Query("Classes")
                .AsCount()
                .WhereIn("ClassID", ids);

            var compiledResult = Compile(query);

            // Duplicate ids make the counts differ, so the method returns false even when all of
            // them exist. For example, [5, 5] matches 1 row against a count of 2.
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings) == ids.Count;
        }

        public async Task<bool> IsUnique(string name)
        {
            var query = new Query("Classes")
                .AsCount()
                .Where("Class", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name));

            var compiledResult = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings) == 0;
        }

        public async Task<bool> IsUnique(int id, string name)
        {
            var query = new Query("Classes")
                .AsCount()
                .Where("Class", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name))
                .WhereNot("ClassID", id);

            var compiledResult = Compile(query);
            return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings) == 0;
        }

        private static ViewClass IssueClassDecodeTransform(PagedClasses encodedClass)
        {
            // A zero Id marks an empty row, which is returned as null.
            if (encodedClass.Id == 0)
                return null;

            return new ViewClass
            {
                Id = encodedClass.Id,
                Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedClass.Name),
                DisplayOrder = encodedClass.DisplayOrder,
                IsActive = encodedClass.IsActive,
                CreatedBy = encodedClass.CreatedBy,
                CreatedByUserIid = encodedClass.CreatedByUserIid,
                CreatedDate = encodedClass.CreatedDate,
                ModifiedBy = encodedClass.ModifiedBy,
                ModifiedByUserIid = encodedClass.ModifiedByUserIid,
                ModifiedDate = encodedClass.ModifiedDate,
            };
        }

        private static Query GetBaseQuery()
        {
            return new Query("Classes AS c")
                .Select("c.{ClassID AS Id, Class AS Name, DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
                .SelectRaw("c.Inactive^1 AS IsActive")
                .WithCreatedByUserNumber("c.CreatedBy", "CreatedByUserIid")
                .WithModifiedByUserNumber("c.ModifiedBy", "ModifiedByUserIid");
        }

        private static Query AddFilters(Query query, ClassFilter filter)
        {
            // Every field filter receives filter.IsOr, so the caller chooses how the conditions
            // combine. Id and Iid both target ClassID. IsActive is inverted against the stored
            // Inactive column.
            return query
                .DefaultIntFilter(filter.Id, "c.ClassID", filter.IsOr)
                .DefaultIntFilter(filter.Iid, "c.ClassID", filter.IsOr)
                .DefaultStringFilter(filter.Name, "c.Class", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
                .DefaultInverseBooleanFilter(filter.IsActive, "c.Inactive", filter.IsOr)
                .DefaultFloatFilter(filter.DisplayOrder, "c.DisplayOrder", filter.IsOr)
                .DefaultDateFilter(filter.CreatedDate, "c.CreatedDate", filter.IsOr)
                .DefaultDateFilter(filter.ModifiedDate, "c.ModifiedDate", filter.IsOr)
                .WithCreatedByFilter(filter.CreatedByUserIid, filter.IsOr)
                .WithModifiedByFilter(filter.ModifiedByUserIid, filter.IsOr);
        }

        /// <summary>
        /// Extends ViewClass with the TotalItems member that IPagedSql requires, so a paged row
        /// binds into one object.
        /// </summary>
        private class PagedClasses : ViewClass, IPagedSql
        {
            public int TotalItems { get; set; }
        }

    }
}
