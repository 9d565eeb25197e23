/*
 * Declares password validation that returns a set of validation results. User-specific overloads
 * take either a numeric user number or a string id. One variant skips history, and a getter
 * returns the active requirements.
 */
using Obverel.Domain.Business.Authentication.Passwords.Models;

namespace Obverel.Domain.Business.Authentication.Passwords.Interfaces;

public interface IPasswordComplexityValidator {
    Task<IEnumerable<PasswordValidationResult>> ValidatePassword(
        int userNbr, string rawPassword, string retypedPassword);

    Task<IEnumerable<PasswordValidationResult>> ValidatePassword(
        string userId, string rawPassword, string retypedPassword);

    /// <summary>
    /// Takes no user, so the password cannot be compared against anyone's previous passwords.
    /// </summary>
    Task<IEnumerable<PasswordValidationResult>> ValidatePasswordExceptHistory(
        string rawPassword, string retypedPassword);

    Task<PasswordComplexityRequirements> GetComplexityRequirements();
}
