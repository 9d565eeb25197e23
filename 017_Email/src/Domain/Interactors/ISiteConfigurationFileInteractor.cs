/*
 * Reads a connection string by its name from site configuration.
 */
namespace Obverel.Services.Email.Common.Interfaces;

public interface ISiteConfigurationFileInteractor
{
    string ReadConnectionStringFromSiteConfiguration(string connectionStringName);
}
