/*
 * Stores each new password as a new row hashed by the default hasher and treats the row with the
 * latest CreatedDate as current. Validation and reuse checks verify the raw password with the
 * hasher named by each row's HasherId. Expiry status and age come from the current row, the
 * PasswordMaximumAgeDays parameter and a forced-expiration flag. User-id overloads resolve the
 * user number through IUserRepository first.
 */
using Obverel.Domain.Business.Authentication.ExtensionMethods;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Passwords.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Authentication.Passwords;

/// <summary>
/// Checks, saves and ages users' passwords. Every password a user has had stays in [UserPasswords]
/// (newest is the current one), hashed by the hasher whose id is stored beside it.
/// </summary>
public class PasswordManager : IPasswordManager
{
    private readonly IPasswordHasherFactory _passwordHasherFactory;
    private readonly ITracingInteractor _tracingInteractor;
    private readonly IUserPasswordRepository _userPasswordRepository;
    private readonly ICachedParametersRepository _cachedParametersRepository;
    private readonly IUserRepository _userRepository;

    public PasswordManager(IPasswordHasherFactory passwordHasherFactory,
        ITracingInteractor tracingInteractor,
        IUserPasswordRepository userPasswordRepository,
        ICachedParametersRepository cachedParametersRepository,
        IUserRepository userRepository)
    {
        _passwordHasherFactory = passwordHasherFactory;
        _tracingInteractor = tracingInteractor;
        _userPasswordRepository = userPasswordRepository;
        _cachedParametersRepository = cachedParametersRepository;
        _userRepository = userRepository;
    }

    public async Task<bool> ValidatePassword(int userNbr, string rawPassword)
    {
        // Only the newest row counts, so older passwords never validate here, though
        // IsPasswordReUsed still matches them.
        var current = GetCurrent(await _userPasswordRepository.GetPasswordsByUserNbr(userNbr));
        return current != null && Matches(rawPassword, current);
    }

    public async Task<bool> IsPasswordReUsed(int userNbr, string rawPassword)
    {
        var passwords = await _userPasswordRepository.GetPasswordsByUserNbr(userNbr);
        // Every stored row is compared, the current one included, so re-entering the current
        // password counts as reuse.
        return passwords.Any(password => Matches(rawPassword, password));
    }

    public async Task SavePassword(int userNbr, string rawPassword, string initiatingUserId)
    {
        // The default hasher supplies the hash, salt and work factor. Its HasherId is saved with
        // them so Matches can pick the same hasher later.
        var hashedPassword = _passwordHasherFactory.GetDefaultHasher().HashPassword(rawPassword);
        await _userPasswordRepository.Insert(new ViewUserPassword
        {
            Id = Guid.NewGuid(),
            UserNbr = userNbr,
            Hash = hashedPassword.Hash,
            Salt = hashedPassword.Salt,
            WorkFactor = hashedPassword.WorkFactor,
            HasherId = hashedPassword.HasherId,
            CreatedDate = DateTime.Now,
            IsPasswordExpirationForced = false
        });
    }

    public async Task SavePassword(string userId, string rawPassword, string initiatingUserId) =>
        await SavePassword(await _userRepository.GetUserNumber(userId), rawPassword, initiatingUserId);

    public async Task<PasswordExpirationStatus> GetPasswordStatus(string userId)
    {
        var current = await GetCurrent(userId);
        if (current == null)
        {
            return PasswordExpirationStatus.NotSet;
        }

        // A value of 0 or less turns off age-based expiry.
        var maximumAgeInDays = _cachedParametersRepository.GetParameterValueAsIntSync(Globals.ApplicationParameter.PasswordMaximumAgeDays);
        // For example, with a maximum of 90, a password created 91 days ago is Expired, while one
        // aged 90.9 days truncates to 90 and is still Set.
        var isTooOld = maximumAgeInDays > 0 && AgeInDays(current) > maximumAgeInDays;

        // A forced expiration expires the password whatever its age.
        return current.IsPasswordExpirationForced || isTooOld ? PasswordExpirationStatus.Expired : PasswordExpirationStatus.Set;
    }

    public async Task<int> GetUserPasswordAgeInDays(string userId)
    {
        var current = await GetCurrent(userId);
        // With no stored password the age is 0, the same as a password set today.
        return current == null ? 0 : AgeInDays(current);
    }

    private async Task<ViewUserPassword?> GetCurrent(string userId) =>
        GetCurrent(await _userPasswordRepository.GetPasswordsByUserNbr(await _userRepository.GetUserNumber(userId)));

    /// <summary>
    /// A null sequence gives null through the null-conditional, and an empty one gives null through
    /// FirstOrDefault.
    /// </summary>
    private static ViewUserPassword? GetCurrent(IEnumerable<ViewUserPassword> passwords) =>
        passwords?.OrderByDescending(password => password.CreatedDate).FirstOrDefault();

    private bool Matches(string rawPassword, ViewUserPassword password)
    {
        // An empty raw password or a row without a hash returns false without consulting any
        // hasher.
        if (string.IsNullOrEmpty(rawPassword) || password.Hash == null)
        {
            return false;
        }

        try
        {
            return _passwordHasherFactory.GetHasherForVersion(password.HasherId).VerifyPasswordMatches(rawPassword, password.ToHashedPassword());
        }
        catch (NotImplementedException e)
        {
            // A password stored by a hasher this version does not carry never matches.
            _tracingInteractor.WriteExceptionEvent(e);
            return false;
        }
    }

    /// <summary>
    /// Uses local time, matching how SavePassword sets CreatedDate. The cast truncates, so 1.9 days
    /// counts as 1.
    /// </summary>
    private static int AgeInDays(ViewUserPassword password) => (int)(DateTime.Now - password.CreatedDate).TotalDays;
}
