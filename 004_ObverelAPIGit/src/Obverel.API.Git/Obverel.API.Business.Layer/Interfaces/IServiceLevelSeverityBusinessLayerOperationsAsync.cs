/*
 * Extends the generic data model operations for service level severities with a fetch of one
 * severity by integer ID and a fetch of all severities wrapped in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IServiceLevelSeverityBusinessLayerOperationsAsync : IDataModelOperationsAsync<ServiceLevelSeverity, ReadServiceLevelSeverityDTO>, IDisposable
    {
        Task<ReadServiceLevelSeverityDTO> FetchServiceLevelSeverityForServiceLevelSeverityIDAsync(int serviceLevelSeverityID);

        Task<QueryResultsContainer<ReadServiceLevelSeverityDTO>> GetAllServiceLevelSeveritiesAsync();
    }
}
