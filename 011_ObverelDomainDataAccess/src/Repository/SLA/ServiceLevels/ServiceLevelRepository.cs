/*
 * Reads and writes rows of the ServiceLevels table by building SqlKata queries, compiling them
 * with the base class's Compile and running them through Dapper on the injected connection. Search
 * starts from GetBaseQuery, applies AddFilters and paging, then maps each row through
 * ServiceLevelDecodeTransform. Name and Comment are encoded with StringAsDoubledApostropheHtml on
 * insert, on update and in their filters, and decoded on read, so stored text and filter values
 * are compared in the same encoded form. Create and Update stamp the initiating user and time,
 * while Delete hands the user to an audit procedure.
 */
using System.Data;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.ServiceLevels;
using Dapper;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.SLA.ServiceLevels;

/// <summary>
/// Repository for service levels.
/// </summary>
public class ServiceLevelRepository(
    IDbConnection connection,
    ILogger<ServiceLevelRepository> logger)
    : DapperRepository(connection, logger), IServiceLevelRepository
{
    /// <summary>
    /// Searches paged.
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <returns></returns>
    public async Task<Paged<ViewServiceLevel>> Search(ServiceLevelRootFilter filter)
    {
        // The sort map has a single entry, tying the Id option to the Id alias selected in
        // GetBaseQuery.
        var sqlResult = Compile(GetBaseQuery()
            .AddAdvancedFilter(filter.Filter, AddFilters)
            .AddPaging(filter,
                new Dictionary<ServiceLevelSortOptions, string>
                {
                    { ServiceLevelSortOptions.Id, "Id" }
                }));

        // Rows are read into PagedServiceLevels, which adds TotalItems through IPagedSql, and each
        // row is turned into a ViewServiceLevel by ServiceLevelDecodeTransform.
        return await _connection.QueryPagedResourceAsync<PagedServiceLevels, ViewServiceLevel>(
            sqlResult, ServiceLevelDecodeTransform);
    }

    /// <summary>
    /// Creates the specified service level.
    /// </summary>
    /// <param name="serviceLevel">The service level.</param>
    /// <param name="initiatingUserId">The initiating user id.</param>
    /// <returns></returns>
    public async Task<int> Create(ServiceLevelBase serviceLevel, string initiatingUserId)
    {
        // Passing true to AsInsert makes SqlKata append a select of the new identity, which
        // ExecuteScalarAsync then reads back as the int result.
        var sqlResult = Compile(
            new Query("ServiceLevels")
                .AsInsert(new
                {
                    ServiceLevel = StringAsDoubledApostropheHtml.Encode(serviceLevel.Name),
                    DisplayOrder = serviceLevel.DisplayOrder,
                    Comment = StringAsDoubledApostropheHtml.Encode(serviceLevel.Comment),
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now
                }, true));

        return await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
    }

    /// <summary>
    /// Updates the specified service level.
    /// </summary>
    /// <param name="serviceLevel">The service level.</param>
    /// <param name="initiatingUserId">The initiating user id.</param>
    public async Task Update(UpdateServiceLevel serviceLevel, string initiatingUserId)
    {
        // Only Name, Comment, DisplayOrder and the modified stamps are written, so CreatedBy and
        // CreatedDate keep their insert values; an Id that matches no SLID changes nothing and
        // raises no error here.
        var sqlResult = Compile(new Query("ServiceLevels")
            .AsUpdate(new
            {
                ServiceLevel = StringAsDoubledApostropheHtml.Encode(serviceLevel.Name),
                Comment = StringAsDoubledApostropheHtml.Encode(serviceLevel.Comment),
                DisplayOrder = serviceLevel.DisplayOrder,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now
            })
            .Where("SLID", serviceLevel.Id));

        await _connection.ExecuteAsync(sqlResult.Sql, sqlResult.NamedBindings);
    }

    /// <summary>
    /// Deletes the specified identifier.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="initiatingUserId">The initiating user id.</param>
    public async Task Delete(int id, string initiatingUserId)
    {
        // The OUTPUT clause collects the SLID of each row actually deleted into a table variable,
        // and only then is the audit procedure run with those keys and the user; an unknown id
        // leaves the variable empty.
        const string sql = """

                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [ServiceLevels]
                OUTPUT 'ServiceLevels' AS ChangedTable, [DELETED].[SLID] AS RowKey INTO @rowKeysDeleted
                WHERE [ServiceLevels].[SLID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted
        """;

        // Dapper binds the anonymous object's id and initiatingUserId properties to the @id and
        // @initiatingUserId parameters by name.
        await _connection.ExecuteAsync(sql, new { id, initiatingUserId });
    }

    /// <summary>
    /// Determines whether all specified service levels exist.
    /// </summary>
    public async Task<bool> DoAllExist(List<int> serviceLevelIds)
    {
        // An empty or null list gives false rather than a vacuous true.
        if (serviceLevelIds == null || serviceLevelIds.Count == 0)
        {
            return false;
        }

        var sqlResult = Compile(new Query("ServiceLevels")
            .AsCount()
            .WhereIn("SLID", serviceLevelIds));

        // The count of matching rows must equal the list length, so a repeated id fails the check:
        // for [3, 3] with SLID 3 present, COUNT returns 1 against a list count of 2 and the result
        // is false.
        return await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings) == serviceLevelIds.Count;
    }

    /// <summary>
    /// Decodes the transform.
    /// </summary>
    /// <param name="encodedServiceLevel">The encoded service level.</param>
    /// <returns></returns>
    private static ViewServiceLevel ServiceLevelDecodeTransform(PagedServiceLevels encodedServiceLevel)
    {
        // A row whose Id is 0 is treated as no record and yields null.
        if (encodedServiceLevel.Id == 0)
        {
            return null;
        }

        // Name and Comment are decoded here to undo the encoding applied in Create and Update.
        return new ViewServiceLevel
        {
            Id = encodedServiceLevel.Id,
            Name = StringAsDoubledApostropheHtml.Decode(encodedServiceLevel.Name),
            Comment = StringAsDoubledApostropheHtml.Decode(encodedServiceLevel.Comment),
            DisplayOrder = encodedServiceLevel.DisplayOrder,
            CreatedBy = encodedServiceLevel.CreatedBy,
            CreatedByUserIid = encodedServiceLevel.CreatedByUserIid,
            CreatedDate = encodedServiceLevel.CreatedDate,
            ModifiedBy = encodedServiceLevel.ModifiedBy,
            ModifiedByUserIid = encodedServiceLevel.ModifiedByUserIid,
            ModifiedDate = encodedServiceLevel.ModifiedDate
        };
    }

    /// <summary>
    /// Gets the Base query.
    /// </summary>
    /// <returns></returns>
    private static Query GetBaseQuery()
    {
        // SqlKata expands the braces into one aliased column per entry, and the aliases match the
        // view's property names so Dapper can map the row.
        return new Query("ServiceLevels AS s")
            .Select("s.{SLID AS Id, ServiceLevel AS Name, Comment, DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
            .WithCreatedByUserNumber("s.CreatedBy", "CreatedByUserIid")
            .WithModifiedByUserNumber("s.ModifiedBy", "ModifiedByUserIid");
    }

    /// <summary>
    /// Adds the filters.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <param name="filter">The filter.</param>
    /// <returns></returns>
    private static Query AddFilters(Query query, ServiceLevelFilter filter)
    {
        // Id and Iid both filter s.SLID with the same IsOr setting; Name and Comment values are
        // encoded before comparison because the stored text is encoded.
        return query
            .DefaultIntFilter(filter.Id, "s.SLID", filter.IsOr)
            .DefaultIntFilter(filter.Iid, "s.SLID", filter.IsOr)
            .DefaultStringFilter(filter.Name, "s.ServiceLevel", StringAsDoubledApostropheHtml.Encode,
                filter.IsOr)
            .DefaultStringFilter(filter.Comment, "s.Comment", StringAsDoubledApostropheHtml.Encode,
                filter.IsOr)
            .DefaultFloatFilter(filter.DisplayOrder, "s.DisplayOrder", filter.IsOr)
            .DefaultDateFilter(filter.CreatedDate, "s.CreatedDate", filter.IsOr)
            .DefaultDateFilter(filter.ModifiedDate, "s.ModifiedDate", filter.IsOr)
            .WithCreatedByFilter(filter.CreatedByUserIid, filter.IsOr)
            .WithModifiedByFilter(filter.ModifiedByUserIid, filter.IsOr);
    }

    /// <summary>
    /// Represents a paged service level.
    /// </summary>
    private class PagedServiceLevels : ViewServiceLevel, IPagedSql
    {
        /// <summary>
        /// Holds the total row count that the paged result carries alongside the current page.
        /// </summary>
        public int TotalItems { get; set; }
    }
}
