/*
 * Reads and writes configuration items in the ConfigItems table, building SQL with SqlKata,
 * compiling it through the base class and running it with Dapper on the shared connection. Text
 * columns are stored HTML-encoded through StringAsHtml, so writes and text filters encode values
 * first, and search results are decoded again in ConfigurationItemDecodeTransform. Search starts
 * from GetBaseQuery, then applies AddFilters and paging. Writes record the initiating user, and
 * deletes pass that user to an audit procedure.
 */
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces;
using System.Collections.Generic;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.ConfigurationItems;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.ConfigurationItems;

public class ConfigurationItemRepository : DapperRepository, IConfigurationItemRepository, IActivatable
{
    public ConfigurationItemRepository(IDbConnection connection, ILogger<ConfigurationItemRepository> logger) : base(connection, logger)
    {
    }

    public async Task<Paged<ViewConfigurationItem>> Search(ConfigurationItemRootFilter filter)
    {
        // Id is the only sort option mapped, and "Id" refers to the column alias set in
        // GetBaseQuery, not to the CIID column itself.
        Dictionary<ConfigurationItemSortOptions, string> sortMappings = new()
        {
            { ConfigurationItemSortOptions.Id, "Id" }
        };
            
        var query = GetBaseQuery()
            .AddAdvancedFilter(filter.Filter, AddFilters)
            .AddPaging(filter, sortMappings);

        var result = Compile(query);

        return await _connection.QueryPagedResourceAsync<PagedConfigurationItems, ViewConfigurationItem>(result, ConfigurationItemDecodeTransform);
    }

    public async Task<int> Create(CreateConfigurationItem configurationItem, string initiatingUserId)
    {
        // Passing true to AsInsert makes SqlKata append a statement that returns the new row's
        // identity, which ExecuteScalarAsync then reads as the created id.
        var query = new Query("ConfigItems")
            .AsInsert(new
            {
                CICode = StringAsHtml.Encode(configurationItem.Name),
                CIType = StringAsHtml.Encode(configurationItem.Type),
                Description = StringAsHtml.Encode(configurationItem.Description),
                ModifiedBy = initiatingUserId
            }, true);
            
        var result = Compile(query);
            
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
    }

