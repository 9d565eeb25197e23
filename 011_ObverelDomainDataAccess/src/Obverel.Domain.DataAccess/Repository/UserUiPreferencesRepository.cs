using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
///     Data-access encapsulation of user ui-preferences functionality using raw SQL.
/// </summary>
public class UserUiPreferencesRepository : DapperRepository, IUserUiPreferencesRepository
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UserUiPreferencesRepository"/> class.
    /// </summary>
    /// <param name="connection">The database connection.</param>
    /// <param name="logger">The logger instance for logging operations.</param>
    public UserUiPreferencesRepository(IDbConnection connection, ILogger<UserUiPreferencesRepository> logger)
        : base(connection, logger)
    {
    }

    /// <summary>
    /// Gets the UI preferences for a user by user number.
    /// </summary>
    /// <param name="userNumber">The user number.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the user's UI preferences view, or null if not found.</returns>
    public async Task<UiPreferencesView?> Get(int userNumber)
    {
        // The try block only exists so failures are logged with the user number before being
        // rethrown.
        try
        {
            // COALESCE keeps Preferences non-null for users without a UserSettings row, where the
            // left join yields null columns.
            var query = new Query("Users as u").Select($"u.userNbr as {nameof(UiPreferencesView.UserIid)}")
                .SelectRaw($"COALESCE(us.UiPreferences, '\\{{\\}}') as {nameof(UiPreferencesView.Preferences)}")
                .LeftJoin("UserSettings as us", "u.UserNbr", "us.UserNbr")
                .Where("u.UserNbr", userNumber);
            var result = Compile(query);

            // Returns null when no Users row matches, and throws if the join yields more than one
            // row, such as two UserSettings rows for one user.
            return await _connection.QuerySingleOrDefaultAsync<UiPreferencesView>(result.Sql, result.NamedBindings);
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Error getting user # {userNumber}'s UI preferences");
            // A bare throw keeps the original stack trace for callers.
            throw;
        }
    }

    /// <summary>
    /// Saves the UI preferences for a user.
    /// </summary>
    /// <param name="preferences">The UI preferences to save.</param>
    /// <param name="initiatingUserId">The user ID of the user initiating the save operation.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public async Task Save(UiPreferences preferences, string initiatingUserId)
    {
        try
        {
            // Inserts a UserSettings row when the user has none and otherwise updates it.
            // ModifiedDate always comes from the database server clock.
            var sql =
                """
                    IF NOT EXISTS(SELECT 1 FROM UserSettings WHERE UserNbr = (SELECT UserNbr FROM Users WHERE UserID = @UserId))
                    BEGIN
                        INSERT INTO UserSettings (UserNbr, UiPreferences, ModifiedBy, ModifiedDate)
                        VALUES ((SELECT UserNbr FROM Users WHERE UserID = @UserId), @UiPreferences, @InitiatingUserId, GETDATE())
                    END
                    ELSE
                    BEGIN
                        UPDATE us
                        SET UiPreferences = @UiPreferences
                            , ModifiedBy = @InitiatingUserId
                            , ModifiedDate = GETDATE()
                        FROM UserSettings as us
                            LEFT OUTER JOIN Users u ON us.UserNbr = u.UserNbr
                        WHERE u.UserID = @UserId
                    END
                """;
            // The row written is the one belonging to initiatingUserId, which also fills
            // ModifiedBy.
            await _connection.ExecuteAsync(sql, new { UiPreferences = preferences.Preferences, InitiatingUserId = initiatingUserId, UserId = initiatingUserId });
        }
        catch (Exception e)
        {
            // The whole preferences object is serialized into the error log entry.
            _logger.LogError(e, $"Error saving user id {initiatingUserId}'s UI preferences: {JsonConvert.SerializeObject(preferences)}");
            throw;
        }
    }
}
