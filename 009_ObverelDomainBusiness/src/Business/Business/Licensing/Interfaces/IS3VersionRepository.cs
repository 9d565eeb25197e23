/*
 * Declares an async lookup of the latest version, returned as a string.
 */
namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IS3VersionRepository
{
    Task<string> GetLatestVersion(CancellationToken cancellationToken);
}
