/*
 * Stores TOTP backup codes per user in the UserTotpBackupCodes table as a hash, salt, work factor
 * and hasher id. ReplaceCodes clears all of the user's codes through DeleteAllCodes, then inserts
 * the new set one row at a time. GetCodesForUser returns each code with its Id, which
 * RemoveCodeForUser needs to delete a single code.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.MFA.Interfaces;
using Obverel.Domain.Models.Mfa;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.MFA;

/// <inheritdoc cref="IUserTotpBackupCodeRepository"/>
public class UserTotpBackupCodeRepository : DapperRepository, IUserTotpBackupCodeRepository
{
    private const string _userOtpCodesTableName = "UserTotpBackupCodes";

    /// <inheritdoc cref="IUserTotpBackupCodeRepository"/>
    public UserTotpBackupCodeRepository(IDbConnection connection, ILogger<UserTotpBackupCodeRepository> logger) : base(connection, logger)
    {
    }

    public async Task ReplaceCodes(IEnumerable<UserBackupCode> codes, int userNbr)
    {
        await DeleteAllCodes(userNbr);

        // Each code is inserted by its own statement without an Id, so the table supplies that
        // value. An empty codes sequence leaves the user with no backup codes.
        foreach (var code in codes.Select(c => new { userNbr, c.Hash, c.Salt, c.WorkFactor, c.HasherId }))
        {
            var insertQuery = new Query(_userOtpCodesTableName)
                .AsInsert(code);
            var compiledQuery = Compile(insertQuery);
            await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
        }
    }

    /// <summary>
    /// No ordering is applied, so rows come back in whatever order the database returns them.
    /// </summary>
    public async Task<IEnumerable<UserBackupCode>> GetCodesForUser(int userNbr)
    {
        var query = new Query(_userOtpCodesTableName)
            .Select("Id", "UserNbr", "Hash", "Salt", "WorkFactor", "HasherId")
            .Where("UserNbr", userNbr);
        var compiledQuery = Compile(query);
        return await _connection.QueryAsync<UserBackupCode>(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    /// <summary>
    /// Both UserNbr and Id must match, so a code id that belongs to another user deletes nothing.
    /// </summary>
    public async Task RemoveCodeForUser(int userNbr, int codeId)
    {
        var query = new Query(_userOtpCodesTableName)
            .AsDelete()
            .Where("UserNbr", userNbr)
            .Where("Id", codeId);
        var compiledQuery = Compile(query);
        await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }

    public Task DeleteAllCodes(int userNbr)
    {
        var query = new Query(_userOtpCodesTableName)
            .Where("userNbr", userNbr)
            .AsDelete();
        var compiledQuery = Compile(query);
        return _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
    }
}