    public async Task Update(UpdateConfigurationItem configurationItem, string initiatingUserId)
    {
        // A null IsActive counts as active: null gives !(true), so Inactive is written as false,
        // while IsActive false writes Inactive true.
        var query = new Query("ConfigItems")
            .AsUpdate(new
            {
                CICode = StringAsHtml.Encode(configurationItem.Name),
                CIType = StringAsHtml.Encode(configurationItem.Type),
                Inactive = !(configurationItem.IsActive ?? true),
                Description = StringAsHtml.Encode(configurationItem.Description),
                ModifiedBy = initiatingUserId
            })
            .Where("CIID", configurationItem.Id);
            
        var result = Compile(query);
            
        await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings);
    }

    public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
    {
        var updateRowsQuery = new Query("ConfigItems")
            .AsUpdate(new
            {
                Inactive = !isActive
            })
            .Where("CIID", id);
        var updateRowsResult = Compile(updateRowsQuery);
        await _connection.ExecuteAsync(updateRowsResult.Sql, updateRowsResult.NamedBindings);
        
        // The update and this read-back are two separate statements; XOR flips the stored bit, so
        // Inactive 1 gives 1 ^ 1 = 0 (false) and Inactive 0 gives 1 (true).
        var query = new Query("ConfigItems")
            .SelectRaw("1 ^ Inactive")
            .Where("CIID", id);
            
        var result = Compile(query);
            
        return await _connection.ExecuteScalarAsync<bool>(result.Sql, result.NamedBindings);
    }

    public async Task Delete(int id, string initiatingUserId)
    {
        // OUTPUT collects each deleted key, tagged with the table name, into a table variable of
        // type ctAdminAuditHistory_RowKeys, which is then handed with the initiating user to
        // spAdminAuditHistory_SetInitiatingUserIdForDeletes; the procedure runs even when no row
        // matched.
        string rawSql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [ConfigItems]
                OUTPUT 'ConfigItems' AS ChangedTable, [DELETED].[CIID] AS RowKey INTO @rowKeysDeleted
                WHERE [ConfigItems].[CIID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";
        
        await _connection.ExecuteAsync(rawSql, new { id, initiatingUserId });
    }

    public async Task<bool> DoAllExist(List<int> ids)
    {
        // A null or empty list gives false without querying the database.
        if (ids == null || ids.Count == 0)
        {
            return false;
        }

        var query = new Query("ConfigItems")
            .AsCount()
            .WhereIn("CIID", ids);
            
        var result = Compile(query);
            
        // The count of matching rows must equal the list length, so duplicates make this false:
        // ids [5, 5] with row 5 present give a count of 1 against 2.
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings) == ids.Count;
    }

    public async Task<bool> IsUnique(string name)
    {
        // The name is encoded before the comparison because CICode holds encoded text; true means
        // no row has this name.
        var query = new Query("ConfigItems")
            .AsCount()
            .Where("CICode", StringAsHtml.Encode(name));
            
        var result = Compile(query);
            
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings) == 0;
    }

    public async Task<bool> IsUnique(int id, string name)
    {
        // Same check as the one-argument overload, but row id itself is left out, so an item can
        // keep its own name on update.
        var query = new Query("ConfigItems")
            .AsCount()
            .Where("CICode", StringAsHtml.Encode(name))
            .WhereNot("CIID", id);
            
        var result = Compile(query);
            
        return await _connection.ExecuteScalarAsync<int>(result.Sql, result.NamedBindings) == 0;
    }

    private static ViewConfigurationItem ConfigurationItemDecodeTransform(PagedConfigurationItems encodedConfigurationItem)
    {
        // A row with Id 0 maps to null instead of a view model.
        if (encodedConfigurationItem.Id == 0)
        {
            return null;
        }
            
        return new ViewConfigurationItem
        {
            Id = encodedConfigurationItem.Id,
            Name = StringAsHtml.Decode(encodedConfigurationItem.Name),
            Type = StringAsHtml.Decode(encodedConfigurationItem.Type),
            IsActive = encodedConfigurationItem.IsActive,
            Description = StringAsHtml.Decode(encodedConfigurationItem.Description),
            ModifiedByUserId = encodedConfigurationItem.ModifiedByUserId,
            ModifiedDate = encodedConfigurationItem.ModifiedDate,
            ModifiedByUserIid = encodedConfigurationItem.ModifiedByUserIid
        };
    }

    /// <summary>
    /// The left join keeps items whose ModifiedBy matches no user, which leaves ModifiedByUserIid
    /// null for them.
    /// </summary>
    private static Query GetBaseQuery()
    {
        // The c.{...} form is SqlKata's expanded select for several columns of one table; the
        // aliases are the property names Dapper maps to, and Inactive^1 turns the stored inactive
        // bit into IsActive.
        return new Query("ConfigItems as c")
            .Select("c.{CIID AS Id, CICode AS Name, CIType AS Type, Description, ModifiedBy AS ModifiedByUserId, ModifiedDate}")
            .SelectRaw("c.Inactive^1 AS IsActive")
            .LeftJoin("Users AS MBU", "MBU.UserID", "c.ModifiedBy", "=")
            .Select("MBU.UserNbr as ModifiedByUserIid");
    }

    private static Query AddFilters(Query query, ConfigurationItemFilter filter)
    {
        // Each filter receives filter.IsOr, which decides how it combines with the others. Id and
        // Iid both target c.CIID. String filters on encoded columns encode their value first,
        // ModifiedBy is compared unencoded, and IsActive is applied as an inverted test on
        // c.Inactive.
        return query
            .DefaultIntFilter(filter.Id, "c.CIID", filter.IsOr)
            .DefaultIntFilter(filter.Iid, "c.CIID", filter.IsOr)
            .DefaultStringFilter(filter.Name, "c.CICode", StringAsHtml.Encode, filter.IsOr)
            .DefaultStringFilter(filter.Type, "c.CIType", StringAsHtml.Encode, filter.IsOr)
            .DefaultInverseBooleanFilter(filter.IsActive, "c.Inactive", filter.IsOr)
            .DefaultStringFilter(filter.Description, "c.Description", StringAsHtml.Encode, filter.IsOr)
            .DefaultStringFilter(filter.ModifiedByUserId, "c.ModifiedBy", filter.IsOr)
            .DefaultDateFilter(filter.ModifiedDate, "c.ModifiedDate", filter.IsOr)
            .DefaultIntFilter(filter.ModifiedByUserIid, "MBU.UserNbr", filter.IsOr);
    }
        
    /// <summary>
    /// Adds TotalItems to the view columns, so rows from the paged query can carry the total item
    /// count alongside each item.
    /// </summary>
    private class PagedConfigurationItems : ViewConfigurationItem, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
