/*
 * Extends the generic data model operations for classes with a lookup by integer ID and a call
 * returning every class in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.ClassModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IClassBusinessLayerOperationsAsync : IDataModelOperationsAsync<Class, ReadClassDTO>, IDisposable
    {
        Task<ReadClassDTO> FetchClassForClassIDAsync(int classID);

        Task<QueryResultsContainer<ReadClassDTO>> GetAllClassesAsync();
    }
}
