/*
 * Stores a per-user dark-mode flag in the DarkMode table with an update-or-insert command and
 * reports success as a boolean.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Menus
{
    public class DarkModeRepository : DapperRepository, IDarkModeRepository
    {
        /// <summary>
        /// Updates the existing row for the user, or inserts one when none exists, so each call
        /// leaves the stored value equal to state.
        /// </summary>
        private string _setDarkModeStateCommand = @"
            IF EXISTS (SELECT * FROM DarkMode WHERE UserID = @user)
            BEGIN
               UPDATE DarkMode SET Active = @state
               WHERE UserID = @user
            END
            ELSE
            BEGIN
               INSERT INTO DarkMode (UserID, Active) VALUES (@user, @state)
            END
        ";

        public DarkModeRepository(IDbConnection connection, ILogger<DarkModeRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Any exception from the command is caught and turned into false rather than propagated.
        /// Callers must check the result to detect a failure.
        /// </summary>
        public async Task<bool> SetDarkModeState(bool state, string user)
        {
            try
            {
                _logger.LogTrace($"Setting Dark Mode state for {user} to {state}");
                await _connection.ExecuteAsync(_setDarkModeStateCommand, new { user, state })!;
                _logger.LogTrace("Success");
                return true;
            }
            catch
            {
                _logger.LogError("Something went wrong");
                return false;
            }
        }
    }
}
