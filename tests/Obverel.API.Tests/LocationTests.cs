/*
 * Tests location creation and update over the v1 API, working against a location repository fake
 * seeded by ApiV1Server.Holds. A further test passes a null argument to the business layer,
 * resolved from the server's provider. The constructor calls ApiV1Server.Reset before every test,
 * so rows and received calls from an earlier test are not carried into the next one. The create
 * and update tests make the transaction fake run the work it is handed. Without that, the insert
 * or update never happens and the Received checks would fail.
 */
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Obverel.API.Data.Models.Models.LocationModels;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Validation;
using Xunit;

namespace Obverel.API.Tests;

public class LocationTests
{
    public LocationTests() => ApiV1Server.Reset();

    [Fact]
    public async Task ALocationIsCreated()
    {
        var locations = ApiV1Server.Holds(new Location { LocationID = "HQ", LocationName = "Head office" });
        // Any call is answered by invoking the Func<Task<string>> it was given. The insert wrapped
        // in the retry loop therefore really runs, and its result becomes the loop's result.
        locations.ExecuteTransactionWithRetryLoopAsync<string>(default).ReturnsForAnyArgs(c => c.Arg<Func<Task<string>>>()());

        var response = await ApiV1Server.SendAsync(HttpMethod.Post, "v1/locations/",
            new CreateLocationDTO { LocationID = "BR2", LocationName = "Branch 2", City = "Leeds" });

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // The body is the new location's ID serialized as a JSON string, hence the escaped quotes
        // around BR2.
        Assert.Equal("\"BR2\"", await response.Content.ReadAsStringAsync());
        // The DTO's City arrives as LocationCity, and the creating user is stamped as "API".
        await locations.Received(1).InsertAndSaveAsync(Arg.Is<Location>(l =>
            l.LocationID == "BR2" && l.LocationName == "Branch 2" && l.LocationCity == "Leeds" && l.CreatedBy == "API"));
    }

    [Fact]
    public async Task ALocationIsUpdated()
    {
        var locations = ApiV1Server.Holds(new Location { LocationID = "HQ", LocationName = "Head office", LocationCity = "York" },
            new Location { LocationID = "BR2", LocationName = "Branch 2" });
        locations.ExecuteTransactionWithRetryLoopAsync<string>(default).ReturnsForAnyArgs(c => c.Arg<Func<Task<string>>>()());

        var response = await ApiV1Server.SendAsync(HttpMethod.Put, "v1/locations/",
            new UpdateLocationDTO { LocationID = "HQ", LocationName = "Main office", City = "Leeds" });

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        await locations.Received(1).UpdateAndSaveAsync(Arg.Is<Location>(l =>
            l.LocationID == "HQ" && l.LocationName == "Main office" && l.LocationCity == "Leeds" && l.ModifiedBy == "API"));
    }

    /// <summary>A creation given no location is refused by the builder's validation (the data model is null), not ended by a null reference.</summary>
    [Fact]
    public async Task ACreationWithoutALocationIsRefusedAsInvalid()
    {
        using var scope = ApiV1Server.Provider.CreateScope();
        var operations = scope.ServiceProvider.GetRequiredService<ILocationBusinessLayerOperationsAsync>();

        var error = await Assert.ThrowsAsync<ModelValidationException>(() => operations.CreateLocationAsync(null));

        // A null DTO is refused as InvalidData. It does not surface as a different category or as
        // another exception type.
        Assert.Equal(DTOValidationResult.Categories.InvalidData, error.Category);
    }
}
