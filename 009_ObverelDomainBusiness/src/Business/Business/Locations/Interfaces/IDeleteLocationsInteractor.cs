using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Locations.Interfaces;

public interface IDeleteLocationsInteractor
{
    /// <summary>
    /// Delete a location. The selected location and all the children below it are deleted.
    /// Deletion is done recursively and if a single location cannot be deleted the undelete
    /// process is started and the whole transaction is rolled back.
    /// </summary>
    /// <param name="iid">The location iid to be deleted</param>
    Task<ServiceLayerResponse<int>> Delete(int iid, string initiatingUserId);
}
