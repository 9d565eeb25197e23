/*
 * Starts the API v2 host once for the whole class through ApiV2Factory. It checks that every
 * controller resolves, that the Swagger document is served, and that requests without a valid key
 * are refused.
 */
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// The API v2 program as it starts (its own container, authentication and Swagger), without a database.
/// </summary>
public class ApiV2ProgramTests : IClassFixture<ApiV2Factory>
{
    private readonly ApiV2Factory _factory;

    public ApiV2ProgramTests(ApiV2Factory factory)
    {
        _factory = factory;
    }

    [Fact]
    public void EveryControllerResolvesFromTheProgramsContainer()
    {
        using var scope = _factory.Services.CreateScope();
        var controllers = typeof(Program).Assembly.GetTypes()
            .Where(t => typeof(ControllerBase).IsAssignableFrom(t) && !t.IsAbstract)
            .ToList();

        // A lower bound keeps the loop from passing vacuously if the reflection finds no
        // controllers.
        Assert.True(controllers.Count >= 30);
        foreach (var controller in controllers)
        {
            // ActivatorUtilities throws when a constructor dependency cannot be resolved, so
            // reaching the assertion means every dependency was found.
            Assert.NotNull(ActivatorUtilities.CreateInstance(scope.ServiceProvider, controller));
        }
    }

    [Fact]
    public async Task ServesTheSwaggerDocument()
    {
        var response = await _factory.CreateClient().GetAsync("/swagger/v2/swagger.json");

        var body = await response.Content.ReadAsStringAsync();
        // The body is used as the failure message, so a startup or document error is shown.
        Assert.True(response.StatusCode == HttpStatusCode.OK, body);
        Assert.Contains("Obverel Api", body);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("not-a-token")]
    public async Task RefusesARequestWithoutValidApiKey(string apiKey)
    {
        var client = _factory.CreateClient();
        // The null case sends no X-Api-Key header at all.
        if (apiKey != null)
        {
            client.DefaultRequestHeaders.Add("X-Api-Key", apiKey);
        }

        var response = await client.PostAsync("/Regions/Search", new StringContent("{}", Encoding.UTF8, "application/json"));

        Assert.True(response.StatusCode == HttpStatusCode.Unauthorized, await response.Content.ReadAsStringAsync());
    }
}
