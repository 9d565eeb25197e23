/*
 * Declares password storage and checks keyed by numeric user number or string user id. It covers
 * verifying a password, detecting reuse, saving with the initiating user recorded, and reporting
 * status and age in days.
 */
namespace Obverel.Domain.Business.Authentication.Passwords.Interfaces;

public interface IPasswordManager {
    Task<bool> ValidatePassword(int userNbr, string rawPassword);

    Task<bool> IsPasswordReUsed(int userNbr, string rawPassword);

    Task SavePassword(int userNbr, string rawPassword, string initiatingUserId);

    Task SavePassword(string userId, string rawPassword, string initiatingUserId);

    Task<PasswordExpirationStatus> GetPasswordStatus(string userId);

    Task<int> GetUserPasswordAgeInDays(string userId);
}
