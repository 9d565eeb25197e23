/*
 * Stores and reads Microsoft application records in the Office365Applications table, building SQL
 * with SqlKata and running it with Dapper. Search starts from a wrapped base query that joins the
 * creator and modifier users. It then applies the caller's field filters, paging and sort
 * mappings, and turns each result row into a MicrosoftApplicationRow through
 * DecodeAndFilterPagedSqlResultData. GetById reuses Search with a single-Id filter. Delete runs
 * raw SQL that also records the initiating user through the audit-history procedure, and created
 * and modified dates come from the injected date interactor.
 */
using AutoMapper;
using Dapper;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Microsoft;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using LegacyEncoding = Obverel.Domain.Encoding.LegacyEncoding;
using QueriedMicrosoftApplication = Obverel.Domain.DataAccess.Models.Microsoft.QueriedMicrosoftApplication;

namespace Obverel.Domain.DataAccess.Repository.Microsoft;

/// <inheritdocs cref="IMicrosoftApplicationRepository"/>
public class MicrosoftApplicationRepository : DapperRepository, IMicrosoftApplicationRepository
{
    /// <summary>
    /// Table used by Create, Update and DoesExist; GetBaseQuery and Delete spell the same name out
    /// in their own SQL text.
    /// </summary>
    private const string _office365ApplicationsTableName = "Office365Applications";

    /// <summary>
    /// Maps sort options to result columns for AddPaging. The CertificateExpiration entry is a
    /// plain string, which relies on a conversion to SortMapping. AuthMethod is the one entry
    /// flagged Invert.
    /// </summary>
    private static readonly IDictionary<MicrosoftApplicationSortOptions, SortMapping> _sortMappings = new Dictionary<MicrosoftApplicationSortOptions, SortMapping>
    {
        [MicrosoftApplicationSortOptions.CertificateExpiration] = "CertificateExpirationUtc",
        [MicrosoftApplicationSortOptions.AuthMethod] = new SortMapping { SortValue = "AuthMethod", Invert = true }
    };

    /// <summary>
    /// Supplies the CreatedDate and ModifiedDate values written by Create and Update, instead of
    /// reading the system clock directly.
    /// </summary>
    private readonly IDateInteractor _dateInteractor;

    /// <inheritdocs cref="MicrosoftApplicationRepository"/>
    public MicrosoftApplicationRepository(IDbConnection connection, ILogger<MicrosoftApplicationRepository> logger, IDateInteractor dateInteractor)
        : base(connection, logger)
    {
        _dateInteractor = dateInteractor;
    }

    /// <inheritdoc/>
    public async Task<Paged<MicrosoftApplicationRow>> Search(AdvancedMicrosoftApplicationFilter filter)
    {
        // Order matters: first the wrapped base query, then AddFilters through the advanced
        // filter, then paging and sorting, so that filters and sorts can name the subquery's
        // aliased columns.
        var query = GetBaseQuery().AddAdvancedFilter(filter.Filter, AddFilters).AddPaging(filter, _sortMappings);
        var compiledQuery = Compile(query);
        // Rows are read as PagedQueriedMicrosoftApplication, which carries TotalItems, and each
        // one is converted by DecodeAndFilterPagedSqlResultData.
        return await _connection.QueryPagedResourceAsync<PagedQueriedMicrosoftApplication, MicrosoftApplicationRow>(compiledQuery, DecodeAndFilterPagedSqlResultData);
    }

    /// <inheritdoc/>
    public async Task<Guid> Create(MicrosoftApplicationRow applicationRow, string initiatingUserId)
    {
        // The key is generated here rather than read back from the database, so the same value is
        // inserted and returned.
        var id = Guid.NewGuid();
        // Only CreatedBy and CreatedDate are stamped on insert; the Modified columns are left
        // unset.
        var insertQuery = new Query(_office365ApplicationsTableName)
            .AsInsert(new
            {
                Id = id,
                Name = applicationRow.Name,
                AzureInstanceType = applicationRow.AzureInstanceType,
                TenantId = applicationRow.TenantId,
                ClientId = applicationRow.ClientId,
                ClientSecretId = applicationRow.ClientSecretId,
                AuthMethod = applicationRow.AuthMethod,
                CertificateId = applicationRow.CertificateId,
                CertificatePasswordId = applicationRow.CertificatePasswordId,
                CertificateExpirationUTC = applicationRow.CertificateExpirationUtc,
                CreatedBy = initiatingUserId,
                CreatedDate = _dateInteractor.GetNow()
            });
        var compiledQuery = Compile(insertQuery);
        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
        return id;
    }

