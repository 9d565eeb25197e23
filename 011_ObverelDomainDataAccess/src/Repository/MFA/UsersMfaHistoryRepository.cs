/*
 * Records multi-factor sign-in attempts in UsersMfaHistory and reads them back per user. Reading
 * also prunes: GetUserMfaHistory first deletes that user's attempts older than seven days, then
 * returns the 100 newest that remain.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.MFA.Interfaces;
using Obverel.Domain.Models.mfa;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.MFA;

/// <inheritdoc cref="IUsersMfaHistoryRepository"/>
public class UsersMfaHistoryRepository : DapperRepository, IUsersMfaHistoryRepository
{
    private const string _mfaTableName = "UsersMfaHistory";

    /// <inheritdoc cref="IUsersMfaHistoryRepository"/>
    public UsersMfaHistoryRepository(IDbConnection connection, ILogger<UsersMfaHistoryRepository> logger) : base(connection, logger)
    {
    }

    /// <summary>
    /// The attempt time is taken from DateTime.UtcNow at insert; the caller does not supply it.
    /// </summary>
    public Task AddMfaAttempt(int userNbr, string ipAddress, bool wasSuccessful, string code)
    {
        var insertQuery = new Query(_mfaTableName)
            .AsInsert(new
            {
                userNbr,
                wasSuccessful,
                attemptDateUtc = DateTime.UtcNow,
                ipAddress,
                code
            });
        var compiledQuery = Compile(insertQuery);

        return _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    public async Task<IEnumerable<UserMfaHistory>> GetUserMfaHistory(int userNbr)
    {
        await DeleteOldHistoryForUser(userNbr);

        // Take(100) caps the result after sorting newest first. With 150 recent attempts, the
        // oldest 50 are left out of the result but not deleted.
        var query = new Query(_mfaTableName)
            .Select("*")
            .Where("UserNbr", userNbr)
            .OrderByDesc("AttemptDateUtc")
            .Take(100);
        var compiledQuery = Compile(query);

        return await _connection.QueryAsync<UserMfaHistory>(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// The cutoff is computed at call time, so a run at noon UTC deletes this user's attempts from
    /// before noon seven days earlier. Other users' rows are untouched.
    /// </summary>
    private Task DeleteOldHistoryForUser(int userNbr)
    {
        var query = new Query(_mfaTableName)
            .Where("UserNbr", userNbr)
            .Where("AttemptDateUtc", "<", DateTime.UtcNow.AddDays(-7))
            .AsDelete();
        var compiledQuery = Compile(query);
        return _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }
}
