/*
 * Stores one-time codes: save one, read a user's codes, or remove all of them.
 */
using Obverel.Domain.Models.Mfa;

namespace Obverel.Domain.DataAccess.Repository.MFA.Interfaces;

public interface IUserOtpCodesRepository
{
    Task SaveOtpCode(UserOtpCode code);
    Task<IEnumerable<UserOtpCode>> GetCodesForUser(int userNbr);
    Task RemoveAllCodesForUser(int userNbr);
}
