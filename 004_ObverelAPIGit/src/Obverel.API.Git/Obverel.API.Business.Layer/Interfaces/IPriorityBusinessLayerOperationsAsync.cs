/*
 * Extends the generic data model operations for priorities with a fetch by integer ID and a fetch
 * of all priorities in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.PriorityModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IPriorityBusinessLayerOperationsAsync : IDataModelOperationsAsync<Priority, ReadPriorityDTO>, IDisposable
    {
        Task<ReadPriorityDTO> FetchPriorityForPriorityIDAsync(int priorityID);

        Task<QueryResultsContainer<ReadPriorityDTO>> GetAllPrioritiesAsync();
    }
}
