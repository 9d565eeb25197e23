/*
 * Drives the location create, update and delete endpoints through an HTTP client built on a
 * factory that carries a fake locations repository and a fake organizations repository. Each test
 * arranges what the repository answers, sends one request, and then checks the status, the JSON
 * body and what the fake was handed. Searches are matched on the filter's single Id or Iid value.
 * A create or update first finds the id free, or owned by the row being changed, and then reads
 * the saved row back for the reply.
 */
using System.Net;
using NSubstitute;
using Obverel.ApiV2.Site.Models.DTO.Locations;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Organization;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>The locations' writes (jobs in development: <c>FEATURE_INDEV</c> is set) over HTTP, past the licence check, called by a system administrator (a delete also by an agent, who lacks the right).</summary>
public class LocationJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    private readonly InDevelopmentApiV2Factory _factory;
    private readonly ILocationsRepository _locations;

    public LocationJobTests(InDevelopmentApiV2Factory factory)
    {
        _locations = factory.Fake<ILocationsRepository>();
        // The fakes are passed into Fresh, and the tests build their clients from the factory it
        // returns. Organization 3, set up on the next line, is the one the create body names.
        _factory = factory.Fresh(_locations, factory.Fake<IOrganizationRepository>());
        factory.Fake<IOrganizationRepository>().GetOrganizationAsync(3).Returns(new ExistingOrganization { Id = 3, Name = "Acme" });
    }

    /// <summary>
    /// Builds a page whose total equals the number of rows given, so Page() is an empty result.
    /// </summary>
    private static Paged<ViewLocation> Page(params ViewLocation[] locations) => new(locations.Length, locations);

    [Fact]
    public async Task ALocationIsCreated()
    {
        CreateLocation created = null;
        _locations.Search(Arg.Is<LocationFilter>(l => l.Id.Values.Single() == "LDS")).Returns(Page());
        // Arg.Do captures the CreateLocation passed in, so the mapping from the DTO can be checked
        // after the call. The new iid 9 then keys the read-back search.
        _locations.Create(Arg.Do<CreateLocation>(l => created = l), "admin").Returns(9);
        _locations.Search(Arg.Is<LocationFilter>(l => l.Iid.Values.Single() == 9)).Returns(Page(new ViewLocation { Iid = 9, Id = "LDS", Name = "Leeds office", City = "Leeds" }));

        var (status, body) = await _factory.Client().Send(HttpMethod.Post, "/Locations", new CreateLocationDTO { Id = "LDS", Name = "Leeds office", City = "Leeds", PostalCode = "LS1", OrganizationIid = 3, Udf1 = "Badge reader" });

        Assert.True(status == HttpStatusCode.Created, status + " " + body);
        Assert.Equal((9, "Leeds office"), ((int)body["data"]["iid"], (string)body["data"]["name"]));
        // PostalCode arrives as Zip, and OrganizationIid arrives as OrganizationId.
        Assert.Equal(("LDS", "Leeds", "LS1", 3, "Badge reader"), (created.Id, created.City, created.Zip, created.OrganizationId, created.Udf1));
    }

    [Fact]
    public async Task ALocationIsUpdated()
    {
        UpdateLocation updated = null;
        // Two pages are returned in turn: the first call sees the stored Head office, and a later
        // call sees Main office, which is what the reply must carry.
        _locations.Search(Arg.Is<LocationFilter>(l => l.Iid.Values.Single() == 8)).Returns(Page(new ViewLocation { Iid = 8, Id = "HQ", Name = "Head office" }), Page(new ViewLocation { Iid = 8, Id = "HQ", Name = "Main office" }));
        // The id HQ belongs to iid 8, the same row being updated.
        _locations.Search(Arg.Is<LocationFilter>(l => l.Id.Values.Single() == "HQ")).Returns(Page(new ViewLocation { Iid = 8, Id = "HQ" }));
        _locations.Update(Arg.Do<UpdateLocation>(l => updated = l), "admin").Returns(Task.CompletedTask);

        var (status, body) = await _factory.Client().Send(HttpMethod.Put, "/Locations/8", new UpdateLocationDTO { Id = "HQ", Name = "Main office", PostalCode = "SW1" });

        Assert.True(status == HttpStatusCode.OK, status + " " + body);
        Assert.Equal("Main office", (string)body["data"]["name"]);
        Assert.Equal((8, "HQ", "Main office", "SW1"), (updated.Iid, updated.Id, updated.Name, updated.Zip));
    }

    [Fact]
    public async Task ALocationIsDeleted()
    {
        var (status, body) = await _factory.Client().Send(HttpMethod.Delete, "/Locations/8");

        Assert.True(status == HttpStatusCode.OK, status + " " + body);
        await _locations.Received().Delete(8, "admin");
    }

    [Fact]
    public async Task ALocationIsNotDeletedByAnAgentWithoutTheDeleteRight()
    {
        var (status, body) = await _factory.Client("agent").Send(HttpMethod.Delete, "/Locations/8");

        Assert.True(status == HttpStatusCode.Forbidden, status + " " + body);
        await _locations.DidNotReceiveWithAnyArgs().Delete(default, default);
    }
}
