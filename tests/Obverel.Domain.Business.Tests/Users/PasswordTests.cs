/*
 * Tests PasswordManager against an in-memory list that stands in for the password table. Reads
 * return a copy of _stored and Insert appends to it, so hashes written by SavePassword and records
 * placed by Store are both visible to later checks. Store hashes with InfernoPasswordHasher at a
 * low work factor, and the manager picks a hasher through the real factory. The last test builds
 * AuthenticationInteractor over the same manager to check API sign-in.
 */
using NSubstitute;
using Obverel.Domain.Business.Authentication.Interactors;
using Obverel.Domain.Business.Authentication.Passwords;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Passwords;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models.User;
using Xunit;

namespace Obverel.Domain.Business.Tests.Users;

/// <summary>Password hashing, checking and ageing, and the API sign-in that rests on them; the database is faked.</summary>
public class PasswordTests
{
    private const int _userNbr = 7;
    private const string _userId = "jdoe";
    /// <summary>
    /// Saved on every record Store writes, next to its hash and salt.
    /// </summary>
    private const int _lowWorkFactor = 1000;

    private readonly IUserPasswordRepository _passwords = Substitute.For<IUserPasswordRepository>();
    private readonly IUserRepository _users = Substitute.For<IUserRepository>();
    private readonly ICachedParametersRepository _parameters = Substitute.For<ICachedParametersRepository>();
    private readonly List<ViewUserPassword> _stored = new();
    private readonly PasswordManager _manager;

    public PasswordTests()
    {
        // Each call returns a new copy of _stored, so later changes to the list show up on the
        // next call but not in lists already returned.
        _passwords.GetPasswordsByUserNbr(_userNbr).Returns(_ => _stored.ToList());
        // SavePassword's write ends up in _stored, where the test can look at the hash.
        _passwords.When(p => p.Insert(Arg.Any<ViewUserPassword>())).Do(call => _stored.Add(call.Arg<ViewUserPassword>()));
        // Methods that take a user id reach the stored records through this mapping, from "jdoe"
        // to 7.
        _users.GetUserNumber(_userId).Returns(_userNbr);
        _manager = new PasswordManager(new PasswordHasherFactory(), Substitute.For<ITracingInteractor>(), _passwords, _parameters, _users);
    }

    /// <summary>
    /// Writes a record directly, with a new salt, bypassing the manager, so a test can set its age
    /// and forced-expiry flag.
    /// </summary>
    private void Store(string password, DateTime created, bool isExpirationForced = false)
    {
        var hasher = new InfernoPasswordHasher();
        var salt = hasher.GenerateSalt();
        _stored.Add(new ViewUserPassword
        {
            UserNbr = _userNbr,
            Hash = hasher.HashPassword(password, salt, _lowWorkFactor),
            Salt = salt,
            WorkFactor = _lowWorkFactor,
            HasherId = hasher.Id,
            CreatedDate = created,
            IsPasswordExpirationForced = isExpirationForced
        });
    }

    [Fact]
    public async Task Saved_password_is_hashed_and_checks_only_against_itself()
    {
        await _manager.SavePassword(_userId, "Correct-Horse-9", _userId);

        // The stored hash differs from the password's raw UTF-8 bytes.
        Assert.NotEqual("Correct-Horse-9"u8.ToArray(), Assert.Single(_stored).Hash);
        Assert.True(await _manager.ValidatePassword(_userNbr, "Correct-Horse-9"));
        // The check is case-sensitive, and an empty password fails.
        Assert.False(await _manager.ValidatePassword(_userNbr, "correct-horse-9"));
        Assert.False(await _manager.ValidatePassword(_userNbr, ""));
    }

    [Fact]
    public async Task Only_the_newest_password_signs_in_but_every_old_one_counts_as_reused()
    {
        // The records are 40 days and 1 day old; only the newer one validates, but both count
        // against reuse.
        Store("Old-Password-1", DateTime.Now.AddDays(-40));
        Store("New-Password-2", DateTime.Now.AddDays(-1));

        Assert.False(await _manager.ValidatePassword(_userNbr, "Old-Password-1"));
        Assert.True(await _manager.ValidatePassword(_userNbr, "New-Password-2"));
        Assert.True(await _manager.IsPasswordReUsed(_userNbr, "Old-Password-1"));
        Assert.False(await _manager.IsPasswordReUsed(_userNbr, "Never-Used-3"));
    }

    [Fact]
    public async Task Legacy_password_checks_against_the_password_but_not_against_its_stored_form()
    {
        var hasher = new LegacyPasswordHasher();
        var hash = hasher.HashPassword("Legacy-Pass-1").Hash;
        // A record from the legacy hasher, with an empty salt; the manager picks the hasher by
        // HasherId.
        _stored.Add(new ViewUserPassword { UserNbr = _userNbr, Hash = hash, Salt = [], HasherId = hasher.Id, CreatedDate = DateTime.Now });

        Assert.True(await _manager.ValidatePassword(_userNbr, "Legacy-Pass-1"));
        // Passing the stored hash itself, read as text, as the password is refused.
        Assert.False(await _manager.ValidatePassword(_userNbr, System.Text.Encoding.UTF8.GetString(hash)));
    }

    [Fact]
    public async Task Password_status_follows_maximum_age_and_forced_expiry()
    {
        // No maximum age is configured (the substitute returns 0) and no record exists, so the
        // status is NotSet.
        Assert.Equal(PasswordExpirationStatus.NotSet, await _manager.GetPasswordStatus(_userId));

        _parameters.GetParameterValueAsIntSync(Globals.ApplicationParameter.PasswordMaximumAgeDays).Returns(30);
        Store("Aged-Password-1", DateTime.Now.AddDays(-10));
        Assert.Equal(PasswordExpirationStatus.Set, await _manager.GetPasswordStatus(_userId));
        // The record is 10 days old, within the 30-day limit, so the status is Set and the age is
        // 10.
        Assert.Equal(10, await _manager.GetUserPasswordAgeInDays(_userId));

        Store("Aged-Password-2", DateTime.Now.AddDays(-31));
        // Removes the 10-day-old record, so only the 31-day-old one remains, and it is past the
        // 30-day limit.
        _stored.RemoveAt(0);
        Assert.Equal(PasswordExpirationStatus.Expired, await _manager.GetPasswordStatus(_userId));

        _stored.Clear();
        // A forced expiry makes even a brand-new password Expired.
        Store("Forced-Password-3", DateTime.Now, isExpirationForced: true);
        Assert.Equal(PasswordExpirationStatus.Expired, await _manager.GetPasswordStatus(_userId));
    }

    [Fact]
    public async Task Api_sign_in_needs_an_active_user_who_may_log_in_and_the_right_password()
    {
        Store("Sign-In-Password", DateTime.Now);
        var user = new User { Id = _userId, UserNumber = _userNbr, IsActive = true, CanLogin = true };
        _users.GetById(_userId).Returns(user);
        var authentication = new AuthenticationInteractor(_users, _manager, Substitute.For<IApplicationParameterInteractor>());

        Assert.True(await authentication.AuthenticateUser(_userId, "Sign-In-Password"));
        Assert.False(await authentication.AuthenticateUser(_userId, "Sign-In-Pasword"));
        // The repository is not set up for this id, so sign-in fails even though the password is
        // correct.
        Assert.False(await authentication.AuthenticateUser("<script>" + _userId, "Sign-In-Password"));

        // GetById returns this same object, so changing CanLogin affects the next sign-in attempt.
        user.CanLogin = false;
        Assert.False(await authentication.AuthenticateUser(_userId, "Sign-In-Password"));
    }
}
