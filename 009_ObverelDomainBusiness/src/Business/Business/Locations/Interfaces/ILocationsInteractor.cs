/*
 * Declares location work for the initiating user: a text-query search for dropdowns, a paged
 * filtered search, and create and update calls that each return the resulting ViewLocation.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Location;

namespace Obverel.Domain.Business.Locations.Interfaces;

public interface ILocationsInteractor
{
    Task<ServiceLayerResponse<IEnumerable<ViewLocation>>> SearchDropDown(IUserIds initiatingUser, string query);
    Task<PagedServiceLayerResponse<ViewLocation>> Search(LocationFilter filter, IUserIds initiatingUser);
    Task<ServiceLayerResponse<ViewLocation>> Create(CreateLocation location, IUserIds initiatingUser);
    Task<ServiceLayerResponse<ViewLocation>> Update(UpdateLocation updateLocation, IUserIds initiatingUser);
}
