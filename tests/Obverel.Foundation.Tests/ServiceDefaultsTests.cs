/*
 * Starts a real WebApplication on the in-memory test server with AddServiceDefaults and
 * MapDefaultEndpoints. It then requests the health paths, which must answer in Development and
 * return 404 in Production.
 */
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Obverel.Website.ServiceDefaults;
using Xunit;

namespace Obverel.Foundation.Tests;

public class ServiceDefaultsTests
{
    [Theory]
    [InlineData("Development", "/health", HttpStatusCode.OK)]
    [InlineData("Development", "/alive", HttpStatusCode.OK)]
    [InlineData("Production", "/health", HttpStatusCode.NotFound)]
    public async Task HealthEndpointsAnswerOnlyInDevelopment(string environment, string path, HttpStatusCode expected)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = environment });
        // The test server must be chosen before Build, so that GetTestClient sends requests in
        // memory rather than through a network port.
        builder.WebHost.UseTestServer();
        builder.AddServiceDefaults("Obverel.Foundation.Tests");
        await using var app = builder.Build();
        app.MapDefaultEndpoints();
        await app.StartAsync();

        var response = await app.GetTestClient().GetAsync(path);

        Assert.Equal(expected, response.StatusCode);
        // The body is checked only for OK responses, where the health check must report "Healthy".
        if (expected == HttpStatusCode.OK) Assert.Equal("Healthy", await response.Content.ReadAsStringAsync());
    }
}
