/*
 * Stores and reads rows of the Priorities table using SqlKata-built queries that Dapper runs on
 * the injected connection. Name and Message go through the same legacy HTML encoder on every
 * write, filter and uniqueness check. They are decoded only when search rows are mapped back, so
 * stored and compared values stay in the same encoded form. Search joins a base select with Users,
 * applies advanced filters and paging, then passes rows to PriorityDecodeTransform. Create and
 * Update stamp the initiating user and local time, and Delete hands the removed keys to an audit
 * procedure.
 */
using SqlKata;
using Dapper;
using System.Data;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Priorities;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Microsoft.Extensions.Logging;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.Encoding;

namespace Obverel.Domain.DataAccess.Repository.Priorities;

public class PriorityRepository : DapperRepository, IPriorityRepository
{
    public PriorityRepository(IDbConnection connection, ILogger<PriorityRepository> logger) : base(connection, logger) { }

    public async Task<int> Create(CreatePriority priority, string initiatingUserId)
    {
        // The true argument asks SqlKata to append a select of the new identity, and
        // ExecuteScalarAsync returns that as the id. A null DisplayOrder is stored as 0 here,
        // whereas Update writes it through unchanged.
        var query = new SqlKata.Query("Priorities")
            .AsInsert(new
            {
                Priority = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(priority.Name),
                PriorityOrder = priority.DisplayOrder ?? 0,
                Message = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(priority.Message),
                Color = priority.Color,
                CreatedBy = initiatingUserId,
                CreatedDate = DateTime.Now,
            }, true);

        var compiled = Compile(query);
        var newId = await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
        return newId;
    }

    public async Task<Paged<ViewPriority>> Search(PriorityRootFilter filter)
    {
        var baseQuery = GetBaseQuery();
        // Id and Iid both sort on the Id alias from GetBaseQuery, so either option orders by
        // PriorityID.
        var sqlSortOptions = new Dictionary<PrioritySortOptions, string>
        {
            {PrioritySortOptions.Id, "Id"},
            {PrioritySortOptions.Iid, "Id"}
        };

        var compiled = Compile(baseQuery
            .AddAdvancedFilter(filter.Filter, AddFilters)
            .AddPaging(filter, sqlSortOptions));

        var encodedData = await _connection.QueryPagedResourceAsync<PagedPriorities, ViewPriority>(compiled, PriorityDecodeTransform);

        return encodedData;
    }

    public async Task Update(UpdatePriority updatePriority, string initiatingUserId)
    {
        // Every listed column is overwritten, so callers must pass the full state rather than only
        // the changed fields. An id that matches no row updates nothing and is not reported.
        var query = new SqlKata.Query("Priorities")
            .Where("PriorityID", updatePriority.Id)
            .AsUpdate(new
            {
                Priority = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(updatePriority.Name),
                PriorityOrder = updatePriority.DisplayOrder,
                Message = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(updatePriority.Message),
                Color = updatePriority.Color,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now,
            });

        var compiled = Compile(query);
        await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
    }

