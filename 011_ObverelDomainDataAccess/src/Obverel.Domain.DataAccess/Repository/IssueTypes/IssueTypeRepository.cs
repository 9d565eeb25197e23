/*
 * Reads and writes issue type rows with Dapper, building most SQL through SqlKata queries that the
 * inherited Compile turns into SQL plus named bindings, and a few statements as raw SQL. Names and
 * tooltips are stored encoded with LegacyEncoding.StringAsDoubledApostropheHtml, so writes,
 * uniqueness checks and name filters encode their input, and search results are decoded by
 * IssueTypeDecodeTransform. The database keeps an Inactive flag while the models expose IsActive,
 * so every read and write inverts that bit. Search joins GetBaseQuery, AddFilters and paging into
 * one compiled query.
 */
#nullable enable
namespace Obverel.Domain.DataAccess.Repository.IssueTypes;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.IssueTypes;
using global::Microsoft.Extensions.Logging;
using SqlKata;

public class IssueTypeRepository : DapperRepository, IIssueTypeRepository, IActivatable
{
    public IssueTypeRepository(IDbConnection connection, ILogger<IssueTypeRepository> logger)
        : base(connection, logger)
    {
    }

    #region Reads

    public Task<int> GetIssueCount(int issueTypeId)
    {
        // Zero and negative ids are rejected before any query runs; an id with no issues gives a
        // count of 0.
        if (issueTypeId <= 0)
        {
            throw new ArgumentException($"The value {issueTypeId} for '{nameof(issueTypeId)}' is invalid", nameof(issueTypeId));
        }

        return _connection.ExecuteScalarAsync<int>(
            @"
                    SELECT COUNT(IssueNbr)
                    FROM Issues
                    WHERE IssueTypeID = @issueTypeID
                ",
            new
            {
                issueTypeID = issueTypeId
            });
    }

    public async Task<Paged<ViewIssueType>> Search(IssueTypeRootFilter filter)
    {
        // Only Id has a sort column here; the mapping is handed to AddPaging with the filter.
        var sortMappings = new Dictionary<IssueTypeSortOptions, string>
        {
            { IssueTypeSortOptions.Id, "Id" },
        };

        // AddFilters is passed as a callback, so the advanced filter decides how each
        // IssueTypeFilter is applied to the base query.
        var query = GetBaseQuery()
            .AddAdvancedFilter(filter.Filter, AddFilters)
            .AddPaging(filter, sortMappings);
        var result = Compile(query);

        return await _connection.QueryPagedResourceAsync<PagedIssueTypes, ViewIssueType>(
            result,
            IssueTypeDecodeTransform);
    }

    /// <summary>
    /// Adds TotalItems to the view row so the paged query can carry the total count alongside each
    /// ViewIssueType; IssueTypeDecodeTransform then maps it back to a plain ViewIssueType.
    /// </summary>
    private class PagedIssueTypes : ViewIssueType, IPagedSql
    {
        public int TotalItems { get; set; }
    }

    #endregion

    #region WritesEtc

    /// <summary>
    /// Returns the new IssueTypeID, because returnId: true makes the compiled insert yield the
    /// generated key as its scalar result.
    /// </summary>
    public async Task<int> Create(CreateIssueType issueType, string initiatingUserId)
    {
        var query = new Query("IssueTypes")
            .AsInsert(
            new
            {
                IssueType = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(issueType.Name),
                DisplayOrder = issueType.DisplayOrder ?? 0,
                CustomScreenID = issueType.IssueFormIid,
                CreatedBy = initiatingUserId,
                CreatedDate = DateTime.Now,
                TrakTipAdvancedOnly = issueType.TooltipIsAgentOnly,
                TrakTip = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(issueType.Tooltip),
                Inactive = issueType.IsActive == null ? (bool?)null : !(issueType.IsActive ?? true),
            },
            returnId: true);

        var result = Compile(query);
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
    }

    public async Task Update(UpdateIssueType issueType, string initiatingUserId)
    {
        var query = new Query("IssueTypes")
            .AsUpdate(new
            {
                IssueType = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(issueType.Name),
                DisplayOrder = issueType.DisplayOrder,
                CustomScreenID = issueType.IssueFormIid,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now,
                TrakTipAdvancedOnly = issueType.TooltipIsAgentOnly,
                TrakTip = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(issueType.Tooltip),
                Inactive = issueType.IsActive == null ? (bool?)null : !(issueType.IsActive ?? true),
            })
            .Where("issueTypeID", issueType.Id);
        var result = Compile(query);
        await _connection.ExecuteScalarAsync<int>(
            result.Sql,
            result.NamedBindings);
    }

    /// <summary>
    /// Writes the flag, then reads it back in a second query, so the returned value is what the row
    /// holds after the update.
    /// </summary>
    public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
    {
        var toggleQuery = new Query("IssueTypes")
            .AsUpdate(new
            {
                Inactive = !isActive,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now,
            })
            .Where("IssueTypeID", id);
        var toggleResult = Compile(toggleQuery);
        await _connection.ExecuteScalarAsync<int>(toggleResult.Sql, toggleResult.NamedBindings);

        var query = new Query("IssueTypes")
            .SelectRaw("1 ^ Inactive")
            .Where("IssueTypeID", id);
        var result = Compile(query);
        return await _connection.ExecuteScalarAsync<bool>(result.Sql, result.NamedBindings);
    }

