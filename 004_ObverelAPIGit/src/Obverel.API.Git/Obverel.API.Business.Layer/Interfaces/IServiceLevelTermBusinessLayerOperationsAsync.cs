/*
 * Gives service level terms the generic data model operations plus a fetch of one term by integer
 * ID and a fetch of all terms in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.ServiceLevelTermModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IServiceLevelTermBusinessLayerOperationsAsync : IDataModelOperationsAsync<ServiceLevelTerm, ReadServiceLevelTermDTO>, IDisposable
    {
        Task<ReadServiceLevelTermDTO> FetchServiceLevelTermForServiceLevelTermIDAsync(int serviceLevelTermID);

        Task<QueryResultsContainer<ReadServiceLevelTermDTO>> GetAllServiceLevelTermsAsync();
    }
}
