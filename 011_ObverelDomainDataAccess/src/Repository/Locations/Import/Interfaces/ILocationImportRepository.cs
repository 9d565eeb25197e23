/*
 * Imports a set of locations in bulk, recording the initiating user.
 */
using Obverel.Domain.Models.Location;

namespace Obverel.Domain.DataAccess.Repository.Locations.Import.Interfaces;
public interface ILocationImportRepository
{
    Task ImportLocations(IEnumerable<CreateLocation> locations, string initiatingUserId);
}