    public async Task Delete(int id, string initiatingUserId)
    {
        // The OUTPUT clause captures the keys of the deleted rows in a table variable, which the
        // stored procedure receives together with the user id. Both statements run in one batch,
        // so the variable is still in scope for the procedure call.
        const string query =
            @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [IssueTypes]
                OUTPUT 'IssueTypes' AS ChangedTable, [DELETED].[IssueTypeID] AS RowKey INTO @rowKeysDeleted
                WHERE [IssueTypes].[IssueTypeID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

        await _connection.ExecuteAsync(query, new { id, initiatingUserId });
    }

    public async Task<bool> DoAllExist(List<int> ids)
    {
        // A null or empty list returns false without querying.
        if (ids == null || ids.Count == 0)
        {
            return false;
        }

        var query = new Query("IssueTypes")
            .AsCount()
            .WhereIn("IssueTypeID", ids);
        var result = Compile(query);
        // Compares the matching-row count with the list length, e.g. ids [3, 5, 7] need a count of
        // 3. A duplicate id such as [3, 3] counts once, so the result is false.
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings) == ids.Count;
    }

    public async Task<bool> IsUnique(string name)
    {
        // The name is encoded before the comparison so it matches the stored form.
        var query = new Query("IssueTypes")
            .AsCount()
            .Where("IssueType", LegacyEncoding.StringAsDoubledApostropheHtml.Encode(name));
        var result = Compile(query);
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings) == 0;
    }

    /// <summary>
    /// Same check, but excludes the row with this id so an issue type can keep its own name.
    /// </summary>
    public async Task<bool> IsUnique(int id, string name)
    {
        var query = new Query("IssueTypes")
            .AsCount()
            .Where("IssueType", LegacyEncoding.StringAsDoubledApostropheHtml.Encode(name))
            .WhereNot("IssueTypeID", id);
        var result = Compile(query);
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings) == 0;
    }

    #endregion

    #region QueryMapping

    private static ViewIssueType? IssueTypeDecodeTransform(PagedIssueTypes encodedIssueType)
    {
        // A row with Id 0 maps to null instead of a view object.
        if (encodedIssueType.Id == 0)
        {
            return null;
        }

        return new ViewIssueType
        {
            Id = encodedIssueType.Id,
            Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedIssueType.Name),
            DisplayOrder = encodedIssueType.DisplayOrder,
            CreatedBy = encodedIssueType.CreatedBy,
            CreatedByUserIid = encodedIssueType.CreatedByUserIid,
            CreatedDate = encodedIssueType.CreatedDate,
            ModifiedBy = encodedIssueType.ModifiedBy,
            ModifiedByUserIid = encodedIssueType.ModifiedByUserIid,
            ModifiedDate = encodedIssueType.ModifiedDate,
            IssueFormIid = encodedIssueType.IssueFormIid,
            IsActive = encodedIssueType.IsActive,
            TooltipIsAgentOnly = encodedIssueType.TooltipIsAgentOnly,
            Tooltip = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedIssueType.Tooltip),
        };
    }

    private static Query GetBaseQuery()
    {
        // The brace syntax expands into one aliased "i." column per listed name. Inactive is
        // flipped with ^1 so IsActive reads true for active rows.
        return new Query("IssueTypes AS i")
            .Select("i.{IssueTypeID AS Id, IssueType AS Name, DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate, TrakTip AS Tooltip, TrakTipAdvancedOnly AS TooltipIsAgentOnly, CustomScreenID AS IssueFormIid  }")
            .SelectRaw("i.Inactive^1 AS IsActive")
            .LeftJoin("Users AS CBU", "CBU.UserID", "i.CreatedBy")
            .Select("CBU.UserNbr as CreatedByUserIid")
            .LeftJoin("Users AS MBU", "MBU.UserID", "i.ModifiedBy")
            .Select("MBU.UserNbr as ModifiedByUserIid");
    }

    /// <summary>
    /// Every condition takes filter.IsOr, which controls how it combines with the others. IsActive
    /// goes through the inverse boolean filter on the Inactive column, and the name value is
    /// encoded to match the stored text.
    /// </summary>
    private static Query AddFilters(Query query, IssueTypeFilter filter)
    {
        return query
            .DefaultIntFilter(filter.Iid, "i.IssueTypeID", filter.IsOr)
            .DefaultStringFilter(
                filter.Name,
                "i.IssueType",
                LegacyEncoding.StringAsDoubledApostropheHtml.Encode,
                filter.IsOr)
            .DefaultFloatFilter(filter.DisplayOrder, "i.DisplayOrder", filter.IsOr)
            .DefaultDateFilter(filter.CreatedDate, "i.CreatedDate", filter.IsOr)
            .DefaultDateFilter(filter.ModifiedDate, "i.ModifiedDate", filter.IsOr)
            .DefaultInverseBooleanFilter(filter.IsActive, "i.Inactive", filter.IsOr)
            .DefaultBooleanFilter(filter.TooltipIsAgentOnly, "i.TrakTipAdvancedOnly", filter.IsOr)
            .DefaultIntFilter(filter.IssueFormIid, "i.CustomScreenID", filter.IsOr)
            .WithCreatedByFilter(filter.CreatedByUserIid, filter.IsOr)
            .WithModifiedByFilter(filter.ModifiedByUserIid, filter.IsOr);
    }
    #endregion
}
