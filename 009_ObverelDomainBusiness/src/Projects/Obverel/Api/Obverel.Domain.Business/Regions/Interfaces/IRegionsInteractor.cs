/*
 * Declares one asynchronous paged search that applies a RegionFilter for the initiating user and
 * returns ViewRegion rows.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Region;

namespace Obverel.Domain.Business.Regions.Interfaces;

public interface IRegionsInteractor
{
    Task<PagedServiceLayerResponse<ViewRegion>> Search(RegionFilter filter, IUserIds initiatingUser);
}
