/*
 * Reads the database connection string from the injected .NET configuration and wraps it in a
 * SiteConfiguration, or throws InvalidSiteConfigurationException when it is missing.
 */
using Microsoft.Extensions.Configuration;

namespace Obverel.Services.Email.Incoming.Common.Configuration
{
  public class ConfigurationReader : IConfigurationReader
  {
    private IConfiguration _configuration;

    public ConfigurationReader(IConfiguration configuration)
    {
      _configuration = configuration;
    }

    public SiteConfiguration GetSiteConfiguration()
    {
      // The value comes from the ConnectionStrings section. A missing key gives null, which the
      // check below treats the same as an empty value.
      var connectionString = _configuration.GetConnectionString("Obverel-Database");
      if (!string.IsNullOrEmpty(connectionString))
      {
        return new SiteConfiguration(connectionString);
      }
      else
      {
        throw new InvalidSiteConfigurationException("Unable to find connection string in appSettings");
      }
    }
  }
}
