/*
 * Exercises the organization endpoints over HTTP on a licensed factory whose organization,
 * creation, contract and user repositories are fakes. One interactor call is also made directly
 * through a DI scope. Each test arranges the fakes, sends a request or calls the interactor, and
 * then checks the status, the body and the object the fake captured. The constructor sets up
 * organization 3 and an empty name search for every test. The refusal tests clear recorded calls
 * first and then assert that the repository was never reached, which shows the request is stopped
 * before any read or write.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.ApiV2.Site.Models.DTO.Organizations;
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Organization.ServiceContracts;
using Obverel.Domain.Models.UserDefinedFields;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>The organizations' own jobs over HTTP, past the licence check, called by a system administrator.</summary>
public class OrganizationJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;
    private readonly IOrganizationRepository _organizations;

    public OrganizationJobTests(LicensedApiV2Factory factory)
    {
        _organizations = factory.Fake<IOrganizationRepository>();
        // Every fake the tests arrange is handed to Fresh. The returned factory serves both the
        // HTTP clients and the DI scope used below.
        _factory = factory.Fresh(_organizations, factory.Fake<ICreateOrganizationRepository>(), factory.Fake<IOrganizationContractsRepository>(), factory.Fake<IUserRepository>());
        _organizations.GetOrganizationAsync(3).Returns(Acme("Acme"));
        // No other organization has the name asked for.
        _organizations.GetPaged(Arg.Is<OrganizationFilter>(o => o.Name != null)).Returns(new Paged<ExistingOrganization>(0, []));
    }

    /// <summary>
    /// Organization 3 with a fixed zip and no UDF values. Only the name varies, so the same helper
    /// gives both the before and after rows of an update.
    /// </summary>
    private static ExistingOrganization Acme(string name) => new() { Id = 3, Name = name, Zip = "12345", Udf = [] };

    [Fact]
    public async Task AnOrganizationIsCreated()
    {
        CreateOrganization created = null;
        // Create returns the new id 9, which the GetPaged match on Id 9 then reads back for the
        // 201 reply.
        _factory.Fake<ICreateOrganizationRepository>().CreateOrganization(Arg.Do<CreateOrganization>(o => created = o), "admin").Returns(9);
        _organizations.GetPaged(Arg.Is<OrganizationFilter>(o => o.Id.Values.Single() == 9))
            .Returns(new Paged<ExistingOrganization>(1, [new ExistingOrganization { Id = 9, Name = "Globex", Udf = [] }]));
        // Definition 1 is a text field, matching the TextFields entry with Iid 1 in the body, so
        // the value Gold reaches the CreateOrganization as a TextUserDefinedFieldValue.
        _organizations.GetUdfDefinitions().Returns([new UdfDefinition { Id = 1, DisplayName = "Tier", Type = UdfType.Text }]);

        var (status, body) = await _factory.Client().Send(HttpMethod.Post, "/Organizations", new CreateOrganizationDTO
        {
            Name = "Globex", PostalCode = "54321", Email = "info@globex.example",
            Udfs = new WritableOrganizationUdfValuesDTO { TextFields = [new TextUdfValueDTO { Iid = 1, Value = "Gold" }], DateFields = [], ListFields = [] }
        });

        Assert.True(status == HttpStatusCode.Created, status + " " + body);
        Assert.Equal((9, "Globex"), ((int)body["data"]["iid"], (string)body["data"]["name"]));
        Assert.Equal(("Globex", "54321", "info@globex.example"), (created.Name, created.Zip, created.Email));
        Assert.Equal("Gold", created.Udf.OfType<TextUserDefinedFieldValue>().Single(u => u.Id == 1).Value);
    }

    [Fact]
    public async Task AnOrganizationIsUpdated()
    {
        UpdateOrganization updated = null;
        // Two pages are returned in turn: the stored Acme first, then Acme Corp for the reply
        // after Update.
        _organizations.GetPaged(Arg.Is<OrganizationFilter>(o => o.Id.Values.Single() == 3)).Returns(new Paged<ExistingOrganization>(1, [Acme("Acme")]), new Paged<ExistingOrganization>(1, [Acme("Acme Corp")]));
        _organizations.Update(Arg.Do<UpdateOrganization>(o => updated = o), "admin").Returns(Task.CompletedTask);
        // The contact is a user who is a member of the organization.
        _factory.Fake<IUserRepository>().DoesExist(41).Returns(true);
        _factory.Fake<IUserRepository>().GetOrganizationMemberships(41).Returns([new OrganizationMembership { Id = 3 }]);

        var (status, body) = await _factory.Client().Send(HttpMethod.Put, "/Organizations/3", new UpdateOrganizationDTO { Name = "Acme Corp", PostalCode = "12345", City = "Springfield", ContactUserIid = 41 });

        Assert.True(status == HttpStatusCode.OK, status + " " + body);
        Assert.Equal("Acme Corp", (string)body["data"]["name"]);
        // ContactUserIid is carried as ContactUserNumber, and the id comes from the route.
        Assert.Equal((3, "Acme Corp", "12345", "Springfield", 41), (updated.Id, updated.Name, updated.Zip, updated.City, updated.ContactUserNumber));
    }

    [Fact]
    public async Task AnOrganizationIsPatched()
    {
        PatchOrganizationRequest patched = null;
        // Patch hands back the changed organization, and the reply uses it as it is, so no
        // read-back search is arranged here.
        _organizations.Patch(Arg.Do<PatchOrganizationRequest>(p => patched = p), "admin").Returns(Acme("Acme Corp"));

        var (status, body) = await _factory.Client().Send(HttpMethod.Patch, "/Organizations/3", new[] { new PatchOrganizationDTO { Op = PatchOperation.Replace, Path = "/Name", Value = "Acme Corp" } });

        Assert.True(status == HttpStatusCode.OK, status + " " + body);
        Assert.Equal("Acme Corp", (string)body["data"]["name"]);
        var operation = patched.Operations.Single();
        // The route id fills OrganizationId, and the string Value lands in StringValue.
        Assert.Equal((3, PatchOperation.Replace, "/Name", "Acme Corp"), (patched.OrganizationId, operation.Op, operation.Path, operation.StringValue));
    }

    [Fact]
    public async Task PatchingTheReplyToAddressOfAMissingOrganizationIsRefusedAsInvalid()
    {
        // Drops calls recorded before this test, so that DidNotReceive below judges only this
        // request.
        _organizations.ClearReceivedCalls();

        // Only organization 3 is arranged, so 99 is not found. The 400 reply carries a message
        // saying so, and Patch is never called.
        var (status, body) = await _factory.Client().Send(HttpMethod.Patch, "/Organizations/99", new[]
        {
            new PatchOrganizationDTO { Op = PatchOperation.Replace, Path = "/ReplyToEmailAddress", Value = "help@acme.example" },
            new PatchOrganizationDTO { Op = PatchOperation.Replace, Path = "/ReplyToEmailName", Value = "Acme Help" }
        });

        Assert.True(status == HttpStatusCode.BadRequest && body.ToJsonString().Contains("does not correspond to an existing Organization"), status + " " + body);
        await _organizations.DidNotReceive().Patch(Arg.Any<PatchOrganizationRequest>(), Arg.Any<string>());
    }

    [Fact]
    public async Task OrganizationsAskedForPageZeroAreRefusedWithoutReadingThem()
    {
        _organizations.ClearReceivedCalls();

        // A page number of 0 must fail validation before GetPaged runs.
        var (status, body) = await _factory.Client().Send(HttpMethod.Get, "/Organizations?pageNumber=0");

        Assert.True(status == HttpStatusCode.BadRequest, status + " " + body);
        await _organizations.DidNotReceive().GetPaged(Arg.Any<OrganizationFilter>());
    }

    /// <summary>The options of an organization list field, asked of the interactor (no API v2 route serves them) for page zero.</summary>
    [Fact]
    public async Task ListFieldOptionsAskedForPageZeroAreRefusedWithoutReadingThem()
    {
        _organizations.ClearReceivedCalls();
        var admin = Substitute.For<IUserIds>();
        admin.Id.Returns("admin");
        // The interactor is resolved from a scope of the factory's services, so it gets the same
        // faked repository as the HTTP tests.
        using var scope = _factory.Services.CreateScope();

        var response = await scope.ServiceProvider.GetRequiredService<IOrganizationInteractor>().GetPagedUserDefinedFieldListOptions(8, new ListUdfOptionFilter { PageNumber = 0 }, admin);

        // A validation error with no repository read shows that page 0 is rejected up front.
        Assert.True(response.IsValidationError);
        await _organizations.DidNotReceive().GetPagedUserDefinedFieldListOptions(Arg.Any<int>(), Arg.Any<ListUdfOptionFilter>());
    }

    [Fact]
    public async Task AnOrganizationsContractsAreListed()
    {
        // Matched only when the filter names organization 3 and carries the page size 5 from the
        // query string.
        _factory.Fake<IOrganizationContractsRepository>().GetPaged(Arg.Is<OrganizationServiceContractFilter>(c => c.OrganizationId.Values.Single() == 3 && c.PageSize == 5))
            .Returns(new Paged<OrganizationServiceContract>(1, [new OrganizationServiceContract { Id = 70, OrganizationId = 3, ContractName = "Gold", Hours = 40, HoursBalance = 12.5f }]));

        var (status, body) = await _factory.Client().Send(HttpMethod.Get, "/Organizations/3/Contracts?pageSize=5");

        Assert.True(status == HttpStatusCode.OK, status + " " + body);
        var contract = body["data"][0];
        // The float balance 12.5 reaches the JSON unchanged.
        Assert.Equal((70, "Gold", 12.5f), ((int)contract["iid"], (string)contract["contractName"], (float)contract["hoursBalance"]));
    }
}
