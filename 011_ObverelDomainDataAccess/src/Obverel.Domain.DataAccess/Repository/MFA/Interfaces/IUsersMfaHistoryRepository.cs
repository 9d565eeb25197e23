using Obverel.Domain.Models.mfa;

namespace Obverel.Domain.DataAccess.Repository.MFA.Interfaces;

/// <summary>
/// Managing user MFA history.
/// </summary>
public interface IUsersMfaHistoryRepository
{
    /// <summary>
    /// Add and MFA auth attempt (successful or unsuccessful) to the history table.
    /// </summary>
    /// <param name="userNbr"></param>
    /// <param name="ipAddress"></param>
    /// <param name="wasSuccessful"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    Task AddMfaAttempt(int userNbr, string ipAddress, bool wasSuccessful, string code);

    /// <summary>
    /// Get the user's MFA history items (how many attempts were made and when).
    /// </summary>
    /// <param name="userNbr"></param>
    /// <returns></returns>
    Task<IEnumerable<UserMfaHistory>> GetUserMfaHistory(int userNbr);
}
