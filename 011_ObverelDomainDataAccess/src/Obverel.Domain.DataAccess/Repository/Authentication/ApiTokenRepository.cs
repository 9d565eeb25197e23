/*
 * Stores, looks up, lists and deletes API tokens in the ApiTokens table, building each statement
 * with SqlKata and running it through Dapper on the shared connection. Each method builds a Query,
 * turns it into SQL and named bindings with the base class's Compile, and hands both to the
 * connection. Get and GetPaged share GetBaseQuery and AddFilters, so listing and paging return the
 * same columns under the same filter rules. GetPaged also adds paging and maps each row through
 * FilterNullTokens.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models.Api;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Authentication;

public class ApiTokenRepository : DapperRepository, IApiTokenRepository
{
    public ApiTokenRepository(IDbConnection connection, ILogger<ApiTokenRepository> logger) 
        : base(connection, logger)
    {
    }

    public Task<TokenForValidation?> GetUserForToken(Byte[] token)
    {
        // Matches the raw token bytes exactly and joins Users, so one row gives the user number,
        // user ID and expiry. Because this is an inner join, a token whose UserNumber has no Users
        // row is not found.
        var query = new Query("ApiTokens AS AT")
            .Select("U.{UserNbr,UserId}", "AT.ExpirationDate")
            .Join("Users AS U", "U.UserNbr", "AT.UserNumber")
            .Where("AT.TokenData", token);
        var sqlResult = Compile(query);

        // Dapper's QuerySingleOrDefaultAsync yields null when no token matches and throws if more
        // than one row matches.
        return _connection.QuerySingleOrDefaultAsync<TokenForValidation>(sqlResult.Sql, sqlResult.NamedBindings);

    }
    
    public async Task CreateTokenForUser(CreatedApiToken tokenToCreate, string initiatingUserId)
    {
        // The caller's ID is recorded as ModifiedBy, and ModifiedDate is stamped in UTC at insert
        // time.
        var insertQuery = new Query("ApiTokens")
            .AsInsert(new
            {
                tokenToCreate.Id, 
                tokenToCreate.UserNumber,
                tokenToCreate.Name, 
                tokenToCreate.ExpirationDate,
                tokenToCreate.TokenData,
                ModifiedBy = initiatingUserId, 
                ModifiedDate = DateTime.UtcNow
            });
        var insertCompiledQuery = this.Compile(insertQuery);
        // The insert returns no row, so the int result is discarded and the call only runs the
        // statement.
        await _connection.QueryFirstOrDefaultAsync<int>(
            insertCompiledQuery.Sql,
            insertCompiledQuery.NamedBindings);
        return;

    }

    public async Task<IEnumerable<ApiToken>> Get(ApiTokenFilter filter)
    {
        var query = GetBaseQuery();
        // AddFilters returns nothing, so its filters take effect only through changes to this same
        // Query instance.
        AddFilters(filter, query);

        var compiled = this.Compile(query);

        var items = await this._connection.QueryAsync<ApiToken>(compiled.Sql, compiled.NamedBindings);
        return items;
    }
    
    public async Task<Paged<ApiToken>> GetPaged(ApiTokenFilter filter)
    {
        var query = GetBaseQuery();
        AddFilters(filter, query);

        // Unlike AddFilters, AddPaging's return value is assigned back to query.
        query = query.AddPaging(filter);

        var compiled = Compile(query);

        // FilterNullTokens is applied to every row that comes back from the paged query.
        var items = await this._connection.QueryPagedResourceAsync(compiled, FilterNullTokens());
        return new Paged<ApiToken>(items.TotalItems, items.Items);
    }

    private static Func<PagedApiToken, ApiToken?> FilterNullTokens()
    {
        // A row whose Id is Guid.Empty maps to null. Any other row has its listed fields copied
        // into a new ApiToken, so the result is never the PagedApiToken subtype carrying
        // TotalItems.
        return found => found.Id == Guid.Empty 
            ? null
            : new ApiToken
            {
                UserNumber = found.UserNumber,
                Name = found.Name,
                ExpirationDate = found.ExpirationDate,
                ModifiedDate = found.ModifiedDate,
                ModifiedBy = found.ModifiedBy,
                Id = found.Id,
                UserId = found.UserId,
                UserName = found.UserName,
                ModifiedByUserNumber = found.ModifiedByUserNumber,
            };
    }
    private static void AddFilters(ApiTokenFilter filter, Query queryDefinition)
    {
        // The CreatedDate filter is compared against AT.ModifiedDate, the only timestamp
        // CreateTokenForUser writes. The user-name filter matches the joined U.DisplayName.
        queryDefinition
            .DefaultIntFilter(filter.UserNumber, "AT.UserNumber")
            .DefaultGuidFilter(filter.Id, "AT.Id")
            .DefaultIntFilter(filter.UserNumber, "AT.UserNumber")
            .DefaultStringFilter(filter.UserName, "U.DisplayName")
            .DefaultStringFilter(filter.Name, "AT.Name")
            .DefaultDateFilter(filter.ExpirationDate, "AT.ExpirationDate")
            .DefaultDateFilter(filter.CreatedDate, "AT.ModifiedDate");
    }
    
    /// <summary>
    /// Uses a left join, unlike GetUserForToken, so tokens without a matching user still appear
    /// with null UserId and UserName. TokenData is not selected, so listings never carry the token
    /// bytes.
    /// </summary>
    private static Query GetBaseQuery() =>
        new Query("ApiTokens AS AT")
            .Select(
                "AT.UserNumber",
                "U.UserID AS UserId",
                "U.DisplayName AS UserName",
                "AT.Name",
                "AT.ExpirationDate",
                "AT.Id",
                "AT.ModifiedBy",
                "AT.ModifiedDate")
            .LeftJoin("Users AS U", "AT.UserNumber", "U.UserNbr")
            .WithModifiedByUserNumber("AT.ModifiedBy", "ModifiedByUserNumber");

    public async Task DeleteToken(Guid id)
    {
        // Deleting an Id that does not exist is not an error, because the affected-row count from
        // ExecuteAsync is ignored.
        var query = new Query("ApiTokens")
            .Where("Id", id)
            .AsDelete();
        var compiled = Compile(query);
        await _connection.ExecuteAsync(compiled.Sql, compiled.NamedBindings);
    }

    /// <summary>
    /// Adds TotalItems so the paged query's total-count column binds onto each row next to the
    /// token fields.
    /// </summary>
    private class PagedApiToken : ApiToken, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
