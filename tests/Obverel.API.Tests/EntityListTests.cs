using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Obverel.API.Data.Models.Models.ServiceLevelModels;
using Xunit;

namespace Obverel.API.Tests;

public class EntityListTests
{
    public EntityListTests() => ApiV1Server.Reset();

    /// <summary>"All" of an entity: the controller's default filter (ID &gt; 0) and order (by ID), applied by the project's Repository.</summary>
    [Fact]
    public async Task AllServiceLevelsAreListedByTheRepositoryWithTheControllersFilterAndOrder()
    {
        // SLID 0 is held so that the default filter (ID > 0) leaves it out. The rows are held out
        // of order so that the result shows the ordering by ID.
        ApiV1Server.Holds(new ServiceLevel { SLID = 2, ServiceLevel_ = "Silver" }, new ServiceLevel { SLID = 0, ServiceLevel_ = "Unset" },
            new ServiceLevel { SLID = 1, ServiceLevel_ = "Gold" });

        var response = await ApiV1Server.SendAsync(HttpMethod.Get, "v1/serviceLevels/");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var collection = (JArray)JObject.Parse(await response.Content.ReadAsStringAsync())["Collection"];
        Assert.Equal(new[] { "Gold", "Silver" }, collection.Select(serviceLevel => (string)serviceLevel["ServiceLevel"]));
    }
}
