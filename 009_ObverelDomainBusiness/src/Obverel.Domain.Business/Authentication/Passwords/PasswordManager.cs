using Obverel.Domain.Business.Authentication.ExtensionMethods;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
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
    private readonly IUserPasswordRepository _userPasswordRepository;
    private readonly IUserRepository _userRepository;
    private readonly IPasswordHasherFactory _passwordHasherFactory;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly IDateInteractor _dateInteractor;

    public PasswordManager(IUserPasswordRepository userPasswordRepository,
        IUserRepository userRepository,
        IPasswordHasherFactory passwordHasherFactory,
        IApplicationParameterInteractor applicationParameterInteractor,
        IDateInteractor dateInteractor)
    {
        _userPasswordRepository = userPasswordRepository;
        _userRepository = userRepository;
        _passwordHasherFactory = passwordHasherFactory;
        _applicationParameterInteractor = applicationParameterInteractor;
        _dateInteractor = dateInteractor;
    }

    public async Task<bool> ValidatePassword(int userNbr, string rawPassword)
    {
        var current = GetCurrent(await _userPasswordRepository.GetPasswordsByUserNbr(userNbr));
        return current != null && Matches(rawPassword, current);
    }

    public async Task<bool> IsPasswordReUsed(int userNbr, string rawPassword)
    {
        var passwords = await _userPasswordRepository.GetPasswordsByUserNbr(userNbr);
        return passwords.Any(password => Matches(rawPassword, password));
    }

    public async Task SavePassword(int userNbr, string rawPassword, string initiatingUserId)
    {
        var hashedPassword = _passwordHasherFactory.GetDefaultHasher().HashPassword(rawPassword);
        await _userPasswordRepository.Insert(new ViewUserPassword
        {
            Id = Guid.NewGuid(),
            UserNbr = userNbr,
            Hash = hashedPassword.Hash,
            Salt = hashedPassword.Salt,
            WorkFactor = hashedPassword.WorkFactor,
            HasherId = hashedPassword.HasherId,
            CreatedDate = _dateInteractor.GetNow(),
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

        var maximumAgeInDays = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter.PasswordMaximumAgeDays);
        var isTooOld = maximumAgeInDays > 0 && AgeInDays(current) > maximumAgeInDays;

        return current.IsPasswordExpirationForced || isTooOld ? PasswordExpirationStatus.Expired : PasswordExpirationStatus.Set;
    }

    public async Task<int> GetUserPasswordAgeInDays(string userId)
    {
        var current = await GetCurrent(userId);
        return current == null ? 0 : AgeInDays(current);
    }

    private async Task<ViewUserPassword?> GetCurrent(string userId) =>
        GetCurrent(await _userPasswordRepository.GetPasswordsByUserNbr(await _userRepository.GetUserNumber(userId)));

    private static ViewUserPassword? GetCurrent(IEnumerable<ViewUserPassword> passwords) =>
        passwords?.OrderByDescending(password => password.CreatedDate).FirstOrDefault();

    private bool Matches(string rawPassword, ViewUserPassword password) =>
        !string.IsNullOrEmpty(rawPassword) && password.Hash != null &&
        _passwordHasherFactory.GetHasherForVersion(password.HasherId).VerifyPasswordMatches(rawPassword, password.ToHashedPassword());

    private int AgeInDays(ViewUserPassword password) => (int)(_dateInteractor.GetNow() - password.CreatedDate).TotalDays;
}
