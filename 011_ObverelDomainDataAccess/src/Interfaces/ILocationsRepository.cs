/*
 * Location data access with UDF definition retrieval inherited. It offers a filtered paged search,
 * an existence check using the same filter type, and a dropdown search scoped to the initiating
 * user with an optional search string. It also offers create returning an int, update, delete by
 * iid, and a per-user view permission check.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Location;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface ILocationsRepository : IUdfDefinitionRetrievalRepository
    {
        Task<Paged<ViewLocation>> Search(LocationFilter filter);
        Task<bool> ExistsAsync(LocationFilter filter);
        Task<IEnumerable<ViewLocation>> SearchDropdown(string initiatingUserId, string? searchString);
        
        Task Update(UpdateLocation location, string initiatingUserId);

        Task<int> Create(CreateLocation location, string initiatingUserId);

        Task Delete(int iid, string initiatingUserId);

        Task<bool> CanViewLocation(int locationIid, string initiatingUserId);

     }
}
