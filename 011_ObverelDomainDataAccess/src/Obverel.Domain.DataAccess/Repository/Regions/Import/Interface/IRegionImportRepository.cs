using Obverel.Domain.Models.Region;

namespace Obverel.Domain.DataAccess.Repository.Regions.Import.Interface;

/// <summary>
/// Imports a batch of regions, all attributed to one initiating user.
/// </summary>
public interface IRegionImportRepository
{
    /// <summary>
    /// Imports a list of regions into the database.
    /// </summary>
    /// <param name="regionsToImport"></param>
    /// <param name="initiatingUserId"></param>
    /// <returns></returns>
    Task ImportRegions(IEnumerable<CreateRegion> regionsToImport, string initiatingUserId);
}