    /// <inheritdoc/>
    public async Task Update(MicrosoftApplicationRow provider, string initiatingUserId)
    {
        // Every editable column is overwritten from provider, and only ModifiedBy and ModifiedDate
        // are stamped, so the Created columns keep their insert-time values. If no row has
        // provider.Id, nothing changes and no error is raised, since the affected-row count is
        // ignored.
        var updateQuery = new Query(_office365ApplicationsTableName)
            .Where("Id", provider.Id)
            .AsUpdate(new
            {
                Name = provider.Name,
                AzureInstanceType = provider.AzureInstanceType,
                TenantId = provider.TenantId,
                ClientId = provider.ClientId,
                ClientSecretId = provider.ClientSecretId,
                AuthMethod = provider.AuthMethod,
                CertificateId = provider.CertificateId,
                CertificatePasswordId = provider.CertificatePasswordId,
                CertificateExpirationUTC = provider.CertificateExpirationUtc,
                ModifiedBy = initiatingUserId,
                ModifiedDate = _dateInteractor.GetNow()
            });
        var compiledQuery = Compile(updateQuery);
        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <inheritdoc/>
    public async Task Delete(Guid id, string initiatingUserId)
    {
        // The OUTPUT clause copies each deleted Id, tagged with the table name, into a
        // ctAdminAuditHistory_RowKeys table variable. That variable is passed with the initiating
        // user id to spAdminAuditHistory_SetInitiatingUserIdForDeletes. When no row matches @id,
        // the variable is empty but the procedure still runs.
        var deleteQuery = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [Office365Applications]
                OUTPUT 'Office365Applications' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @rowKeysDeleted
                WHERE [Office365Applications].[Id] = @id;
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";
        // Dapper binds @id and @initiatingUserId from the anonymous object's property names.
        await _connection.ExecuteAsync(deleteQuery, new { id, initiatingUserId });
    }

    /// <inheritdoc/>
    public async Task<MicrosoftApplicationRow?> GetById(Guid id) => (await Search(new AdvancedMicrosoftApplicationFilter
    {
        Filter = new MicrosoftApplicationFilter
        {
            Id = new Obverel.Domain.Models.Filters.FieldFilters.GuidFilter
            {
                Type = Obverel.Domain.Models.Filters.FieldFilters.GuidMatchType.Is,
                Values = new List<Guid>() { id }
            }
        }
    })).Items.SingleOrDefault();

    /// <inheritdoc/>
    public async Task<bool> DoesExist(Guid id)
    {
        // Counts the matching rows rather than fetching them.
        var query = new Query(_office365ApplicationsTableName)
            .AsCount()
            .Where("Id", (object)id);
        var compiledQuery = Compile(query);
        var count = await _connection.ExecuteScalarAsync<int>(compiledQuery.Sql, compiledQuery.NamedBindings);
        // A count of one or more means the application exists; zero gives false.
        return 1 <= count;
    }

    /// <inheritdoc/>
    public async Task<bool> DoesExistInActiveState(Guid id) => await DoesExist(id);

    /// <summary>
    /// Selects the application columns plus the creator's and modifier's user number and display
    /// name. The left joins keep applications whose CreatedBy or ModifiedBy has no matching Users
    /// row, with null user columns.
    /// </summary>
    private static Query GetBaseQuery()
    {
        // In the CASE below, AzureInstanceType 2 yields 'China', 4 yields 'US Government', and any
        // other value, including null, yields 'Public'.
        var joinQuery = new Query("Office365Applications AS O365")
            .Select(
                "O365.Id",
                "O365.Name",
                "O365.AzureInstanceType",
                "O365.TenantId",
                "O365.ClientId",
                "O365.AuthMethod",
                "O365.ClientSecretId",
                "O365.CertificateId",
                "O365.CertificatePasswordId",
                "O365.CertificateExpirationUTC",
                "O365.CreatedBy AS CreatedByUserId",
                "CU.UserNbr AS CreatedByUserIid",
                "CU.DisplayName AS CreatedByUserName",
                "O365.CreatedDate AS CreatedDate",
                "O365.ModifiedBy AS ModifiedByUserId",
                "MU.UserNbr AS ModifiedByUserIid",
                "MU.DisplayName AS ModifiedByUserName",
                "O365.ModifiedDate AS ModifiedDate")
            // translate the Azure Instance type to a name that can be filtered and sorted
            .SelectRaw("CASE O365.AzureInstanceType WHEN 2 THEN 'China' WHEN 4 THEN 'US Government' ELSE 'Public' END AS AzureInstanceTypeName")
            .LeftJoin("Users AS CU", "O365.CreatedBy", "CU.UserID")
            .LeftJoin("Users AS MU", "O365.ModifiedBy", "MU.UserID");
        // Wrapping the joined select as subquery o3a lets WHERE and ORDER BY refer to aliases such
        // as AzureInstanceTypeName and CreatedByUserName. SQL does not allow those clauses to use
        // a SELECT's own aliases.
        return new Query().From(joinQuery, "o3a");
    }

    /// <summary>
    /// Adds one clause per filter field against the o3a column names. The creator and modifier
    /// filters receive the user id, number and name columns together, plus the Encode of the same
    /// legacy encoder whose Decode is applied to those names when rows are read.
    /// </summary>
    private static Query AddFilters(Query queryDefinition, MicrosoftApplicationFilter filter) => queryDefinition
        .DefaultGuidFilter(filter.Id, "Id")
        .DefaultStringFilter(filter.Name, "Name")
        .DefaultEnumFilter(filter.AuthMethod, "AuthMethod")
        .DefaultStringFilter(filter.TenantId, "TenantId")
        .DefaultStringFilter(filter.ClientId, "ClientId")
        .DefaultStringFilter(filter.AzureInstanceTypeName, "AzureInstanceTypeName")
        .DefaultDateFilter(filter.CertificateExpiration, "CertificateExpirationUtc")
        .AddReferencedEntityStringFilter(filter.CreatedByUser, "CreatedByUserId", "CreatedByUserIid", "CreatedByUserName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
        .DefaultDateFilter(filter.CreatedDate, "CreatedDate")
        .AddReferencedEntityStringFilter(filter.ModifiedByUser, "ModifiedByUserId", "ModifiedByUserIid", "ModifiedByUserName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
        .DefaultDateFilter(filter.ModifiedDate, "ModifiedDate");

    /// <summary>
    /// Converts one queried row; a row whose Id is Guid.Empty yields null instead of a
    /// MicrosoftApplicationRow.
    /// </summary>
    protected MicrosoftApplicationRow? DecodeAndFilterPagedSqlResultData(QueriedMicrosoftApplication queriedApplication)
    {
        if (queriedApplication.Id == Guid.Empty) return null;
        // Name and the user names go through different legacy decoders. CreatedByUser or
        // ModifiedByUser is null only when the stored CreatedBy or ModifiedBy id is null or empty.
        // A non-empty id without a matching Users row still yields an entity, built from whatever
        // the left join returned.
        return new MicrosoftApplicationRow
        {
            Id = queriedApplication.Id,
            Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(queriedApplication.Name),
            AzureInstanceType = queriedApplication.AzureInstanceType,
            TenantId = queriedApplication.TenantId,
            ClientId = queriedApplication.ClientId,
            AuthMethod = queriedApplication.AuthMethod,
            ClientSecretId = queriedApplication.ClientSecretId,
            CertificateId = queriedApplication.CertificateId,
            CertificatePasswordId = queriedApplication.CertificatePasswordId,
            CertificateExpirationUtc = queriedApplication.CertificateExpirationUtc,
            CreatedByUser = string.IsNullOrEmpty(queriedApplication.CreatedByUserId) ? null : new ReferencedEntity<string, int>
            {
                Id = queriedApplication.CreatedByUserId,
                Iid = queriedApplication.CreatedByUserIid,
                Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedApplication.CreatedByUserName)
            },
            CreatedDate = queriedApplication.CreatedDate,
            ModifiedByUser = string.IsNullOrEmpty(queriedApplication.ModifiedByUserId) ? null : new ReferencedEntity<string, int>
            {
                Id = queriedApplication.ModifiedByUserId,
                Iid = queriedApplication.ModifiedByUserIid,
                Name = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(queriedApplication.ModifiedByUserName)
            },
            ModifiedDate = queriedApplication.ModifiedDate,
        };
    }

    /// <summary>
    /// Adds TotalItems to the queried columns to satisfy IPagedSql, so a total-count column
    /// returned with the page rows has a property to map onto.
    /// </summary>
    protected class PagedQueriedMicrosoftApplication : QueriedMicrosoftApplication, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
