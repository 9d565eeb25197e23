using System;
using System.Configuration;
using System.IO;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Common.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Common.Interactors
{
    /// <summary>
    /// Interactor for reading configuration settings in the Site configuration files.
    ///    These configuration files are the .config files for the individual sites / customer installation
    ///    that are housed within the /services folder of their web server.
    /// </summary>
    public class SiteConfigurationFileInteractor : ISiteConfigurationFileInteractor
    {
        private readonly Site _site;
        private readonly ILogger<SiteConfigurationFileInteractor> _logger;

        /// <summary>
        /// Initialization of SiteConfigurationFileInteractor to be able to read configuration values within other site configuration files.
        /// </summary>
        /// <param name="site">Global site instance for loading and accessing our site's processing information.</param>
        /// <param name="logger">ILogger object that provides tracing and logging on the SiteConfigurationFileInteractor</param>
        public SiteConfigurationFileInteractor(Site site, ILogger<SiteConfigurationFileInteractor> logger)
        {
            _site = site;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when the file is missing, when the section or name is absent, or when
        /// reading fails. Failures are logged, never thrown, so callers must check for null.
        /// </summary>
        public string ReadConnectionStringFromSiteConfiguration(string connectionStringName)
        {
            try
            {
                _logger.LogTrace("{0} - Attempting to retrieve the connectionString, {1}, from the .config file at, {2}", _site.Name, connectionStringName, _site.EnvironmentExpandedConfigurationFilePath);
                var fileInfo = new FileInfo(_site.EnvironmentExpandedConfigurationFilePath);
                _logger.LogTrace("{0} - Does .config file, {1}, exist:  {2}", _site.Name, _site.EnvironmentExpandedConfigurationFilePath, fileInfo.Exists);
                if (!fileInfo.Exists)
                {
                    return null;
                }

                return GetConnectionString(connectionStringName, fileInfo);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The mapped file is opened as if it were an application's own .config, so a site's file
        /// can be read without being this process's configuration.
        /// </summary>
        private static string GetConnectionString(string connectionStringName, FileInfo configFile)
        {
            var map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = configFile.FullName;

            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var connectionStringsSection = configuration.GetSection("connectionStrings") as ConnectionStringsSection;
            // The name indexer yields null for an unknown name, and the as-cast yields null for a
            // section of another type. Both end in a null result.
            return connectionStringsSection?.ConnectionStrings[connectionStringName]?.ConnectionString;
        }
    }
}
