/*
 * Keeps passwordless sign-in tokens in PasswordlessLogins, where each row points to a user by the
 * numeric UserNbr, stored as UserIid, rather than the string UserId callers pass in. Every
 * comparison with the present time and every CreatedDateUtc stamp uses the injected date source,
 * not the database clock. Lookups treat a token as live while ExpirationDateUtc is at or after
 * now, and RevokeExpiredTokens deletes only rows strictly before now. A token expiring at 10:15
 * therefore still resolves at exactly 10:15 and is removed by a run after that.
 */
using Dapper;
using SqlKata;
using System.Data;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models.Authentication;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Authentication;

public class PasswordlessLoginRepository(
    IDbConnection connection,
    IDateInteractor dateInteractor,
    ILogger<PasswordlessLoginRepository> logger) : DapperRepository(connection, logger), IPasswordlessLoginRepository
{
    private readonly IDateInteractor _dateInteractor = dateInteractor;

    public async Task<Guid> CreateToken(PasswordlessLoginBase data, Guid token, DateTime expirationDate)
    {
        // In this insert-select, the Users query yields UserNbr plus the two bound values in the
        // same order as the column list, so one row is written for each Users row with this
        // UserId. The token is then read back from the table.
        var query = new Query("PasswordlessLogins")
            .AsInsert(["UserIid", "ExpirationDateUtc", "Token"], new Query("Users")
                .Select("UserNbr as UserIid")
                .Where("UserId", data.UserId)
                .SelectRaw("?, ?", expirationDate, token)
            );

        var result = Compile(query);
        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);

        var sql = "SELECT Token FROM PasswordlessLogins WHERE Token = @token";
        var param = new { token = token };

        return await _connection.ExecuteScalarAsync<Guid>(sql, param);

    }

    public async Task RevokeToken(string userId)
    {
        // Looks up UserNbr first because rows here are keyed by it, and the delete then removes
        // every token of that user.
        var getUserQuery = new Query("Users")
            .Select("UserNbr")
            .Where("UserId", userId);

        var getUserResult = Compile(getUserQuery);

        var useriid = await _connection.ExecuteScalarAsync<int>(getUserResult.Sql, getUserResult.NamedBindings);
        
        var query = new Query("PasswordlessLogins")
            .AsDelete()
            .Where("UserIid", useriid);

        var result = Compile(query);
        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    public async Task RevokeExpiredTokens()
    {
        var query = new Query("PasswordlessLogins")
            .AsDelete()
            .Where("ExpirationDateUtc", "<", _dateInteractor.GetUtcNow());

        var result = Compile(query);
        await _connection.ExecuteAsync(result.Sql, result.NamedBindings);
    }

    public async Task<string?> GetUserIdForToken(Guid token)
    {
        // When no unexpired row has this token, the scalar comes back null.
        var query = new Query("PasswordlessLogins as pl")
            .Where("pl.Token", token)
            .Where("pl.ExpirationDateUtc", ">=", _dateInteractor.GetUtcNow())
            .LeftJoin("Users as u", "pl.UserIid", "u.UserNbr", "=")
            .Select("u.UserId");

        var result = Compile(query);
        return await _connection.ExecuteScalarAsync<string?>(result.Sql, result.NamedBindings);
    }

    public async Task<MagicSignIn?> GetUnexpiredByUserId(string userId)
    {
        // Ordering by newest CreatedDateUtc and taking one row keeps QuerySingleOrDefault from
        // throwing when a user has several live tokens.
        var query = new Query("PasswordlessLogins as pl")
            .Select(
                        "pl.UserIid",
                        "pl.Token",
                        "pl.ExpirationDateUtc",
                        "pl.CreatedDateUtc")
            .LeftJoin("Users as u", "pl.UserIid", "u.UserNbr", "=")
            .Where("pl.ExpirationDateUtc", ">=", _dateInteractor.GetUtcNow())
            .Where("u.UserId", userId)
            .OrderByDesc("pl.CreatedDateUtc")
            .Take(1);

        var result = Compile(query);
        return await _connection.QuerySingleOrDefaultAsync<MagicSignIn>(result.Sql, result.NamedBindings);
    }

    public async Task<MagicSignIn?> CreateForMagicSignIn(CreateMagicSignIn magicSignIn)
    {
        var query = new Query("PasswordlessLogins")
        .AsInsert(["UserIid", "Token", "ExpirationDateUtc", "CreatedDateUtc"], [[
                magicSignIn.UserIid,
                magicSignIn.Token,
                magicSignIn.ExpirationDateUtc,
                _dateInteractor.GetUtcNow()
            ]]);

        var result = Compile(query);
        // SCOPE_IDENTITY runs in the same batch as the insert, so it returns the Id generated by
        // this statement. The row is then re-read so that all its stored columns are returned.
        string sql = $@"
                {result.Sql};
                SELECT SCOPE_IDENTITY() as Id;
                ";
        var insertedId = await _connection.ExecuteScalarAsync<int>(sql, result.NamedBindings);

        var selectQuery = new Query("PasswordlessLogins")
            .Where("Id", insertedId);

        var selectResult = Compile(selectQuery);
        return await _connection.QuerySingleOrDefaultAsync<MagicSignIn>(selectResult.Sql, selectResult.NamedBindings);
    }
}
