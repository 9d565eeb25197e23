/*
 * Derives paths and the connection string of a site from its Site settings: environment variables
 * in stored paths are expanded, and a null path is turned into an empty string first.
 */
using System;
using System.IO;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Common.Interactors;
using Microsoft.Extensions.Logging.Abstractions;

namespace Obverel.Services.Email.Common.ExtensionMethods;

public static class SiteExtensionMethods
{
    public static string GenerateEnvironmentExpandedConfigurationFilePath(Site site)
    {
        return Environment.ExpandEnvironmentVariables(site.ConfigurationFilePath ?? string.Empty);
    }

    /// <summary>
    /// With WebRootPath %ROOT%\Web and ROOT set to C:\Sites, the result is
    /// C:\Sites\Web\Attachments; a null WebRootPath gives just Attachments.
    /// </summary>
    public static string GenerateEnvironmentExpandedAttachmentsFolderPath(Site site)
    {
        return Path.Combine(Environment.ExpandEnvironmentVariables(site.WebRootPath ?? string.Empty), "Attachments");
    }

    /// <summary>
    /// Reads the named connection string through a SiteConfigurationFileInteractor whose logger
    /// discards every message.
    /// </summary>
    public static string ReadConnectionString(Site site)
    {
        return new SiteConfigurationFileInteractor(site, NullLogger<SiteConfigurationFileInteractor>.Instance)
            .ReadConnectionStringFromSiteConfiguration(site.ConnectionStringName);
    }
}
