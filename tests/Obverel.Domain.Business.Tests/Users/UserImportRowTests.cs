/*
 * Tests UserForImportValidator on one row at a time. The constructor fakes the lookups: "taken" is
 * the only user id that is not unique, organization 1 is the only organization, and "HQ" is the
 * only location. Row() builds a row that passes; each Mistakes entry changes one property and
 * names the property that must carry an error.
 */
using NSubstitute;
using Obverel.Domain.Business.Users.Import.Validators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Import.Interfaces;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User.Import;
using Xunit;

namespace Obverel.Domain.Business.Tests.Users;

/// <summary>One row of a Users import file, checked by the template's rules; the lookups are faked.</summary>
public class UserImportRowTests
{
    private readonly UserForImportValidator _validator;

    public UserImportRowTests()
    {
        var users = Substitute.For<IUserImportRepository>();
        users.IsUserIdUnique(Arg.Any<string>()).Returns(true);
        users.IsUserIdUnique("taken").Returns(false);
        var organizations = Substitute.For<IOrganizationRepository>();
        // No other organization id is set up, so the lookup for 2 finds no organization and that
        // row fails.
        organizations.GetOrganizationAsync(1).Returns(new ExistingOrganization());
        var locations = Substitute.For<ILocationsRepository>();
        // A location exists only when the filter's Id values include "HQ".
        locations.ExistsAsync(Arg.Any<LocationFilter>()).Returns(call => call.Arg<LocationFilter>().Id.Values.Contains("HQ"));
        _validator = new UserForImportValidator(users, organizations, locations, Substitute.For<IDepartmentRepository>());
    }

    private static UserForImport Row() => new()
    {
        UserID = "jdoe", FirstName = "Jane", LastName = "Doe", PrimaryOrganizationID = 1, TimeZoneID = 5,
        Email = "jane@example.com", LocationID = "HQ"
    };

    [Fact]
    public async Task Complete_row_passes()
    {
        Assert.True((await _validator.ValidateAsync(Row())).IsValid);
    }

    /// <summary>
    /// "j doe" fails because of its space, and AuthenticationTypeId 3 is reported under
    /// AuthenticationSource, not under its own name.
    /// </summary>
    public static TheoryData<Action<UserForImport>, string> Mistakes => new()
    {
        { r => r.UserID = "taken", nameof(UserForImport.UserID) },
        { r => r.UserID = "j doe", nameof(UserForImport.UserID) },
        { r => r.LastName = "", nameof(UserForImport.LastName) },
        { r => r.PrimaryOrganizationID = 2, nameof(UserForImport.PrimaryOrganizationID) },
        { r => r.LocationID = "Annex", nameof(UserForImport.LocationID) },
        { r => r.Email = "jane.example.com", nameof(UserForImport.Email) },
        { r => r.State = "North Carolina Piedmont", nameof(UserForImport.State) },
        { r => r.AuthenticationTypeId = 3, nameof(UserForImport.AuthenticationSource) },
    };

    [Theory]
    [MemberData(nameof(Mistakes))]
    public async Task Row_with_a_mistake_is_reported_on_that_column(Action<UserForImport> mistake, string column)
    {
        var row = Row();
        mistake(row);

        var result = await _validator.ValidateAsync(row);

        // Contains, not Single: other errors may come with the expected one.
        Assert.Contains(result.Errors, e => e.PropertyName == column);
    }
}
