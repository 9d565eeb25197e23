/*
 * Validates a candidate password by reading the policy from all parameters and running the
 * in-memory checks in Validate. When history checking is on, it also asks IPasswordManager whether
 * the password was used before. The result is a list of PasswordValidationResult values, and an
 * empty list means the password passed. The user-id overload resolves the user number first, while
 * ValidatePasswordExceptHistory skips the reuse check entirely.
 */
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;

namespace Obverel.Domain.Business.Authentication.Passwords;

/// <summary>
/// Checks a new password against the password policy kept in the application parameters
/// (minimum length, mixed case, letters and digits, and how many previous passwords may not be reused).
/// </summary>
public class PasswordComplexityValidator : IPasswordComplexityValidator
{
    private readonly IUserRepository _userRepository;
    private readonly IParametersRepository _parametersRepository;
    private readonly IPasswordManager _passwordManager;

    public PasswordComplexityValidator(IUserRepository userRepository, IParametersRepository parametersRepository,
        IPasswordManager passwordManager)
    {
        _userRepository = userRepository;
        _parametersRepository = parametersRepository;
        _passwordManager = passwordManager;
    }

    public async Task<IEnumerable<PasswordValidationResult>> ValidatePassword(int userNbr, string rawPassword, string retypedPassword)
    {
        var requirements = await GetComplexityRequirements();
        var results = Validate(requirements, rawPassword, retypedPassword);

        // Skipped for an empty password, which Validate has already reported as Required. The
        // reuse result is appended after the policy results.
        if (requirements.PasswordHistoryToCheck > 0 && !string.IsNullOrEmpty(rawPassword)
            && await _passwordManager.IsPasswordReUsed(userNbr, rawPassword))
        {
            results.Add(PasswordValidationResult.PasswordSameAsPreviousPassword);
        }

        return results;
    }

    public async Task<IEnumerable<PasswordValidationResult>> ValidatePassword(string userId, string rawPassword, string retypedPassword) =>
        await ValidatePassword(await _userRepository.GetUserNumber(userId), rawPassword, retypedPassword);

    public async Task<IEnumerable<PasswordValidationResult>> ValidatePasswordExceptHistory(string rawPassword, string retypedPassword) =>
        Validate(await GetComplexityRequirements(), rawPassword, retypedPassword);

    public async Task<PasswordComplexityRequirements> GetComplexityRequirements()
    {
        // Parameter names match case-insensitively. Duplicate names would make ToDictionary throw
        // ArgumentException.
        var parameters = (await _parametersRepository.GetAllParameters())
            .ToDictionary(p => p.Name, p => p.Value, StringComparer.OrdinalIgnoreCase);

        // A missing or non-numeric value becomes 0. For example, "8" gives 8 and "eight" gives 0,
        // which turns off the length or history check.
        int IntParameter(string name) => parameters.TryGetValue(name, out var v) && int.TryParse(v, out var i) ? i : 0;
        // Only "1" or "true" in any case enables a rule. "yes", "0" or a missing name leave it
        // off.
        bool BoolParameter(string name) => parameters.TryGetValue(name, out var v) && (v == "1" || string.Equals(v, "True", StringComparison.OrdinalIgnoreCase));

        return new PasswordComplexityRequirements(IntParameter("PasswordMinimumLength"), BoolParameter("PasswordRequireMixedCase"),
            BoolParameter("PasswordRequireAlphaNumeric"), IntParameter("PasswordHistoryToCheck"));
    }

    private static List<PasswordValidationResult> Validate(PasswordComplexityRequirements requirements, string rawPassword, string retypedPassword)
    {
        var results = new List<PasswordValidationResult>();
        // A null or empty password gets only Required, and no other rule is evaluated.
        if (string.IsNullOrEmpty(rawPassword))
        {
            results.Add(PasswordValidationResult.Required);
            return results;
        }

        // A mismatch does not stop the checks, so every failing rule is reported. For example,
        // "abc" against "abd" with minimum 8 and mixed case required gives PasswordsDoNotMatch,
        // PasswordTooShort and PasswordRequiresMixedCase.
        if (rawPassword != retypedPassword)
        {
            results.Add(PasswordValidationResult.PasswordsDoNotMatch);
        }

        if (rawPassword.Length < requirements.MinimumLength)
        {
            results.Add(PasswordValidationResult.PasswordTooShort);
        }

        if (requirements.RequireMixedCase && !(rawPassword.Any(char.IsLower) && rawPassword.Any(char.IsUpper)))
        {
            results.Add(PasswordValidationResult.PasswordRequiresMixedCase);
        }

        // Any letter plus any digit anywhere is enough, so "a1" passes while "abc!" fails.
        if (requirements.RequireAlphaNumeric && !(rawPassword.Any(char.IsLetter) && rawPassword.Any(char.IsDigit)))
        {
            results.Add(PasswordValidationResult.PasswordRequiresAlphaNumeric);
        }

        return results;
    }
}
