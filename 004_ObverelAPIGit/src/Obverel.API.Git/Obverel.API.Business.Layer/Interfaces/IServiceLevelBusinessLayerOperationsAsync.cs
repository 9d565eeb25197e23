/*
 * Adds to the generic data model operations for service levels a lookup by integer ID and a call
 * returning all service levels in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.ServiceLevelModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IServiceLevelBusinessLayerOperationsAsync : IDataModelOperationsAsync<ServiceLevel, ReadServiceLevelDTO>, IDisposable
    {
        Task<ReadServiceLevelDTO> FetchServiceLevelForServiceLevelIDAsync(int serviceLevelID);

        Task<QueryResultsContainer<ReadServiceLevelDTO>> GetAllServiceLevelsAsync();
    }
}
