using Obverel.Domain.Models;
using Obverel.Domain.Models.Region;

namespace Obverel.Domain.DataAccess.Repository.Regions.Interfaces;

/// <summary>
/// Only search and create are offered here. Create returns the new region's int ID.
/// </summary>
public interface IRegionsRepository
{
    /// <summary>
    /// Searches for Region items.
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    Task<Paged<ViewRegion>> Search(RegionFilter filter);

    /// <summary>
    /// Creates a region.
    /// </summary>
    /// <param name="region"></param>
    /// <param name="initiatingUserId"></param>
    /// <returns></returns>
    Task<int> Create(CreateRegion region, string initiatingUserId);
}
