/*
 * Stores OAuth provider settings in the OAuthProviders table. Reads, updates and existence checks
 * build SqlKata queries, turn them into SQL text plus named bindings with the inherited Compile,
 * and run them with Dapper. Get, GetById and GetPaged all go through the shared AddFilters, so
 * they accept the same filter fields. Create and Delete use hand-written SQL instead: Create reads
 * back the Id the database generates, and Delete hands the deleted keys to an audit procedure.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;
using Microsoft.Extensions.Logging;
using SqlKata;
using Dapper;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.OAuth;

public class OAuthProviderRepository(IDbConnection connection, ILogger<OAuthProviderRepository> logger)
    : DapperRepository(connection, logger), IOAuthProviderRepository
{
    private const string _oAuthProvidersTableName = "OAuthProviders";

    public async Task<IEnumerable<OAuthProviderRow>> Get(OAuthProviderFilter filter)
    {
        var queryDefinition = new Query(_oAuthProvidersTableName).Select();

        AddFilters(filter, queryDefinition);

        var sqlResult = Compile(queryDefinition);

        var providers = await ExecuteQuery<OAuthProviderRow>(sqlResult.Sql, sqlResult.NamedBindings);

        return providers;
    }

    public async Task<OAuthProviderRow?> GetById(Guid id)
    {
        var queryDefinition = new Query(_oAuthProvidersTableName).Select();
        // Reuses the filter path with a single-value MatchAny Guid filter, so the result is the
        // row whose Id equals id, or null when none matches.
        AddFilters(new OAuthProviderFilter { Id = new() { Type = Obverel.Domain.Models.Filters.FieldFilters.GuidMatchType.MatchAny, Values = [id] } }, queryDefinition);

        var sqlResult = Compile(queryDefinition);

        return await QuerySingleOrDefaultAsync<OAuthProviderRow>(sqlResult.Sql, sqlResult.NamedBindings);
    }

    public async Task<Paged<OAuthProviderRow>> GetPaged(OAuthProviderFilter filter)
    {
        var queryDefinition = new Query(_oAuthProvidersTableName).Select();

        AddFilters(filter, queryDefinition);
        queryDefinition = queryDefinition.AddPaging<OAuthProviderSortOptions>(filter);

        var sqlResult = Compile(queryDefinition);

        // The selector maps any row whose Id is Guid.Empty to null before the paged result is
        // built.
        var pagedResult = await _connection.QueryPagedResourceAsync<OAuthProviderRow>(sqlResult, resource => resource.Id != Guid.Empty ? resource : null);

        return pagedResult;
    }

    public async Task<OAuthProviderRow> Create(OAuthProviderRow provider)
    {
        // The INSERT leaves out Id, so the database supplies it. OUTPUT INTO a table variable,
        // followed by SELECT TOP 1, reads the new Id back; SQL Server rejects a bare OUTPUT clause
        // on a table with enabled triggers. ModifiedDate comes from GETDATE().
        const string inserted = 
            """
            DECLARE @Inserted TABLE (Id UNIQUEIDENTIFIER)

                INSERT INTO [OAuthProviders] ([Name], [ClientId], [ClientSecretId], [AuthenticationProviderTypeId], [ModifiedBy], [ModifiedDate])
                OUTPUT [INSERTED].[Id] INTO @Inserted
                VALUES (@Name, @ClientId, @ClientSecretId, @AuthenticationProviderTypeId, @ModifiedBy, GETDATE());

                SELECT TOP 1 [Id] FROM @Inserted
            """;

        // Only Id is written back onto provider, and the same instance is returned, so its
        // ModifiedDate still holds the caller's value rather than the server time.
        provider.Id = await _connection.ExecuteScalarAsync<Guid>(inserted, new
        {
            provider.Name,
            provider.ClientId,
            provider.ClientSecretId, 
            provider.AuthenticationProviderTypeId,
            provider.ModifiedBy
        });

        return provider;
    }

    /// <summary>
    /// Overwrites every listed column, including RefreshTokenId and ModifiedDate, with the caller's
    /// values. An Id with no matching row updates nothing, and provider is still returned.
    /// AuthenticationProviderTypeId is cast to int so that it binds as a number.
    /// </summary>
    public async Task<OAuthProviderRow> Update(OAuthProviderRow provider)
    {
        var queryDefinition = new Query(_oAuthProvidersTableName)
            .Where("Id", provider.Id)
            .AsUpdate(new
            {
                provider.ClientId,
                provider.Name,
                provider.ClientSecretId,
                provider.RefreshTokenId,
                AuthenticationProviderTypeId = (int)provider.AuthenticationProviderTypeId,
                provider.ModifiedBy, 
                provider.ModifiedDate
            });

        var sqlResult = Compile(queryDefinition);

        await _connection.ExecuteAsync(sqlResult.Sql, sqlResult.NamedBindings);

        return provider;
    }

    /// <summary>
    /// Changes only RefreshTokenId and leaves ModifiedBy and ModifiedDate as they were.
    /// </summary>
    public async Task UpdateRefreshToken(Guid providerId, Guid refreshTokenId)
    {
        var queryDefinition = new Query(_oAuthProvidersTableName)
            .Where("Id", providerId)
            .AsUpdate(new
            {
                RefreshTokenId = refreshTokenId
            });

        var sqlResult = Compile(queryDefinition);

        await _connection.ExecuteAsync(sqlResult.Sql, sqlResult.NamedBindings);
    }

    public async Task Delete(Guid id, string initiatingUserId)
    {
        // The DELETE outputs the table name and the deleted Id into a ctAdminAuditHistory_RowKeys
        // table variable. spAdminAuditHistory_SetInitiatingUserIdForDeletes then receives that set
        // together with initiatingUserId; an unknown id gives it an empty set.
        var adminHistoryPartWithOutput =
            """
            DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
            DELETE FROM [OAuthProviders]
            OUTPUT 'OAuthProviders' AS ChangedTable, [DELETED].[Id] AS RowKey INTO @rowKeysDeleted
            WHERE [OAuthProviders].[Id] = @id;
            EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted
            """;

        await _connection.ExecuteAsync(adminHistoryPartWithOutput, new
        {
            id,
            initiatingUserId,
        });
    }

    public async Task<bool> DoesExist(Guid id)
    {
        var queryDefinition = new Query(_oAuthProvidersTableName)
            .AsCount()
            .Where("Id", id);

        var compiledQuery = Compile(queryDefinition);

        var count = await _connection.ExecuteScalarAsync<int>(compiledQuery.Sql, compiledQuery.NamedBindings);
        // Any count of one or more means a provider with this Id exists.
        return count >= 1;
    }

    /// <summary>
    /// Gives the same answer as DoesExist and adds no condition on state.
    /// </summary>
    public async Task<bool> DoesExistInActiveState(Guid id) => await DoesExist(id);

    private static void AddFilters(OAuthProviderFilter filter, Query queryDefinition)
    {
        // Each Default*Filter call adds the conditions for one filter field. The chain's return
        // value is discarded, so this relies on the calls changing queryDefinition in place;
        // GetPaged, by contrast, keeps the query that AddPaging returns.
        queryDefinition
            .DefaultGuidFilter(filter.Id, "Id")
            .DefaultStringFilter(filter.Name, "Name")
            .DefaultStringFilter(filter.ClientId, "ClientId")
            .DefaultIntFilter(filter.AuthenticationProviderTypeId, "AuthenticationProviderTypeId")
            .DefaultGuidFilter(filter.RefreshTokenId, "RefreshTokenId")
            .DefaultStringFilter(filter.ModifiedBy, "ModifiedBy")
            .DefaultDateFilter(filter.ModifiedDate, "ModifiedDate");
    }
}
