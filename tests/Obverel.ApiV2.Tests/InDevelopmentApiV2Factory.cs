using Microsoft.AspNetCore.Hosting;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// The licensed program with the configuration flag <c>FEATURE_INDEV</c> set (read by <c>ConfigurationFeatureFlags</c>: a key that
/// holds a value), so that actions marked <c>[BlockWhenNotInDevelopment]</c> are let through; attachments are saved
/// under a folder of its own (<c>DETACHED_FILES_PATH</c>).
/// </summary>
public class InDevelopmentApiV2Factory : LicensedApiV2Factory
{
    /// <summary>
    /// Each factory instance gets a new temporary folder, so attachments saved by one test run
    /// never mix with another's.
    /// </summary>
    public string FilesPath { get; } = Directory.CreateTempSubdirectory("obverel-files-").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The base setup runs first and these two settings are added after it.
        base.ConfigureWebHost(builder);
        builder.UseSetting("FEATURE_INDEV", "true");
        builder.UseSetting("DETACHED_FILES_PATH", FilesPath);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // The folder may already be gone; recursive delete removes any files saved during the
        // tests.
        if (Directory.Exists(FilesPath))
        {
            Directory.Delete(FilesPath, true);
        }
    }
}
