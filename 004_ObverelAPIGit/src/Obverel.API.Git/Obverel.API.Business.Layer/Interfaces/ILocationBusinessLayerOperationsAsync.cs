/*
 * Declares async location operations over the generic data model operations: fetch by ID, fetch
 * all, create and update. Location IDs are strings rather than integers, and create and update
 * also return a string.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.LocationModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface ILocationBusinessLayerOperationsAsync : IDataModelOperationsAsync<Location, ReadLocationDTO>, IDisposable
    {
        Task<ReadLocationDTO> FetchLocationForLocationIDAsync(string locationID);

        Task<QueryResultsContainer<ReadLocationDTO>> GetAllLocationsAsync();

        Task<string> CreateLocationAsync(CreateLocationDTO createLocationDTO);

        Task<string> UpdateLocationAsync(UpdateLocationDTO updateLocationDTO);
    }
}
