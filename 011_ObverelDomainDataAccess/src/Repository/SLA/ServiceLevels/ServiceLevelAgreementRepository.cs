using System.Data;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using Dapper;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.SLA.ServiceLevels;

/// <summary>
/// Repository for service level agreements.
/// </summary>
public class ServiceLevelAgreementRepository(
    IDbConnection connection,
    ILogger<ServiceLevelAgreementRepository> logger)
    : DapperRepository(connection, logger), IServiceLevelAgreementRepository
{
    /// <summary>
    /// Searches service level agreements based on the specified filter.
    /// </summary>
    /// <param name="filter">The filter criteria for searching service level agreements.</param>
    /// <returns>A task representing the paged result of service level agreements.</returns>
    public async Task<Paged<ViewServiceLevelAgreement>> Search(ServiceLevelAgreementRootFilter filter)
    {
        // Only Id is mapped as a sort option.
        var sqlResult = Compile(GetBaseQuery()
            .AddAdvancedFilter(filter.Filter, AddAdvancedFilters)
            .AddPaging(filter,
                new Dictionary<ServiceLevelAgreementSortOptions, string>
                {
                    { ServiceLevelAgreementSortOptions.Id, "Id" }
                }));


        // Rows are read into PagedServiceLevelAgreements so that TotalItems can be filled, then
        // passed through the transform below.
        return await _connection.QueryPagedResourceAsync<PagedServiceLevelAgreements, ViewServiceLevelAgreement>(
            sqlResult, ServiceLevelAgreementDecodeTransform);
    }

    /// <summary>
    /// Gets the base query for searching service level agreements.
    /// </summary>
    /// <returns>The base query for searching service level agreements.</returns>
    private static Query GetBaseQuery()
    {
        // The aliases chosen here must match the ViewServiceLevelAgreement property names, and the
        // sla prefix must match the column names used in AddAdvancedFilters.
        return new Query("ServiceLevelAgreements AS sla")
            .Select("sla.SLAID as Id",
                "sla.SLID as ServiceLevelIid",
                "sla.ClientType as ClientType",
                "sla.ClientID as ClientIid",
                "sla.DefaultSeverityID as DefaultSeverityIid",
                "sla.ServiceStartDate as StartDate",
                "sla.ServiceEndDate as EndDate",
                "sla.CreatedBy as CreatedBy",
                "sla.CreatedDate as CreatedDate",
                "sla.ModifiedBy as ModifiedBy",
                "sla.ModifiedDate as ModifiedDate")
            .WithCreatedByUserNumber("sla.CreatedBy", "CreatedByUserIid")
            .WithModifiedByUserNumber("sla.ModifiedBy", "ModifiedByUserIid");
    }

    /// <summary>
    /// Adds advanced filters to the query.
    /// </summary>
    private static Query AddAdvancedFilters(Query query, ServiceLevelAgreementFilter filter)
    {
        // Every condition is joined with the same filter.IsOr, so within one filter they are all
        // AND-ed or all OR-ed.
        return query
            .DefaultIntFilter(filter.Id, "sla.SLAID", filter.IsOr)
            .DefaultIntFilter(filter.ServiceLevelIid, "sla.SLID", filter.IsOr)
            .DefaultStringFilter(filter.ClientType, "sla.ClientType", filter.IsOr)
            .DefaultIntFilter(filter.ClientIid, "sla.ClientID", filter.IsOr)
            .DefaultIntFilter(filter.SeverityIid, "sla.DefaultSeverityID", filter.IsOr)
            .DefaultDateFilter(filter.StartDate, "sla.ServiceStartDate", filter.IsOr)
            .DefaultDateFilter(filter.EndDate, "sla.ServiceEndDate", filter.IsOr)
            .DefaultDateFilter(filter.CreatedDate, "sla.CreatedDate", filter.IsOr)
            .DefaultDateFilter(filter.ModifiedDate, "sla.ModifiedDate", filter.IsOr)
            .WithCreatedByFilter(filter.CreatedByUserIid, filter.IsOr)
            .WithModifiedByFilter(filter.ModifiedByUserIid, filter.IsOr);
    }

    /// <summary>
    /// Creates a new service level agreement.
    /// </summary>
    /// <param name="serviceLevelAgreement">The service level agreement to create.</param>
    /// <param name="initiatingUserId">The ID of the user initiating the creation.</param>
    /// <returns>The ID of the created service level agreement.</returns>
    public async Task<int> Create(CreateServiceLevelAgreement serviceLevelAgreement, string initiatingUserId)
    {
        // Passing true to AsInsert makes SqlKata return the new identity, which ExecuteScalarAsync
        // reads as the created id.
        var sqlResult = Compile(
            new Query("ServiceLevelAgreements")
                .AsInsert(new
                {
                    SLID = serviceLevelAgreement.ServiceLevelIid,
                    ClientType = serviceLevelAgreement.ClientType,
                    ClientID = serviceLevelAgreement.ClientIid,
                    DefaultSeverityID = serviceLevelAgreement.SeverityIid,
                    ServiceStartDate = serviceLevelAgreement.StartDate,
                    ServiceEndDate = serviceLevelAgreement.EndDate,
                    CreatedBy = initiatingUserId,
                    CreatedDate = DateTime.Now
                }, true));

        return await _connection.ExecuteScalarAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
    }

    /// <summary>
    /// Updates a service level agreement.
    /// </summary>
    /// <param name="serviceLevelAgreement">The service level agreement to update.</param>
    /// <param name="initiatingUserId">The ID of the user initiating the update.</param>
    public async Task Update(UpdateServiceLevelAgreement serviceLevelAgreement, string initiatingUserId)
    {
        // Every listed column is overwritten, including with null values. CreatedBy and
        // CreatedDate are left as they were. If no row has this SLAID, nothing changes and no
        // error is raised.
        var sqlResult = Compile(new Query("ServiceLevelAgreements")
            .AsUpdate(new
            {
                SLID = serviceLevelAgreement.ServiceLevelIid,
                ClientType = serviceLevelAgreement.ClientType,
                ClientID = serviceLevelAgreement.ClientIid,
                DefaultSeverityID = serviceLevelAgreement.SeverityIid,
                ServiceStartDate = serviceLevelAgreement.StartDate,
                ServiceEndDate = serviceLevelAgreement.EndDate,
                ModifiedBy = initiatingUserId,
                ModifiedDate = DateTime.Now
            })
            .Where("SLAID", serviceLevelAgreement.Id));

        await _connection.ExecuteAsync(sqlResult.Sql, sqlResult.NamedBindings);
    }

    /// <summary>
    /// Deletes a service level agreement.
    /// </summary>
    /// <param name="id">The ID of the service level agreement to delete.</param>
    /// <param name="initiatingUserId">The ID of the user initiating the deletion.</param>
    public async Task Delete(int id, string initiatingUserId)
    {
        // OUTPUT copies each deleted key into the table variable so the audit procedure can
        // attribute the delete to initiatingUserId. If no row matches, the variable is empty and
        // nothing is deleted.
        const string sql = """

                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [ServiceLevelAgreements]
                OUTPUT 'ServiceLevelAgreements' AS ChangedTable, [DELETED].[SLAID] AS RowKey INTO @rowKeysDeleted
                WHERE [ServiceLevelAgreements].[SLAID] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted
        """;

        // Both values are sent as parameters, not spliced into the SQL text.
        await _connection.ExecuteAsync(sql, new { id, initiatingUserId });
    }

    /// <summary>
    /// Transforms an encoded service level agreement to a view service level agreement.
    /// </summary>
    /// <param name="encodedServiceLevelAgreement">The encoded service level agreement.</param>
    /// <returns>The view service level agreement.</returns>
    private static ViewServiceLevelAgreement ServiceLevelAgreementDecodeTransform(
        PagedServiceLevelAgreements encodedServiceLevelAgreement)
    {
        // A row whose Id is 0 yields null instead of an item.
        if (encodedServiceLevelAgreement.Id == 0) return null;

        // Values are copied as stored. Create and Update here encode none of these fields, so
        // nothing needs decoding.
        return new ViewServiceLevelAgreement
        {
            Id = encodedServiceLevelAgreement.Id,
            ServiceLevelIid = encodedServiceLevelAgreement.ServiceLevelIid,
            ClientType = encodedServiceLevelAgreement.ClientType,
            ClientIid = encodedServiceLevelAgreement.ClientIid,
            DefaultSeverityIid = encodedServiceLevelAgreement.DefaultSeverityIid,
            StartDate = encodedServiceLevelAgreement.StartDate,
            EndDate = encodedServiceLevelAgreement.EndDate,
            CreatedBy = encodedServiceLevelAgreement.CreatedBy,
            CreatedByUserIid = encodedServiceLevelAgreement.CreatedByUserIid,
            CreatedDate = encodedServiceLevelAgreement.CreatedDate,
            ModifiedBy = encodedServiceLevelAgreement.ModifiedBy,
            ModifiedByUserIid = encodedServiceLevelAgreement.ModifiedByUserIid,
            ModifiedDate = encodedServiceLevelAgreement.ModifiedDate
        };
    }

    /// <summary>
    /// Represents a paged service level agreement.
    /// </summary>
    private class PagedServiceLevelAgreements : ViewServiceLevelAgreement, IPagedSql
    {
        /// <summary>
        /// Gets or sets the total number of items.
        /// </summary>
        public int TotalItems { get; set; }
    }
}
