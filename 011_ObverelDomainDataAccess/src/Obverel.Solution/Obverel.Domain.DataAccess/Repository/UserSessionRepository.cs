/*
 * Stores and checks login sessions in the UserSessions table by user id and session id, and clears
 * cached MFA session fields in UserSettings. Fixed T-SQL constants handle counts, upserts and
 * plain deletes, while SqlKata queries built through the inherited Compile handle lookups and
 * field updates. All calls run on the injected connection. The unexpired checks compare against
 * the database server clock through GETDATE(), while Create and UpdateRollingExpirationDate store
 * a DateTime supplied by the caller.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Authentication;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
/// Data-access encapsulation of user-sessions functionality using raw SQL.
/// </summary>
public class UserSessionRepository : DapperRepository, IUserSessionRepository
{
    #region Constants: SQL Queries / Commands

    /// <summary>
    /// Uses a strict greater-than, so a session whose Expiration equals the server's current time
    /// already counts as expired.
    /// </summary>
    private const string _sqlToQueryDoesSpecificUnexpiredUserSessionExist =
        "SELECT COUNT(*) FROM UserSessions WHERE UserId = @UserId AND SessionId = @SessionId AND Expiration > GETDATE()";

    private const string _sqlToQueryDoesAnyUnexpiredUserSessionExist =
        "SELECT COUNT(*) FROM UserSessions WHERE UserId = @UserId AND Expiration > GETDATE()";

    private const string _sqlToSetUserSession =
        """
        IF EXISTS(SELECT * FROM UserSessions WHERE UserId = @UserId AND SessionId = @SessionId)
                    BEGIN
                        UPDATE UserSessions SET Expiration = DATEADD(mi, @ExpirationMinutes, GETDATE()) WHERE UserId = @UserId AND SessionId = @SessionId
                    END ELSE
                    BEGIN
                        INSERT INTO UserSessions(UserId, SessionId, IsExpirationRolling, Expiration) VALUES (@UserId, @SessionId, 1, DATEADD(mi, @ExpirationMinutes, GETDATE()))
                    END
        """;

    /// <summary>
    /// Unlike the rolling upsert, an existing row gets both the rolling flag and the expiration
    /// overwritten with the caller's values.
    /// </summary>
    private const string _sqlToCreate =
        """
        IF EXISTS(SELECT * FROM UserSessions WHERE UserId = @UserId AND SessionId = @SessionId)
                    BEGIN
                        UPDATE UserSessions SET IsExpirationRolling = @IsExpirationRolling, Expiration = @Expiration WHERE UserId = @UserId AND SessionId = @SessionId
                    END ELSE
                    BEGIN
                        INSERT INTO UserSessions(UserId, SessionId, IsExpirationRolling, Expiration) VALUES (@UserId, @SessionId, @IsExpirationRolling, @Expiration)
                    END
        """;

    private const string _sqlToRemoveUserSessions = "DELETE FROM UserSessions WHERE UserId = @UserId";
    private const string _sqlToRemoveSession = "DELETE FROM UserSessions WHERE SessionId = @SessionId";

    /// <summary>
    /// Strict less-than, so a row expiring exactly now survives this sweep even though the
    /// unexpired checks already treat it as expired.
    /// </summary>
    private const string _sqlToRemoveExpiredUserSessionsForAllUsers =
        "DELETE FROM UserSessions WHERE Expiration < GETDATE()";

    #endregion

    public UserSessionRepository(IDbConnection connection, ILogger<UserSessionRepository> logger)
        : base(connection, logger)
    {
    }

    /// <summary>
    /// Expiration is not filtered here, so expired sessions are returned too. With no ordering,
    /// Limit(1) picks an arbitrary match if duplicates exist.
    /// </summary>
    public async Task<UserSession?> GetByUserIdAndSessionId(string userId, string sessionId)
    {
        var query = new Query("UserSessions AS us").Where("us.UserId", userId).Where("us.SessionId", sessionId)
            .Limit(1);
        var result = Compile(query);

        return await _connection.QueryFirstOrDefaultAsync<UserSession>(result.Sql, result.NamedBindings);
    }

    public async Task<bool> DoesSpecificUnexpiredUserSessionExist(string userId, string sessionId)
    {
        // The count is read as an int, and any count above zero means true.
        return await _connection.ExecuteScalarAsync<int>(_sqlToQueryDoesSpecificUnexpiredUserSessionExist,
            new { UserId = userId, SessionId = sessionId }) > 0;
    }

    public async Task<bool> DoesAnyUnexpiredUserSessionExist(string userId)
    {
        return await _connection.ExecuteScalarAsync<int>(_sqlToQueryDoesAnyUnexpiredUserSessionExist, new { UserId = userId }) > 0;
    }

    public async Task SetUserSessionExpiration(string userId, string sessionId, int minutesFromNowToExpire)
    {
        // Doing this in two-steps with the idea that updating only the expiration date wouldn't require as many
        // underlying data file reads/writes as updating the entire row.
        await _connection.ExecuteAsync(_sqlToSetUserSession, new { UserId = userId, SessionId = sessionId, ExpirationMinutes = minutesFromNowToExpire });
    }

    public async Task Create(string userId, string sessionId, bool isExpirationRolling, DateTime expiration)
    {
        await _connection.ExecuteAsync(_sqlToCreate, new { UserId = userId, SessionId = sessionId, IsExpirationRolling = isExpirationRolling, Expiration = expiration });
    }

    public async Task UpdateRollingExpirationDate(string userId, string sessionId, DateTime expirationDate)
    {
        // Only updates an existing row and never inserts one. It also forces IsExpirationRolling
        // to true, even for a session created as non-rolling.
        var (sql, parameters) = Compile(new Query("UserSessions")
            .AsUpdate(new { IsExpirationRolling = true, Expiration = expirationDate })
            .Where("UserId", userId)
            .Where("SessionId", sessionId));

        await _connection.ExecuteAsync(sql, parameters);
    }

    public async Task RemoveUserSessions(string userId)
    {
        await _connection.ExecuteAsync(_sqlToRemoveUserSessions, new { UserId = userId });
    }

    public Task RemoveUserStickyMfa(string userId)
    {
        // The user id is resolved to UserNbr through a subquery on users. An unknown user id
        // matches no rows, and nothing changes.
        var (sql, parameters) = Compile(new Query("UserSettings")
            .AsUpdate(new { MFACachedSessionId = (string?)null, MFACacheExpirationDate = (DateTime?)null })
            .WhereIn("UserNbr", q => q.From("users")
                .Select("UserNbr")
                .Where("UserId", userId)));

        return _connection.ExecuteAsync(sql, parameters);
    }

    public async Task RemoveAllSessions()
    {
        // Has no filter, so it deletes every session for every user.
        var (sql, parameters) = Compile(new Query("UserSessions").AsDelete());
        await _connection.ExecuteAsync(sql, parameters);
    }

    public async Task RemoveAllStickyMfa()
    {
        // Has no Where clause, so the cached MFA fields are cleared on every UserSettings row.
        var (sql, parameters) = Compile(new Query("UserSettings")
            .AsUpdate(new { MFACachedSessionId = (string?)null, MFACacheExpirationDate = (DateTime?)null }));

        await _connection.ExecuteAsync(sql, parameters);
    }

    public async Task RemoveSession(string sessionId)
    {
        await _connection.ExecuteAsync(_sqlToRemoveSession, new { SessionId = sessionId });
    }

    public async Task RemoveExpiredUserSessionsForAllUsers()
    {
        await _connection.ExecuteAsync(_sqlToRemoveExpiredUserSessionsForAllUsers);
    }

    public async Task<string?> GetActiveSessionIdForUser(string userId)
    {
        // Picks the unexpired session that expires last, and returns only its SessionId. The
        // result is null when the user has no unexpired session.
        var query = new Query("UserSessions AS us")
            .Where("us.UserId", userId)
            .WhereRaw("us.Expiration > GETDATE()")
            .OrderByDesc("us.Expiration")
            .Limit(1)
            .Select("us.SessionId");
        var result = Compile(query);

        return await _connection.ExecuteScalarAsync<string>(result.Sql, result.NamedBindings);
    }
}
