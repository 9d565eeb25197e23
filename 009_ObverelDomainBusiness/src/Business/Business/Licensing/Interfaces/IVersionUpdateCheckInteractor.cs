using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IVersionUpdateCheckInteractor
{
    /// <summary>
    /// Check for any new versions.
    /// </summary>
    Task CheckForNewVersion(CancellationToken cancellationToken);
}
