/*
 * Tests the copy methods and the data-annotation validation of UserSpecification. Spec builds one
 * fully populated specification through the long positional constructor, and only the email and
 * the error set can be varied per test. The clone tests compare the copy's fields with the
 * original's. The validation test runs the standard Validator with every property checked.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.Domain.Models.Extensions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using Obverel.Domain.Models.User.Errors.Interfaces;
using Xunit;

namespace Obverel.Domain.Models.Tests;

public class UserSpecificationTests
{
    /// <summary>
    /// The arguments are positional and must follow the constructor's parameter order. The default
    /// email is short enough that Spec() passes validation.
    /// </summary>
    private static UserSpecification Spec(string email = "jane@example.com", ErrorContainerSet errors = null) =>
        new("Jane Doe", true, true, UserType.Agent, "Jane", "Doe", "Doe, Jane", email, "555", "1 Main", null, "Atlanta",
            "GA", "30350", "USA", "u1", null, null, 3, 4, "LOC", 5, true, 9, "Dashboard", "Ticket", new[] { "T1" },
            "AD", null, "AD", null, 2, "corp", "S-1", "S-1", true, true, errors);

    [Fact]
    public void CloneWithResolvedUserId_changes_only_the_user_id()
    {
        var original = Spec(errors: ErrorContainerSet.FromSingleErrorContainer(new ErrorContainer("old", "src")));

        // The resolved id replaces both UserId and ResolvableUserId, and every other field is
        // carried over. Assert.Same shows that the clone shares the original's Errors instance.
        var clone = original.CloneWithResolvedUserId("Jane.Doe");

        Assert.Equal("Jane.Doe", clone.UserId);
        Assert.Equal("Jane.Doe", clone.ResolvableUserId);
        Assert.Equal(original.EmailAddress, clone.EmailAddress);
        Assert.Equal(original.AuthenticationSource, clone.AuthenticationSource);
        Assert.Equal(original.UserTemplateIdsForPermissionsAndGroups, clone.UserTemplateIdsForPermissionsAndGroups);
        Assert.Same(original.Errors, clone.Errors);
        Assert.True(clone.ShouldBePersisted);
    }

    [Fact]
    public void CloneWithErrors_adds_the_errors_and_keeps_or_overrides_persistence()
    {
        var original = Spec(errors: ErrorContainerSet.FromSingleErrorContainer(new ErrorContainer("old", "src")));
        var added = new ErrorContainerSet(new IErrorContainer[] { new ErrorContainer("new", "src") });

        var kept = original.CloneWithErrors(added);
        var dropped = original.CloneWithErrors(added, shouldBePersisted: false);

        // The new errors are appended after the existing ones, in order. Persistence stays true
        // unless shouldBePersisted: false is passed.
        Assert.Equal(new[] { "old", "new" }, kept.Errors.Select(e => e.Message));
        Assert.True(kept.ShouldBePersisted);
        Assert.False(dropped.ShouldBePersisted);
        // The original still holds only its one error, so CloneWithErrors builds a new set rather
        // than adding to the original's set.
        Assert.Single(original.Errors);
    }

    [Fact]
    public void Property_validation_reports_values_longer_than_the_user_columns()
    {
        var valid = Spec();
        // A 101-character email must be rejected, and the test expects EmailAddress to be the only
        // member that fails.
        var tooLong = Spec(email: new string('a', 101));
        var results = new List<ValidationResult>();

        // Passing true for validateAllProperties makes Validator check every attribute, including
        // length limits, and not only Required.
        Assert.True(Validator.TryValidateObject(valid, new ValidationContext(valid), new List<ValidationResult>(), true));
        Assert.False(Validator.TryValidateObject(tooLong, new ValidationContext(tooLong), results, true));
        Assert.Equal(nameof(UserSpecification.EmailAddress), Assert.Single(results).MemberNames.Single());
    }
}
