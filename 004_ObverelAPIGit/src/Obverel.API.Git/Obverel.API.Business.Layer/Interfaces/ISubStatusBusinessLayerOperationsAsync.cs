/*
 * Adds to the generic data model operations for sub-statuses a fetch by integer ID and a fetch of
 * all sub-statuses in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.SubStatusModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface ISubStatusBusinessLayerOperationsAsync : IDataModelOperationsAsync<SubStatus, ReadSubStatusDTO>, IDisposable
    {
        Task<ReadSubStatusDTO> FetchSubStatusForSubStatusIDAsync(int subStatusID);

        Task<QueryResultsContainer<ReadSubStatusDTO>> GetAllSubStatusesAsync();
    }
}
