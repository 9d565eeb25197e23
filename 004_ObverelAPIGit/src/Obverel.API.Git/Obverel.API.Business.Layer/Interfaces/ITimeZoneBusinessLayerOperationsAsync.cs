/*
 * Extends the generic data model operations for time zone records with a lookup by integer ID and
 * a call returning all of them in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.TimeZoneModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface ITimeZoneBusinessLayerOperationsAsync : IDataModelOperationsAsync<TimeZone, ReadTimeZoneDTO>, IDisposable
    {
        Task<ReadTimeZoneDTO> FetchTimeZoneForTimeZoneIDAsync(int timeZoneID);

        Task<QueryResultsContainer<ReadTimeZoneDTO>> GetAllTimeZonesAsync();
    }
}
