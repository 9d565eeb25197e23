/*
 * Contract for getting the site's database settings as a SiteConfiguration.
 */
namespace Obverel.Services.Email.Incoming.Common.Configuration
{
  public interface IConfigurationReader
  {
    SiteConfiguration GetSiteConfiguration();
  }
}
