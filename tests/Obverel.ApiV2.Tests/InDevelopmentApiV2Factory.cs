using Microsoft.AspNetCore.Hosting;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// The licensed program with the configuration flag <c>FEATURE_INDEV</c> set (read by <c>ConfigurationFeatureFlags</c>: a key that
/// holds a value), so that actions marked <c>[BlockWhenNotInDevelopment]</c> are let through.
/// </summary>
public class InDevelopmentApiV2Factory : LicensedApiV2Factory
{
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        builder.UseSetting("FEATURE_INDEV", "true");
    }
}
