/*
 * Extends the generic data model operations for user types with a lookup by integer ID and a call
 * returning every user type in a results container.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface IUserTypeBusinessLayerOperationsAsync : IDataModelOperationsAsync<UserType, ReadUserTypeDTO>, IDisposable
    {
        Task<ReadUserTypeDTO> FetchUserTypeForUserTypeIDAsync(int userTypeID);

        Task<QueryResultsContainer<ReadUserTypeDTO>> GetAllUserTypesAsync();
    }
}
