/*
 * Sends user creates and updates over HTTP with a full licence, and checks both the JSON answer
 * and the domain object handed to the user repository, captured with Arg.Do. The constructor sets
 * the licence parameter before Fresh, then registers organization 3, which both tests use as
 * primary organization. The create test arranges UDF definitions, a location, a department and a
 * read-back by the number CreateUser returns; the update test feeds three successive reads and
 * expects a profile-change mail.
 */
using System.Net;
using NSubstitute;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.ApiV2.Site.Models.DTO.Users.Udfs;
using Obverel.Domain.DataAccess.Models.SpecialFunctions;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Email.Notification;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>The users' writes over HTTP, past the licence check, called by a system administrator.</summary>
public class UserJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;
    /// <summary>
    /// Kept so both tests configure and capture on the same fake that Fresh is given.
    /// </summary>
    private readonly IUserRepository _users;

    public UserJobTests(LicensedApiV2Factory factory)
    {
        // A productivity licence lets only agents be users: here the site has a full licence.
        factory.Parameters["IsProductivityMode"] = "0";
        _users = factory.Fake<IUserRepository>();
        // Fresh receives the fakes the tests configure, after the licence parameter above has been
        // set.
        _factory = factory.Fresh(_users, factory.Fake<IOrganizationRepository>(), factory.Fake<IEmailNotificationRepository>(), factory.Fake<ILocationsRepository>(), factory.Fake<IDepartmentRepository>());
        // The stored user built by Ada and the created one both name organization 3.
        factory.Fake<IOrganizationRepository>().GetOrganizationAsync(3).Returns(new ExistingOrganization { Id = 3, Name = "Acme" });
    }

    /// <summary>
    /// Builds stored user 41 with login ada; only the last name varies, so successive reads can
    /// show a before and after.
    /// </summary>
    private static User Ada(string lastName) => new()
    {
        UserNumber = 41, Id = "ada", FirstName = "Ada", LastName = lastName, DisplayName = "Ada " + lastName, IsActive = true,
        Email = "ada@example.com", TimeZone = 5, HomePage = HomePage.IssueHub, RedirectAfterIssueSubmit = RedirectAfterIssueSubmit.IssueHub,
        PrimaryOrganization = new ReferencedEntity<int, int> { Id = 3, Iid = 3 }, Udf = []
    };

    [Fact]
    public async Task AUserIsCreated()
    {
        // Filled by Arg.Do when CreateUser runs; it stays null if the call never reaches the
        // repository, and the asserts below then throw.
        CreateUser created = null;
        // Ids 1 and 2 match the Iids of the DTO's text and date values, and each definition's type
        // pairs with the value class asserted below.
        _users.GetUdfDefinitions().Returns([new UdfDefinition { Id = 1, DisplayName = "Role", Type = UdfType.Text }, new UdfDefinition { Id = 2, DisplayName = "Born", Type = UdfType.Date }]);
        // 42 is the new user number; the read-back below is matched on it.
        _users.CreateUser(Arg.Do<CreateUser>(u => created = u), "admin").Returns(42);
        _factory.Fake<ILocationsRepository>().Search(Arg.Is<LocationFilter>(l => l.Iid.Values.Single() == 8)).Returns(new Paged<ViewLocation>(1, [new ViewLocation { Iid = 8, Id = "HQ" }]));
        _factory.Fake<IDepartmentRepository>().Search(Arg.Is<DepartmentFilter>(d => d.Id.Values.Single() == 6)).Returns(new Paged<ViewDepartment>(1, [new ViewDepartment { Id = 6, IsActive = true }]));
        _users.Get(Arg.Is<UserFilter>(f => f.UserNumber.Values.Single() == 42), Arg.Any<Permission>())
            .Returns([new User { UserNumber = 42, Id = "grace", DisplayName = "Grace Hopper", Udf = [] }]);

        var (status, body) = await _factory.Client().Send(HttpMethod.Post, "/Users", new CreateUserDTO
        {
            Id = "grace", FirstName = "Grace", LastName = "Hopper", DisplayName = "Grace Hopper", PrimaryOrganizationIid = 3, LocationIid = 8, DepartmentIid = 6, Email = "grace@example.com",
            TimeZone = TimeZonesDTO.AK, HomePage = HomePageDTO.IssueHub, RedirectAfterIssueSubmit = RedirectAfterIssueSubmitDTO.IssueHub,
            Udfs = new WritableUserUdfValuesDTO { TextFields = [new TextUdfValueDTO { Iid = 1, Value = "Admiral" }], DateFields = [new DateUdfValueDTO { Iid = 2, Value = new DateOnly(1906, 12, 9) }], ListFields = [] }
        });

        Assert.True(status == HttpStatusCode.Created, status + " " + body);
        // Iid 42 and the display name come from the read-back, not from the request.
        Assert.Equal((42, "Grace Hopper"), ((int)body["data"]["iid"], (string)body["data"]["displayName"]));
        // TimeZonesDTO.AK arrives in the domain as 2, and PrimaryOrganizationIid 3 as
        // PrimaryOrganizationId 3.
        Assert.Equal(("grace", "Hopper", 3, 2, "grace@example.com"), (created.Id, created.LastName, created.PrimaryOrganizationId, created.TimeZone, created.Email));
        Assert.Equal((8, 6), (created.LocationIid, created.DepartmentId));
        Assert.Equal("Admiral", created.Udf.OfType<TextUserDefinedFieldValue>().Single(u => u.Id == 1).Value);
        // The DateOnly 1906-12-09 becomes a DateTime at midnight of that day.
        Assert.Equal(new DateTime(1906, 12, 9), created.Udf.OfType<DateUserDefinedFieldValue>().Single(u => u.Id == 2).Value);
    }

    [Fact]
    public async Task AUserIsUpdated()
    {
        UpdateUser updated = null;
        // Read by the controller, by the update before it and after it.
        _users.Get(Arg.Is<UserFilter>(f => f.UserNumber.Values.Single() == 41), Arg.Any<Permission>()).Returns([Ada("Lovelace")], [Ada("Lovelace")], [Ada("King")]);
        _users.DoesExist(41).Returns(true);
        // Arg.Do captures the update for the asserts; the second argument must be admin for it to
        // match.
        _users.UpdateUser(Arg.Do<UpdateUser>(u => updated = u), "admin").Returns(Task.CompletedTask);
        // The labels that the profile change notification's text is translated with.
        _factory.Fake<ISpecialFunctionRepository>().GetSpecialFunctionLabels().Returns(new SpecialFunctionLabels());

        var (status, body) = await _factory.Client().Send(HttpMethod.Put, "/Users/41", new UpdateUserDTO
        {
            FirstName = "Ada", LastName = "King", DisplayName = "Ada King", PrimaryOrganizationIid = 3, IsActive = true, Email = "ada@example.com",
            TimeZone = (TimeZonesDTO)5, HomePage = HomePageDTO.IssueHub, RedirectAfterIssueSubmit = RedirectAfterIssueSubmitDTO.IssueHub
        });

        Assert.True(status == HttpStatusCode.OK, status + " " + body);
        Assert.Equal("King", (string)body["data"]["lastName"]);
        // The login ada is not in the request; it is carried over from stored user 41.
        Assert.Equal((41, "ada", "King", "Ada King"), (updated.UserNumber, updated.Id, updated.LastName, updated.DisplayName));
        // Outgoing mail and profile notifications are on: the user is told of the change.
        await _factory.Fake<IEmailNotificationRepository>().Received().Create(Arg.Is<CreateEmailNotification>(m => m.ToUserID == "ada" && m.Email == "ada@example.com" && m.Subject.Contains("profile")));
    }
}
