/*
 * Runs shared theories over the directory's controllers against the in-development factory. Each
 * row pairs a request with the repository stub it needs and the JSON field or repository call it
 * expects. The constructor hands the six repository fakes to Fresh and stubs the acting admin and
 * its primary organization. Send turns a row's request text into a method and URL for the factory
 * client, and At reads one value from the response by a dotted path, so a row can name a nested
 * field, such as a user defined field, without its own parsing code.
 */
using System.Net;
using System.Text.Json.Nodes;
using NSubstitute;
using Obverel.ApiV2.Site.Models.DTO.Departments;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.ApiV2.Site.Models.DTO.Locations;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.Visibility;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// The jobs that the directory's entities (users, organizations, groups, locations, departments) share, over HTTP
/// past the licence check, called by a system administrator: list, search, read, user defined field definitions,
/// delete, and the refusal of a create whose key is taken.
/// </summary>
public class DirectoryJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    private readonly InDevelopmentApiV2Factory _factory;

    public DirectoryJobTests(InDevelopmentApiV2Factory factory)
    {
        // A productivity licence lets only agents be users: here the site has a full licence.
        factory.Parameters["IsProductivityMode"] = "0";
        // The six fakes these theories stub are handed to Fresh before the constructor adds its
        // own stubs.
        _factory = factory.Fresh(factory.Fake<IUserRepository>(), factory.Fake<IOrganizationRepository>(), factory.Fake<ICreateOrganizationRepository>(),
            factory.Fake<IGroupRepository>(), factory.Fake<ILocationsRepository>(), factory.Fake<IDepartmentRepository>());
        // The acting user as the database holds it (a user search reads its primary organization).
        factory.Fake<IUserRepository>().GetById("admin").Returns(new User { UserNumber = 1, Id = "admin", IsAgent = true, IsSysAdmin = true, PrimaryOrganization = new ReferencedEntity<int, int> { Id = 3, Iid = 3 } });
        // Answers the lookup of organization 3, which is named as the acting user's primary
        // organization.
        factory.Fake<IOrganizationRepository>().GetOrganizationAsync(3).Returns(Acme());
    }

    /// <summary>
    /// User 41 carries one user defined field of each kind (text 1, date 2, and list 5 with option
    /// 9), so the theories can check each group of udfs in the mapped output.
    /// </summary>
    private static User Ada() => new()
    {
        UserNumber = 41, Id = "ada", DisplayName = "Ada Lovelace", PrimaryOrganization = new ReferencedEntity<int, int> { Id = 3, Iid = 3 },
        Udf = [new TextUserDefinedFieldValue { Id = 1, Value = "Analyst" }, new DateUserDefinedFieldValue { Id = 2, Value = new DateTime(1815, 12, 10) }, new ListUserDefinedFieldValue { Id = 5, Value = 9 }]
    };

    /// <summary>
    /// Organization 3: its Zip is read back as postalCode, and its one text field as
    /// udfs.textFields.0.value.
    /// </summary>
    private static ExistingOrganization Acme() => new() { Id = 3, Name = "Acme", Zip = "12345", Udf = [new TextUserDefinedFieldValue { Id = 1, Value = "Gold" }] };

    /// <summary>
    /// Location 8 keeps its user defined field in the flat Udf1 property, which the search theory
    /// expects as the first text field of udfs.
    /// </summary>
    private static ViewLocation HeadOffice() => new() { Iid = 8, Id = "HQ", Name = "Head office", Udf1 = "Badge reader" };

    /// <summary>
    /// Group 12 belongs to organization 3, which is read back as primaryOrganizationIid.
    /// </summary>
    private static Group NightShift() => new() { GroupNumber = 12, Id = "night", DisplayName = "Night shift", PrimaryOrganizationId = 3 };

    /// <summary>
    /// A contains criterion with one value; the stubs below match only when that value reaches the
    /// repository filter as its only value.
    /// </summary>
    private static StringCriteriaDTO Contains(string text) => new() { Type = StringMatchTypeDTO.Contains, Values = [text] };

    /// <summary>
    /// Each row gives the request as method and path, the stub it needs, the body (null for a GET),
    /// and the expected iid and the value at a path. A GET row's stub matches a page size of 5
    /// taken from the query string, and a Search row's stub matches the criterion's text, so the
    /// row fails unless these arrive. The group row shows that the DTO's Name arrives as the
    /// filter's DisplayName.
    /// </summary>
    public static TheoryData<string, Action<LicensedApiV2Factory>, object, int, string, string> Lists => new()
    {
        {
            "GET /Users?pageSize=5", f => f.Fake<IUserRepository>().GetPaged(Arg.Is<UserFilter>(u => u.PageSize == 5), Arg.Any<Permission>(), Arg.Any<ContextUser>(), Arg.Any<RecordType>())
                .Returns(new Paged<User>(1, [Ada()])), null, 41, "displayName", "Ada Lovelace"
        },
        {
            "POST /Users/Search", f => f.Fake<IUserRepository>().GetPaged(Arg.Is<UserFilter>(u => u.DisplayName.Values.Single() == "Ada"), Arg.Any<Permission>(), Arg.Any<ContextUser>(), Arg.Any<RecordType>())
                .Returns(new Paged<User>(1, [Ada()])), new UserFilterDTO { DisplayName = Contains("Ada") }, 41, "udfs.dateFields.0.value", "1815-12-10"
        },
        {
            "GET /Organizations?pageSize=5", f => f.Fake<IOrganizationRepository>().GetPaged(Arg.Is<OrganizationFilter>(o => o.PageSize == 5))
                .Returns(new Paged<ExistingOrganization>(1, [Acme()])), null, 3, "name", "Acme"
        },
        {
            "POST /Organizations/Search", f => f.Fake<IOrganizationRepository>().GetPaged(Arg.Is<OrganizationFilter>(o => o.Name.Values.Single() == "Ac"))
                .Returns(new Paged<ExistingOrganization>(1, [Acme()])), new OrganizationFilterDTO { Name = Contains("Ac") }, 3, "udfs.textFields.0.value", "Gold"
        },
        {
            "GET /Groups?pageSize=5", f => f.Fake<IGroupRepository>().GetPaged(Arg.Is<GroupFilter>(g => g.PageSize == 5))
                .Returns(new Paged<Group>(1, [NightShift()])), null, 12, "name", "Night shift"
        },
        {
            "POST /Groups/Search", f => f.Fake<IGroupRepository>().GetPaged(Arg.Is<GroupFilter>(g => g.DisplayName.Values.Single() == "Night"))
                .Returns(new Paged<Group>(1, [NightShift()])), new GroupFilterDTO { Name = Contains("Night") }, 12, "primaryOrganizationIid", "3"
        },
        {
            "GET /Locations?pageSize=5", f => f.Fake<ILocationsRepository>().Search(Arg.Is<LocationFilter>(l => l.PageSize == 5))
                .Returns(new Paged<ViewLocation>(1, [HeadOffice()])), null, 8, "name", "Head office"
        },
        {
            "POST /Locations/Search", f => f.Fake<ILocationsRepository>().Search(Arg.Is<LocationFilter>(l => l.Name.Values.Single() == "Head"))
                .Returns(new Paged<ViewLocation>(1, [HeadOffice()])), new LocationFilterDTO { Name = Contains("Head") }, 8, "udfs.textFields.0.value", "Badge reader"
        },
        {
            "GET /Departments?pageSize=5", f => f.Fake<IDepartmentRepository>().Search(Arg.Is<DepartmentFilter>(d => d.PageSize == 5))
                .Returns(new Paged<ViewDepartment>(1, [new ViewDepartment { Id = 6, Name = "Finance", IsActive = true }])), null, 6, "name", "Finance"
        },
        {
            "POST /Departments/Search", f => f.Fake<IDepartmentRepository>().Search(Arg.Is<DepartmentFilter>(d => d.Name.Values.Single() == "Fin"))
                .Returns(new Paged<ViewDepartment>(1, [new ViewDepartment { Id = 6, Name = "Finance", IsActive = true }])), new DepartmentFilterDTO { Name = Contains("Fin") }, 6, "isActive", "true"
        },
    };

    /// <summary>A list's paging and a search's criteria reach the repository, and its page comes back mapped (a field at <paramref name="path"/> checked).</summary>
    [Theory]
    [MemberData(nameof(Lists))]
    public async Task AListOrSearchAnswersTheRepositorysPage(string request, Action<LicensedApiV2Factory> arrange, object filter, int iid, string path, string value)
    {
        arrange(_factory);

        var (status, body) = await Send(request, filter);

        Assert.True(status == HttpStatusCode.OK, $"{request}: {status} {body}");
        // Only the first entity is checked, since each stub returns a page of one.
        var entity = body["data"][0];
        // At takes one step per dotted part: for udfs.dateFields.0.value it takes udfs, then
        // dateFields, then index 0, then value. A missing property name yields null rather than an
        // exception, so a wrong path fails as a value mismatch.
        Assert.Equal((iid, value), ((int)entity["iid"], At(entity, path)));
        // numberOfItems carries the page total from the stub, which is 1 in every row.
        Assert.Equal(1, (int)body["pagination"]["numberOfItems"]);
    }

    /// <summary>
    /// Each row reads one entity by the iid in its path. The user read goes through Get with a user
    /// number filter; organizations and groups go through GetPaged with an id filter.
    /// </summary>
    public static TheoryData<string, Action<LicensedApiV2Factory>, string, string> Reads => new()
    {
        { "GET /Users/41", f => f.Fake<IUserRepository>().Get(Arg.Is<UserFilter>(u => u.UserNumber.Values.Single() == 41), Arg.Any<Permission>()).Returns([Ada()]), "udfs.listFields.0.value", "9" },
        { "GET /Organizations/3", f => f.Fake<IOrganizationRepository>().GetPaged(Arg.Is<OrganizationFilter>(o => o.Id.Values.Single() == 3)).Returns(new Paged<ExistingOrganization>(1, [Acme()])), "postalCode", "12345" },
        { "GET /Groups/12", f => f.Fake<IGroupRepository>().GetPaged(Arg.Is<GroupFilter>(g => g.GroupNumber.Values.Single() == 12)).Returns(new Paged<Group>(1, [NightShift()])), "name", "Night shift" },
    };

    /// <summary>The iid of the route reaches the repository, and the one entity it finds comes back mapped (a field at <paramref name="path"/> checked).</summary>
    [Theory]
    [MemberData(nameof(Reads))]
    public async Task AnEntityIsReadByItsIid(string request, Action<LicensedApiV2Factory> arrange, string path, string value)
    {
        arrange(_factory);

        var (status, body) = await Send(request);

        Assert.True(status == HttpStatusCode.OK, $"{request}: {status} {body}");
        // The expected iid is the route's last segment: GET /Users/41 gives 41.
        Assert.Equal((int.Parse(request.Split('/').Last()), value), ((int)body["data"]["iid"], At(body["data"], path)));
    }

    /// <summary>
    /// The func returns each fake as the definition interface, so one stub setup serves both
    /// repositories.
    /// </summary>
    public static TheoryData<string, Func<LicensedApiV2Factory, IUdfDefinitionRetrievalRepository>> UdfDefinitions => new()
    {
        { "GET /Users/Udfs", f => f.Fake<IUserRepository>() },
        { "GET /Organizations/Udfs", f => f.Fake<IOrganizationRepository>() },
    };

    /// <summary>The definitions are sorted into text, date and list fields, a list field with its options.</summary>
    [Theory]
    [MemberData(nameof(UdfDefinitions))]
    public async Task UdfDefinitionsAreListedByType(string request, Func<LicensedApiV2Factory, IUdfDefinitionRetrievalRepository> repository)
    {
        // There are three definitions, one per type, and the list one is a ListUdfDefinition
        // carrying one option, so each output group gets exactly one entry.
        repository(_factory).GetUdfDefinitions().Returns(new UdfDefinition[]
        {
            new() { Id = 1, DisplayName = "Badge", Type = UdfType.Text },
            new() { Id = 2, DisplayName = "Since", Type = UdfType.Date },
            new ListUdfDefinition { Id = 5, DisplayName = "Shift", Type = UdfType.List, Options = [new ListUdfOption { Id = 2, Value = "Night" }] },
        });

        var (status, body) = await Send(request);

        Assert.True(status == HttpStatusCode.OK, $"{request}: {status} {body}");
        var data = body["data"];
        Assert.Equal(("Badge", "Since", "Shift"), ((string)data["textFields"][0]["name"], (string)data["dateFields"][0]["name"], (string)data["listFields"][0]["name"]));
        // An option's Value is expected under displayText.
        Assert.Equal("Night", (string)data["listFields"][0]["options"][0]["displayText"]);
    }

    /// <summary>
    /// The organization delete takes its target and replacement organizations, 3 and 4, from the
    /// body rather than the route; the other rows take the iid from the path.
    /// </summary>
    public static TheoryData<string, object, Func<LicensedApiV2Factory, Task>> Deletes => new()
    {
        { "DELETE /Users/41", null, f => f.Fake<IUserRepository>().Received().Delete(41, "admin") },
        { "DELETE /Organizations", new DeleteOrganizationDTO { TargetOrganizationIId = 3, UserReplacementPrimaryOrganizationIId = 4 }, f => f.Fake<IOrganizationRepository>().Received().Delete(3, 4, "admin") },
        { "DELETE /Groups/12", null, f => f.Fake<IUserRepository>().Received().Delete(12, "admin") },
        { "DELETE /Departments/6", null, f => f.Fake<IDepartmentRepository>().Received().Delete(6, "admin") },
    };

    /// <summary>A delete (a job in development: <c>FEATURE_INDEV</c> is set) reaches the repository for the entity named.</summary>
    [Theory]
    [MemberData(nameof(Deletes))]
    public async Task ADeleteIsHandedToItsRepository(string request, object body, Func<LicensedApiV2Factory, Task> received)
    {
        var (status, answer) = await Send(request, body);

        Assert.True(status == HttpStatusCode.OK, $"{request}: {status} {answer}");
        // The Received check runs after the request and fails the test if no matching call was
        // recorded.
        await received(_factory);
    }

    /// <summary>
    /// Users and groups are found taken through DoesExist on the id, organizations and departments
    /// through a search by name, and locations through a search by id. Each row gives the text the
    /// refusal must contain and a check that the create method was never called.
    /// </summary>
    public static TheoryData<string, Action<LicensedApiV2Factory>, object, string, Func<LicensedApiV2Factory, Task>> TakenKeys => new()
    {
        {
            "POST /Users", f => f.Fake<IUserRepository>().DoesExist("ada").Returns(true),
            new CreateUserDTO { Id = "ada", FirstName = "Ada", LastName = "Lovelace", DisplayName = "Ada Lovelace", PrimaryOrganizationIid = 3, TimeZone = TimeZonesDTO.AK, HomePage = HomePageDTO.IssueHub, RedirectAfterIssueSubmit = RedirectAfterIssueSubmitDTO.IssueHub },
            "(ada) matches an existing User or Group", f => f.Fake<IUserRepository>().DidNotReceiveWithAnyArgs().CreateUser(default, default)
        },
        {
            "POST /Organizations", f => f.Fake<IOrganizationRepository>().GetPaged(Arg.Is<OrganizationFilter>(o => o.Name.Values.Single() == "Acme")).Returns(new Paged<ExistingOrganization>(1, [Acme()])),
            new CreateOrganizationDTO { Name = "Acme" }, "Acme must be unique", f => f.Fake<ICreateOrganizationRepository>().DidNotReceiveWithAnyArgs().CreateOrganization(default, default)
        },
        {
            "POST /Groups", f => f.Fake<IGroupRepository>().DoesExist("night").Returns(true),
            new CreateGroupDTO { Id = "night", Name = "Night shift", PrimaryOrganizationIid = 3 }, "(night) matches an existing Group or User", f => f.Fake<IGroupRepository>().DidNotReceiveWithAnyArgs().Create(default, default)
        },
        {
            "POST /Locations", f => f.Fake<ILocationsRepository>().Search(Arg.Is<LocationFilter>(l => l.Id.Values.Single() == "HQ")).Returns(new Paged<ViewLocation>(1, [new ViewLocation { Iid = 8, Id = "HQ" }])),
            new CreateLocationDTO { Id = "HQ", Name = "Head office" }, "HQ must be unique", f => f.Fake<ILocationsRepository>().DidNotReceiveWithAnyArgs().Create(default, default)
        },
        {
            "POST /Departments", f => f.Fake<IDepartmentRepository>().Search(Arg.Is<DepartmentFilter>(d => d.Name.Values.Single() == "Finance")).Returns(new Paged<ViewDepartment>(1, [new ViewDepartment { Id = 6, Name = "Finance" }])),
            new CreateDepartmentDTO { Name = "Finance" }, "Finance already exists", f => f.Fake<IDepartmentRepository>().DidNotReceiveWithAnyArgs().Create(default, default)
        },
    };

    /// <summary>A create whose key (user or group id, organization or department name, location id) the repository already holds is refused before it is saved.</summary>
    [Theory]
    [MemberData(nameof(TakenKeys))]
    public async Task ACreateWithATakenKeyIsRefused(string request, Action<LicensedApiV2Factory> arrange, object entity, string message, Func<LicensedApiV2Factory, Task> notSaved)
    {
        arrange(_factory);

        var (status, body) = await Send(request, entity);

        // The status and the message fragment are checked together, with the full response as the
        // failure text.
        Assert.True(status == HttpStatusCode.BadRequest && body.ToJsonString().Contains(message), $"{request}: {status} {body}");
        // DidNotReceiveWithAnyArgs fails if the create method was called with any arguments, so
        // the refusal must come before anything is saved.
        await notSaved(_factory);
    }

    /// <summary>The value at a dotted path of names and indexes ("udfs.textFields.0.value"), as text.</summary>
    private static string At(JsonNode node, string path) =>
        path.Split('.').Aggregate(node, (at, step) => int.TryParse(step, out var index) ? at?[index] : at?[step])?.ToString();

    /// <summary>
    /// Splits POST /Users/Search at its space into the method POST and the URL /Users/Search; every
    /// request text holds exactly one space.
    /// </summary>
    private Task<(HttpStatusCode Status, JsonNode Body)> Send(string request, object body = null)
    {
        var (method, url) = (request.Split(' ')[0], request.Split(' ')[1]);
        return _factory.Client().Send(new HttpMethod(method), url, body);
    }
}
