/*
 * Adds two async cause reads to the generic data model operations: one cause by integer ID, and
 * all causes in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.CauseModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface ICauseBusinessLayerOperationsAsync : IDataModelOperationsAsync<Cause, ReadCauseDTO>, IDisposable
    {
        Task<ReadCauseDTO> FetchCauseForCauseIDAsync(int causeID);

        Task<QueryResultsContainer<ReadCauseDTO>> GetAllCausesAsync();
    }
}
