/*
 * Tests UserSpecificationSetImportDispatcher with the license validator always passing, a user id
 * resolver that returns the specs unchanged and the real property validator. A valid set reaches
 * MergeUsersInBatch once, while a set with one overlong property or a null set is refused.
 */
using System.ComponentModel.DataAnnotations;
using NSubstitute;
using Obverel.Domain.Business.ActiveDirectory.Dispatchers;
using Obverel.Domain.Business.LegacyValidation;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Resolvers.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Licensing.Interfaces;
using Obverel.Domain.Models.User;
using Xunit;

namespace Obverel.Domain.Business.Tests.Users;

/// <summary>Importing a set of user specifications (Active Directory import): checked, licensed, then merged; the database is faked.</summary>
public class UserSpecificationSetTests
{
    private readonly IUserRepository _users = Substitute.For<IUserRepository>();
    private readonly IDomainSetValidatorAsync<ILicenseValidatableUserModel> _licenseValidator = Substitute.For<IDomainSetValidatorAsync<ILicenseValidatableUserModel>>();
    private readonly UserSpecificationSetImportDispatcher _dispatcher;

    public UserSpecificationSetTests()
    {
        var licensed = Substitute.For<IDomainValidationResults>();
        licensed.IsValid.Returns(true);
        _licenseValidator.ValidateSetAsync(Arg.Any<IEnumerable<ILicenseValidatableUserModel>>()).Returns(licensed);

        var userIdResolver = Substitute.For<IUserIdResolver>();
        // Returns its first argument, so user ids reach the merge exactly as the specs give them.
        userIdResolver.Resolve(Arg.Any<IEnumerable<UserSpecification>>(), Arg.Any<Func<UserSpecification, string, UserSpecification>>())
            .Returns(call => call.ArgAt<IEnumerable<UserSpecification>>(0));

        _dispatcher = new UserSpecificationSetImportDispatcher(_licenseValidator, _users, Substitute.For<ITracingInteractor>(),
            userIdResolver, new UserSpecificationSetPropertyValidator());
    }

    /// <summary>
    /// Only the user id and first name vary; every other constructor value is the same for each
    /// spec.
    /// </summary>
    private static UserSpecification Spec(string userId, string firstName = "Jane") =>
        new(userId, false, true, UserType.Agent, firstName, "Doe", "Doe, Jane", "jane@example.com", "555", "1 Main", null, "Atlanta",
            "GA", "30350", "USA", null, null, null, 3, null, null, 5, true, 9, "Dashboard", "Standard", new[] { "Template" },
            "ActiveDirectory", null, "ActiveDirectory", null, 2, "corp", "S-1", "S-1", true, true, null);

    [Fact]
    public async Task Valid_set_is_merged_into_the_users_table_as_an_Active_Directory_import()
    {
        await _dispatcher.ImportUserSpecificationSetAsync(new UserSpecificationSet(new[] { Spec("jdoe"), Spec("asmith") }));

        // The merge is called once with both ids, in their original order, and "ActiveDirectory"
        // as the second argument.
        await _users.Received(1).MergeUsersInBatch(
            Arg.Is<UserSpecificationSet>(set => set.Select(u => u.UserId).SequenceEqual(new[] { "jdoe", "asmith" })), "ActiveDirectory");
    }

    [Fact]
    public async Task Set_with_an_overlong_property_is_refused_before_anything_is_merged()
    {
        // A 51-character first name on the second spec is enough to refuse the whole set.
        var set = new UserSpecificationSet(new[] { Spec("jdoe"), Spec("asmith", firstName: new string('A', 51)) });

        await Assert.ThrowsAsync<ValidationException>(() => _dispatcher.ImportUserSpecificationSetAsync(set));

        // No merge is attempted, not even for the valid first spec.
        await _users.DidNotReceiveWithAnyArgs().MergeUsersInBatch(default, default);
    }

    [Fact]
    public async Task Missing_set_is_refused()
    {
        // Any exception type is accepted for a null set.
        await Assert.ThrowsAnyAsync<Exception>(() => _dispatcher.ImportUserSpecificationSetAsync(null));
    }
}
