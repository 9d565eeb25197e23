using System.Net;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Obverel.API.Data.Models.Models.LocationModels;
using Obverel.API.Data.Models.Models.ServiceLevelModels;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using ObveRel.Common.Interfaces;
using Xunit;

namespace Obverel.API.Tests;

public class EntityListTests
{
    public EntityListTests() => ApiV1Server.Reset();

    /// <summary>"All" of an entity: the controller's default filter (ID &gt; 0) and order (by ID), applied by the project's Repository.</summary>
    [Fact]
    public async Task AllServiceLevelsAreListedByTheRepositoryWithTheControllersFilterAndOrder()
    {
        ApiV1Server.Holds(new ServiceLevel { SLID = 2, ServiceLevel_ = "Silver" }, new ServiceLevel { SLID = 0, ServiceLevel_ = "Unset" },
            new ServiceLevel { SLID = 1, ServiceLevel_ = "Gold" });

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/serviceLevels/");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var collection = (JArray)JObject.Parse(await response.Content.ReadAsStringAsync())["Collection"];
        Assert.Equal(new[] { "Gold", "Silver" }, collection.Select(serviceLevel => (string)serviceLevel["ServiceLevel"]));
    }

    /// <summary>A page queried without a sort command: the rows in the repository's order, not a null reference on the missing command.</summary>
    [Fact]
    public async Task APageQueriedWithoutASortCommandIsReturnedUnsorted()
    {
        ApiV1Server.Holds(new Location { LocationID = "HQ" }, new Location { LocationID = "BR2" });
        using var scope = ApiV1Server.Provider.CreateScope();

        var page = await new LocationPages(scope.ServiceProvider.GetRequiredService<IBusinessOperationsDependencyContainer<Location, ReadLocationDTO>>()).PageAsync(null);

        Assert.Equal(new[] { "HQ", "BR2" }, page.Collection.Select(location => location.LocationID));
    }

    /// <summary>The first page of ten locations, through the paged query that the operations share.</summary>
    private sealed class LocationPages(IBusinessOperationsDependencyContainer<Location, ReadLocationDTO> container) : BusinessLayerOperations<Location, ReadLocationDTO>(container)
    {
        public Task<IQueryResultsContainer<ReadLocationDTO>> PageAsync(string sortCommand) => QueryAsync(1, 10, location => location.LocationID != null, sortCommand);
    }
}