    public async Task Delete(int id, string initiatingUserId)
    {
        // The OUTPUT clause collects each deleted PriorityID, tagged with the table name, into a
        // table variable of the audit row-key type. That variable is then passed with the
        // initiating user to the audit procedure in the same batch.
        await _connection.ExecuteAsync(sql: @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [Priorities]
                OUTPUT 'Priorities' AS ChangedTable, [DELETED].[PriorityID] AS RowKey INTO @rowKeysDeleted
                WHERE [Priorities].[PriorityID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted", param: new { id, initiatingUserId });
    }

    public async Task<bool> DoAllExist(List<int> ids)
    {
        // Null or empty input returns false, not true.
        if (ids == null || ids.Count == 0)
        {
            return false;
        }

        var query = new SqlKata.Query("Priorities")
            .AsCount()
            .WhereIn("PriorityID", ids);

        var compiled = Compile(query);
        int returnValue = await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
        // The count must equal the list length, so duplicate ids give false: for ids [3, 3] at
        // most 1 row matches, and 1 != 2.
        return returnValue == ids.Count;
    }

    public async Task<bool> IsUnique(string name)
    {
        // The name is encoded before comparing because Create and Update store the encoded form. A
        // raw name containing characters the encoder rewrites would otherwise never match.
        var query = new SqlKata.Query("Priorities").AsCount()
            .Where("Priority", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name));

        var compiled = Compile(query);
        int returnValue = await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
        return returnValue == 0;
    }

    public async Task<bool> IsUnique(int id, string name)
    {
        // The priority being edited is excluded, so keeping its own name still counts as unique.
        var query = new SqlKata.Query("Priorities").AsCount()
            .Where("Priority", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode(name))
            .WhereNot("PriorityID", id);

        var compiled = Compile(query);
        int returnValue = await _connection.ExecuteScalarAsync<int>(compiled.Sql, compiled.NamedBindings);
        return returnValue == 0;
    }


    private static Query GetBaseQuery()
    {
        // Aliases match ViewPriority property names so rows map by name. The left joins keep
        // priorities whose creator or modifier has no Users row, leaving the Iid columns null.
        // AddFilters relies on the CBU and MBU aliases.
        return new SqlKata.Query("Priorities AS p")
            .Select("p.{PriorityID AS Id,Priority AS Name, PriorityOrder AS DisplayOrder}")
            .Select("p.{Message, Color, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
            .LeftJoin("Users AS CBU", "CBU.UserID", "p.CreatedBy")
            .Select("CBU.UserNbr as CreatedByUserIid")
            .LeftJoin("Users AS MBU", "MBU.UserID", "p.ModifiedBy")
            .Select("MBU.UserNbr as ModifiedByUserIid");
    }

    /// <summary>
    /// Adds TotalItems to the view shape so each paged row can also carry the total count that
    /// IPagedSql requires.
    /// </summary>
    private class PagedPriorities : ViewPriority, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    private static Query AddFilters(Query query, PriorityFilter filter)
    {
        // IsOr decides how the conditions combine. Name and Message filter values are encoded to
        // match stored text, while Color is compared raw, and Id and Iid both target PriorityID.
        return query.DefaultIntFilter(filter.Id, "p.PriorityID", filter.IsOr)
                    .DefaultIntFilter(filter.Iid, "p.PriorityID", filter.IsOr)
                    .DefaultStringFilter(filter.Name, "p.Priority", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
                    .DefaultFloatFilter(filter.DisplayOrder, "p.PriorityOrder", filter.IsOr)
                    .DefaultStringFilter(filter.Message, "p.Message", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Encode, filter.IsOr)
                    .DefaultStringFilter(filter.Color, "p.Color", filter.IsOr)
                    .DefaultDateFilter(filter.CreatedDate, "p.CreatedDate", filter.IsOr)
                    .DefaultDateFilter(filter.ModifiedDate, "p.ModifiedDate", filter.IsOr)
                    .DefaultIntFilter(filter.CreatedByUserIid, "CBU.UserNbr", filter.IsOr)
                    .DefaultIntFilter(filter.ModifiedByUserIid, "MBU.UserNbr", filter.IsOr);
    }

    private static ViewPriority PriorityDecodeTransform(PagedPriorities encodedPriority)
    {
        // A row with Id 0 yields null instead of a priority.
        if (encodedPriority.Id == 0)
            return null;

        return new ViewPriority
        {
            Id = encodedPriority.Id,
            Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedPriority.Name),
            DisplayOrder = encodedPriority.DisplayOrder,
            Message = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe.Decode(encodedPriority.Message),
            Color = encodedPriority.Color,
            CreatedBy = encodedPriority.CreatedBy,
            CreatedByUserIid = encodedPriority.CreatedByUserIid,
            CreatedDate = encodedPriority.CreatedDate,
            ModifiedBy = encodedPriority.ModifiedBy,
            ModifiedByUserIid = encodedPriority.ModifiedByUserIid,
            ModifiedDate = encodedPriority.ModifiedDate
        };
    }
}
