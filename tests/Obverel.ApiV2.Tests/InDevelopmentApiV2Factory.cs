using Microsoft.AspNetCore.Hosting;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// <see cref="LicensedApiV2Factory"/> with the configuration flag <c>FEATURE_INDEV</c> set, as the program reads it
/// (<c>ConfigurationFeatureFlags</c>), so that the actions marked <c>[BlockWhenNotInDevelopment]</c> are reached.
/// </summary>
public class InDevelopmentApiV2Factory : LicensedApiV2Factory
{
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        builder.UseSetting("FEATURE_INDEV", "true");
    }
}
