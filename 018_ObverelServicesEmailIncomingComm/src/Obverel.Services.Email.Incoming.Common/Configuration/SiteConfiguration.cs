/*
 * Immutable holder for the database connection string that ConfigurationReader produces.
 */
namespace Obverel.Services.Email.Incoming.Common.Configuration
{
  public class SiteConfiguration
  {
    public string ConnectionString { get; }

    public SiteConfiguration(string connectionString)
    {
      ConnectionString = connectionString;
    }
  }
}
