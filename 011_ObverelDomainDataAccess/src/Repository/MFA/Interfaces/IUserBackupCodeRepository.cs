/*
 * Stores a user's backup codes by user number: replace the set, read them, remove one by id, or
 * delete all.
 */
using Obverel.Domain.Models.Mfa;

namespace Obverel.Domain.DataAccess.Repository.MFA.Interfaces;

public interface IUserTotpBackupCodeRepository
{
    Task ReplaceCodes(IEnumerable<UserBackupCode> codes, int userNbr);
    Task<IEnumerable<UserBackupCode>> GetCodesForUser(int userNbr);
    Task RemoveCodeForUser(int userNbr, int codeId);
    Task DeleteAllCodes(int userNbr);
}
