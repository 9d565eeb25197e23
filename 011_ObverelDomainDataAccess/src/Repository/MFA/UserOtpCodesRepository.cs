/*
 * Keeps one-time-password records for users in the UserOtpCodes table, storing a hash, salt, work
 * factor and hasher id rather than the code itself. SaveOtpCode first calls RemoveAllCodesForUser,
 * so each save replaces the user's earlier codes. GetCodesForUser reads the codes back with the
 * latest expiry first.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.MFA.Interfaces;
using Obverel.Domain.Models.Mfa;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
namespace Obverel.Domain.DataAccess.Repository.MFA;


/// <inheritdoc cref="IUserOtpCodesRepository"/>
public class UserOtpCodesRepository : DapperRepository, IUserOtpCodesRepository
{
    private const string _userOtpCodesTableName = "UserOtpCodes";

    /// <inheritdoc cref="IUserOtpCodesRepository"/>
    public UserOtpCodesRepository(IDbConnection connection, ILogger<UserOtpCodesRepository> logger) : base(connection, logger)
    {
    }

    public async Task SaveOtpCode(UserOtpCode code)
    {
        await RemoveAllCodesForUser(code.UserNbr);
        // UtcDateTime converts the offset time to UTC before storing; for example, 10:00 at +02:00
        // is written as 08:00.
        var insertQuery = new Query(_userOtpCodesTableName)
            .AsInsert(new
            {
                code.UserNbr,
                code.Hash,
                code.Salt,
                code.WorkFactor,
                code.HasherId,
                ExpirationUtc = code.ExpirationUtc.UtcDateTime
            });
        var compiledQuery = Compile(insertQuery);
        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    public async Task<IEnumerable<UserOtpCode>> GetCodesForUser(int userNbr)
    {
        // Sorting by ExpirationUtc descending puts first the code that expires last.
        var query = new Query(_userOtpCodesTableName)
            .Select("UserNbr", "Hash", "Salt", "WorkFactor", "HasherId", "ExpirationUtc")
            .Where("UserNbr", userNbr)
            .OrderByDesc("ExpirationUtc");
        var compiledQuery = Compile(query);
        return await _connection.QueryAsync<UserOtpCode>(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Returns Dapper's task without awaiting it; SaveOtpCode awaits it before inserting the new
    /// code.
    /// </summary>
    public Task RemoveAllCodesForUser(int userNbr)
    {
        var query = new Query(_userOtpCodesTableName)
            .Where("userNbr", userNbr)
            .AsDelete();
        var compiledQuery = Compile(query);
        return _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }
}
